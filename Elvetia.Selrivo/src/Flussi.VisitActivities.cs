/*
 * Builds FHIR CarePlan activities for one patient from repository data and reconciles the
 * resulting plan with the one stored on the FHIR server. The three Add methods follow one pattern.
 * Each filters a repository list by the patient identifier and creates an ActivityComponent
 * through SetActivityProgress. Each then fills a Completed DetailComponent with a service coding
 * and, in most cases, a reason coding, and appends it to the given plan's Activity list.
 * SyncCarePlan takes the CarePlan from a patient bundle and looks up the stored resource id for
 * the date. It merges against the server copy, then hands both plans to the immunization and
 * observation steps before saving references. Shared state includes dataRepository, systems,
 * Transcode, fhirService and patientList.
 */
namespace Elvetia.Selrivo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using Utility;
    using Beans;
    using Beans.Interface;
    using Hl7.Fhir.Model;
    using Hl7.Fhir.Serialization;
    using Enumerable = System.Linq.Enumerable;
    using Newtonsoft.Json;

    public partial class Flussi
    {
        /// <summary>
        /// Adds one activity per PPIP record of the patient, then one per health-check record whose
        /// Cdc is known to Transcode.BilanciSalute. A single catch covers both loops: the first
        /// exception stops all remaining records. Activities appended before the failure stay in
        /// flusso.
        /// </summary>
        private void AddPpipAndHealthCheckActivities(IIdentifier idmw, CarePlan flusso, JsonReference references)
        {
            try
            {
                // ppip and strCS are reused across iterations, but every iteration assigns both in
                // one branch of the contract check before reading them.
                Ppip ppip = null;
                String strCS = string.Empty;
                // GetData returns an object that is cast to List<PPIP>; a different stored type
                // raises InvalidCastException, which ends in the catch below.
                List<PPIP> ppipList = (List<PPIP>)dataRepository.GetData(myDataTypes.Ppip);
                foreach (var item in ppipList.FindAll(sp => sp.IdPaziente.Equals(idmw)))
                {
                    // The same record is viewed as Visita to reach Nota, DataEffettuazione and
                    // IdPaziente; with the as operator, a record of another type gives null here.
                    var visit = item as Visita;
                    CarePlan.ActivityComponent service = new CarePlan.ActivityComponent();
                    // Passes the record's Esecutore as the practitioner id, together with the
                    // practitioner resource held in references.
                    SetActivityProgress(flusso, service, item.Esecutore, references.PractitionerResource);

                    // The code table is chosen by the contract of the current practitioner, not by
                    // the record. Ospedaliero uses Transcode.PpipPLS under the
                    // service-specialization system; any other contract uses Transcode.Ppip under
                    // the Ppip system.
                    if (dataRepository.GetPractitioner().Contratto == Eu.Dedalus.MilleCommons.Beans.TipoContratto.Ospedaliero)
                    {
                        strCS = systems[TerminologySystems.ServiceSpecialization];
                        // DefaultIfEmpty guarantees a value: an unmatched Branca yields the fixed
                        // S_FIS_MED_GENER entry, and with several matches the first is taken. The
                        // fallback entry sets no icpc2, so its reason falls to O_SDS unless Nota
                        // carries a bracketed code.
                        ppip = Transcode.PpipPLS.FindAll(sp => sp.code.Equals(item.Branca)).DefaultIfEmpty(new Ppip { code = "S_FIS_MED_GENER", display = "MEDICINA GENERALE (FISIATRIA)" }).FirstOrDefault();
                    }
                    else
                    {
                        strCS = systems[TerminologySystems.Ppip];
                        // Same lookup over the Ppip table; here an unmatched Branca yields the
                        // fixed _J1 entry.
                        ppip = Transcode.Ppip.FindAll(sp => sp.code.Equals(item.Branca)).DefaultIfEmpty(new Ppip { code = "_J1", display = "CONCILIAZIONE TERAPEUTICA" }).FirstOrDefault();
                    }

                    Coding diagnosiFines = null;
                    // Reason precedence is: a code embedded in Nota (both DiagFinPrefix and
                    // DiagFinSuffix present), then the icpc2 of the transcoded entry, then the
                    // fixed O_SDS code.
                    if (!String.IsNullOrEmpty(visit.Nota) && visit.Nota.Contains(DiagFinPrefix) && visit.Nota.Contains(DiagFinSuffix))
                    {
                        // Splitting on both brackets puts the first bracketed text at index 1. For
                        // example, "diag [K30] Mal di testa" splits into "diag ", "K30", " Mal di
                        // testa", giving code K30. The display is the text after the first ']'
                        // trimmed, "Mal di testa".
                        String code = visit.Nota.Split(new char[] { '[', ']' })[1];
                        diagnosiFines = new Coding
                        {
                            System = systems[TerminologySystems.DiagnosiFine],
                            Version = "v.0" + systems[Versions.FlussoSpecialistica],
                            Code = code,
                            Display = visit.Nota.Substring(visit.Nota.IndexOf("]") + 1).Trim()
                        };
                    }
                    else if (ppip.icpc2 != null)
                    {
                        // Display is looked up by code in icpc2Dict; a code absent from the
                        // dictionary throws KeyNotFoundException, which is caught below.
                        diagnosiFines = new Coding
                        {
                            System = systems[TerminologySystems.ICPC2],
                            Version = "v.0" + systems[Versions.FlussoSpecialistica],
                            Code = ppip.icpc2,
                            Display = Transcode.icpc2Dict[ppip.icpc2]
                        };
                    }
                    else
                    {
                        diagnosiFines = new Coding
                        {
                            System = systems[TerminologySystems.ICPC2],
                            Version = "v.0" + systems[Versions.FlussoSpecialistica],
                            Code = "O_SDS",
                            Display = Transcode.icpc2Dict["O_SDS"]
                        };
                    }

                    // Each activity gets the plan's Author as performer and one scheduled instant
                    // converted to UTC. Versions are "v.0" followed by the FlussoSpecialistica
                    // version, e.g. "3" gives "v.03".
                    service.Detail = new CarePlan.DetailComponent
                    {
                        Performer = flusso.Author,
                        Scheduled = new Timing { EventElement = new List<FhirDateTime> { new FhirDateTime(visit.DataEffettuazione.ToUniversalTime()) } },
                        Status = CarePlan.CarePlanActivityStatus.Completed,
                        Category = new CodeableConcept { Text = "StructuredData" },
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>
                            {
                                new Coding
                                {
                                    // strCS pairs the system with the table chosen above, so code
                                    // and system always come from the same contract branch.
                                    System = strCS,
                                    Version = "v.0" + systems[Versions.FlussoSpecialistica],
                                    Code = ppip.code,
                                    Display = ppip.display
                                }
                            }
                        },
                        ReasonCode = new List<CodeableConcept>
                        {
                            new CodeableConcept
                            {
                                Coding = new List<Coding>
                                {
                                    diagnosiFines
                                }
                            }
                        }
                    };
                    // patientList is filled only here, with each patient id at most once thanks to
                    // the Contains check; health checks and other activity types do not add to it.
                    flusso.Activity.Add(service);
                    if (!patientList.Contains(visit.IdPaziente))
                    {
                        patientList.Add(visit.IdPaziente);
                    }
                }

                // Health-check activities carry no ReasonCode, unlike PPIP ones.
                List<Accertamento> bilanciSaluteList = (List<Accertamento>)dataRepository.GetData(myDataTypes.BilanciSalute);

                foreach (var item in bilanciSaluteList.FindAll(sp => sp.IdPaziente.Equals(idmw)))
                {
                    // Find returns the first entry whose Keyword equals Cdc, or null; records with
                    // no match are skipped silently.
                    var element = Transcode.BilanciSalute.Find(ob => ob.Keyword.Equals(item.Cdc));
                    if (element != null)
                    {
                        CarePlan.ActivityComponent service = new CarePlan.ActivityComponent();
                        SetActivityProgress(flusso, service, item.IdMedico.IdStr, references.PractitionerResource);

                        service.Detail = new CarePlan.DetailComponent
                        {
                            Performer = flusso.Author,
                            Scheduled = new Timing { EventElement = new List<FhirDateTime> { new FhirDateTime(item.DataRegistrazione.Value.ToUniversalTime()) } },
                            Status = CarePlan.CarePlanActivityStatus.Completed,
                            Category = new CodeableConcept { Text = "StructuredData" },
                            Code = new CodeableConcept
                            {
                                Coding = new List<Coding>
                                {
                                    new Coding
                                    {
                                        System = systems[TerminologySystems.ServiceSpecialization],
                                        Version = "v.0" + systems[Versions.FlussoSpecialistica],
                                        Code = element.code,
                                        Display = element.display
                                    }
                                }
                            }
                        };
                        flusso.Activity.Add(service);
                    }
                }
            }
            catch (Exception)
            {

                // Only the patient id reaches the log; the exception object is not passed on.
                Logger.Error("Errore Diagnostica " + idmw.IdStr);
            }

        }

        /// <summary>
        /// Adds one activity per admission record of the patient. Each activity carries a fixed
        /// H_MED_GENER coding plus a PrestazioneSanitaria coding from GetPrescriptionCodes. Its
        /// reason is a DiagnosiFine coding from GetProblemaRicovero. As above, the first exception
        /// ends the loop and is only logged.
        /// </summary>
        private void AddHospitalActivities(IIdentifier idmw, CarePlan flusso, JsonReference references)
        {
            try
            {
                List<Accertamento> visitList = (List<Accertamento>)dataRepository.GetData(myDataTypes.Ricoveri);
                foreach (var item in visitList.FindAll(sp => sp.IdPaziente.Equals(idmw)))
                {
                    // The admission's impegnative are fetched per record and feed
                    // GetPrescriptionCodes, whose tuple gives code (Item1) and display (Item2).
                    List<Impegnativa> imps = dataRepository.GetImpegnativeRicovero(item);
                    CarePlan.ActivityComponent service = new CarePlan.ActivityComponent();
                    SetActivityProgress(flusso, service, item.IdMedico.IdStr, references.PractitionerResource);
                    Tuple<String, String> diagPostRicovero = GetPrescriptionCodes(item, imps);
                    Tuple<String, String> problemaRicovero = dataRepository.GetProblemaRicovero(idmw, item);

                    // Unlike the other activity types, the schedule is a Period whose Start is a
                    // formatted string. With "yyyMMdd", 15 March 2024 becomes "20240315"; no time
                    // or time zone is kept.
                    service.Detail = new CarePlan.DetailComponent
                    {
                        Performer = flusso.Author,
                        Scheduled = new Period { Start = item.DataRegistrazione.Value.ToString("yyyMMdd") },
                        Status = CarePlan.CarePlanActivityStatus.Completed,
                        Category = new CodeableConcept { Text = "StructuredData" },
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>
                            {
                                new Coding
                                {
                                    System = systems[TerminologySystems.ServiceSpecialization],
                                    Version = "v.0" + systems[Versions.FlussoSpecialistica],
                                    Code = "H_MED_GENER",
                                    Display = "MEDICO GENERICO"

                                },
                                new Coding
                                {
                                    System = systems[TerminologySystems.PrestazioneSanitaria],
                                    Version = "v.0" + systems[Versions.FlussoSpecialistica],
                                    Code = diagPostRicovero.Item1,
                                    Display = diagPostRicovero.Item2
                                }
                            }
                        },
                        ReasonCode = new List<CodeableConcept>
                        {
                            new CodeableConcept
                            {
                                // The reason tuple from GetProblemaRicovero is used as code
                                // (Item1) and display (Item2) without a null check.
                                Coding = new List<Coding>
                                {
                                    new Coding
                                    {
                                        System=systems[TerminologySystems.DiagnosiFine],
                                        Version = "v.0" + systems[Versions.FlussoSpecialistica],
                                        Code = problemaRicovero.Item1,
                                        Display = problemaRicovero.Item2
                                    }
                                }
                            }
                        }
                    };
                    flusso.Activity.Add(service);
                }
            }
            catch (Exception)
            {

                Logger.Error("Errore Ricovero " + idmw.IdStr);
            }
        }

        /// <summary>
        /// Adds one K_ADI activity per home visit of the patient, except on days that already have
        /// an ADI/ADP record. There is no try/catch here, so any exception reaches the caller.
        /// </summary>
        private void AddHomeVisitActivities(IIdentifier idmw, CarePlan flusso, JsonReference references)
        {
            List<Visita> visitList = (List<Visita>)dataRepository.GetData(myDataTypes.VisiteDomiciliari);

            List<String> adiAdpDates = new List<string>();
            List<PPIP> adiAdps = ((List<PPIP>)dataRepository.GetData(myDataTypes.AdiAdp)).FindAll(sp => sp.IdPaziente.Equals(idmw));
            // Dates are compared as ToShortDateString strings, ignoring the time of day: an
            // ADI/ADP record at 10:00 suppresses a visit at 16:30 on the same day. Distinct only
            // trims duplicates from the list.
            adiAdpDates.AddRange(adiAdps.Select(ob => ob.DataPrestazione.ToShortDateString()).Distinct());
            foreach (var item in visitList.FindAll(sp => sp.IdPaziente.Equals(idmw)))
            {
                if (!adiAdpDates.Contains(item.DataEffettuazione.ToShortDateString()))
                {

                    Coding diagnosiFines = null;
                    // Only DiagFinPrefix is checked here, unlike the PPIP path, which also
                    // requires DiagFinSuffix; a null or unmarked diagnosis gets the fixed O_SDS
                    // code.
                    if (item.Icd9Diagnosi == null || !item.Icd9Diagnosi.Contains(DiagFinPrefix))
                    {
                        diagnosiFines = new Coding
                        {
                            System = systems[TerminologySystems.ICPC2],
                            Version = "v.0" + systems[Versions.FlussoSpecialistica],
                            Code = "O_SDS",
                            Display = Transcode.icpc2Dict["O_SDS"]
                        };
                    }
                    else
                    {
                        // Same bracket split as for PPIP notes: index 1 is the code, the text
                        // after the first ']' is the display.
                        String code = item.Icd9Diagnosi.Split(new char[] { '[', ']' })[1];
                        diagnosiFines = new Coding
                        {
                            System = systems[TerminologySystems.DiagnosiFine],
                            Version = "v.0" + systems[Versions.FlussoSpecialistica],
                            Code = code,
                            Display = item.Icd9Diagnosi.Substring(item.Icd9Diagnosi.IndexOf("]") + 1).Trim()
                        };
                    }

                    CarePlan.ActivityComponent service = new CarePlan.ActivityComponent();
                    // The visit's IdMedico.IdStr is the practitioner id passed for progress.
                    SetActivityProgress(flusso, service, item.IdMedico.IdStr, references.PractitionerResource);
                    service.Detail = new CarePlan.DetailComponent
                    {
                        Performer = flusso.Author,
                        Scheduled = new Timing { EventElement = new List<FhirDateTime> { new FhirDateTime(item.DataEffettuazione.ToUniversalTime()) } },
                        Status = CarePlan.CarePlanActivityStatus.Completed,
                        Category = new CodeableConcept { Text = "StructuredData" },
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>
                            {
                                new Coding
                                {
                                    // Every home visit gets the same fixed K_ADI service code;
                                    // only the date and reason vary between visits.
                                    System = systems[TerminologySystems.ServiceSpecialization],
                                    Version = "v.0" + systems[Versions.FlussoSpecialistica],
                                    Code = "K_ADI",
                                    Display = "ASSISTENZA GENERICA MALATI"
                                }
                            }
                        },
                        ReasonCode = new List<CodeableConcept>
                        {
                            new CodeableConcept
                            {
                                Coding = new List<Coding>
                                {
                                    diagnosiFines
                                }
                            }
                        }
                    };
                    flusso.Activity.Add(service);
                }
            }
        }

        /// <summary>
        /// Merges the bundle's new CarePlan with the server copy recorded in references for the
        /// date dt. When no CarePlan id is stored, the new plan is treated as entirely new. noDif
        /// starts true and is cleared only by an unmatched activity or by the no-stored-plan
        /// branch.
        /// </summary>
        private void SyncCarePlan(Bundle patientBundles, DateTime dt, JsonReference references, IIdentifier patient)
        {
            bool noDif = true;
            CarePlan serverPlan = null;
            // Takes the first CarePlan entry of the bundle; Find returns null when there is none,
            // and reading Resource then throws NullReferenceException.
            CarePlan newPlan = (CarePlan)patientBundles.Entry.Find(ent => ent.Resource is CarePlan).Resource;
            // The references entry is keyed by dt's short date string, so the lookup uses the same
            // culture-dependent format as elsewhere in the class.
            if (references.Data[dt.ToShortDateString()].ResourceId.StartsWith("CarePlan"))
            {
                Resource cpTmp = fhirService.Read<CarePlan>(references.Data[dt.ToShortDateString()].ResourceId);
                // A null result also fails the is test, so from here on serverPlan is a non-null
                // CarePlan.
                if (!(cpTmp is CarePlan))
                {
                    throw new Exception("ResourceID di tipo errato, attende un CarePlan");
                }
                serverPlan = (CarePlan)cpTmp;
                if (serverPlan != null)
                {
                    // When the server plan is already Completed, the new plan is only marked
                    // Completed; no activities are merged.
                    if (serverPlan.Status == CarePlan.CarePlanStatus.Completed)
                    {
                        newPlan.Status = CarePlan.CarePlanStatus.Completed;
                    }
                    else
                    {
                        // With differing counts, every new activity is annotated and appended to
                        // the server plan without matching, and noDif stays true.
                        if (newPlan.Activity.Count() != serverPlan.Activity.Count())
                        {
                            foreach (var item in newPlan.Activity)
                            {
                                item.AddAnnotation(true);
                                serverPlan.Activity.Add(item);
                            }
                        }
                        else
                        {
                            // With equal counts, each new activity is matched to server activities
                            // by the code and system of its first coding.
                            foreach (var item in newPlan.Activity)
                            {
                                //Learning: Linq query on List
                                var activity = serverPlan.Activity.Where(sp => sp.Detail.Code.Coding[0].Code.Equals(item.Detail.Code.Coding[0].Code) && sp.Detail.Code.Coding[0].System.Equals(item.Detail.Code.Coding[0].System)).ToList();

                                //Detault true, se non trova activity, significa che la risposta è differente.
                                if (activity.Count() == 0)
                                {
                                    // An unmatched activity is annotated, appended to the server
                                    // plan and flags a difference.
                                    item.AddAnnotation(true);
                                    serverPlan.Activity.Add(item);
                                    noDif = false;
                                }
                                else
                                {
                                    // For a match, only the first server activity counts: an
                                    // OnHold status and its description are copied onto the new
                                    // activity, so the on-hold state survives in newPlan.
                                    var stati = activity.FirstOrDefault().Detail.Status;
                                    if (stati == CarePlan.CarePlanActivityStatus.OnHold)
                                    {
                                        item.Detail.Description = activity.FirstOrDefault().Detail.Description;
                                        item.Detail.Status = activity.FirstOrDefault().Detail.Status;

                                    }

                                }
                            }
                        }
                    }
                }
                // These run after the merge and receive both plans; the updated references are
                // then saved for the patient through SetReferences.
                ProcessImmunizationActivities(patientBundles, references, serverPlan, newPlan, patient);
                ProcessObservationActivities(patientBundles, references, serverPlan, newPlan);
                dataRepository.SetReferences(patient, references);
            }
            else
            {
                // No stored CarePlan id: every activity is annotated and the plan is flagged as
                // different, so it is written back below.
                noDif = false;
                foreach (var item in newPlan.Activity)
                {
                    item.AddAnnotation(true);
                }
            }
            if (!noDif)
            {
                // This writes newPlan back into the bundle entry it was read from, and only when a
                // difference was found.
                patientBundles.Entry.Find(ent => ent.Resource is CarePlan).Resource = newPlan;
            }
        }

    }

}
