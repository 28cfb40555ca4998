/*
 * Builds FHIR resources (Observation, Patient, Practitioner, Organization and CarePlan activities)
 * from a data dictionary, the shared dataRepository and a JsonReference footprint that carries the
 * server ids of existing resources. The builders share dataRepository, currentPractitioner,
 * BatchDate and settings. When a patient identifier is missing, the footprint entry for the batch
 * date is flagged in error and saved through dataRepository.SetReferences, and the Patient is
 * still returned; a missing regional practitioner code throws instead. AddVisitActivities filters
 * the repository visits by patient and, for each one, lets SetActivityProgress resolve the author
 * reference before it fills the activity detail and reason codes.
 */
#region Using directives


using Beans;

using Beans.Interface;

using Clinical;
using ComContracts;
using Eu.Dedalus.MilleCommons.Beans;
using Hl7.Fhir.Model;
using MilleBridge.Adapter;
using MilleBridge.Adapter.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;

#endregion

namespace Elvetia.Selrivo
{
    public partial class Flussi : IImmunizationGateway
    {
        /// <summary>
        /// Returns an Observation that stays empty unless the dictionary holds a "FhirObservation"
        /// entry; in that case the entry's code, category, timing, value and components are copied
        /// onto a new resource with status Registered.
        /// </summary>
        private object BuildObservation(Dictionary<string, object> data)
        {
            var
                fhirObservation = new Observation();
            // "Author" is required, and a missing key throws KeyNotFoundException; "Encounter" is
            // optional and defaults to an empty string, so the second performer is then skipped.
            var IdAuthorPractitioner = (string) data["Author"];
            var IdEncounterPractitioner = data.ContainsKey("Encounter") ? (string) data["Encounter"] : "";
            if (data.ContainsKey("FhirObservation"))
            {
                var fhirO = (BundleEntryObservation) data["FhirObservation"];
                if (fhirO.Id != null)
                {
                    // Keeps only the bare id for the new resource, e.g. "Observation/42" becomes
                    // "42".
                    fhirObservation.Id = fhirO.Id.Replace("Observation/", "");
                }

                var i = new List<Identifier>()
                {
                    new Identifier()
                    {
                        // Reads only the first coding of the source code: a code such as "R12"
                        // gives an Official identifier, and any other code gives Temp; an empty
                        // Coding list throws here.
                        Use = fhirO.Code.Coding[0].Code.StartsWith("R")
                            ? Identifier.IdentifierUse.Official
                            : Identifier.IdentifierUse.Temp
                    }
                };
                fhirObservation.Identifier = i;
                fhirObservation.Status = ObservationStatus.Registered;
                if (fhirO.Category != null)
                {
                    fhirObservation.Category = fhirO.Category;
                }

                fhirObservation.Code = fhirO.Code;
                fhirObservation.Effective = fhirO.Effective;
                // The author is always the first performer, and the encounter practitioner, when
                // present, comes second.
                var performers = new List<ResourceReference>
                {
                    new ResourceReference
                    {
                        Reference =IdAuthorPractitioner 
                    }
                };
                if (!String.IsNullOrEmpty(IdEncounterPractitioner))
                    performers.Add(new ResourceReference {Reference = IdEncounterPractitioner});
                fhirObservation.Performer = performers;
                fhirObservation.Value = fhirO.Value;
                fhirObservation.Component = fhirO.Component;
            }

            return fhirObservation;
        }

        /// <summary>
        /// Loads the patient by the "IdMw" identifier and builds a Patient with an MPI identifier,
        /// a fiscal-code identifier and one name; the footprint supplies the server id.
        /// </summary>
        private Patient BuildPatient(Dictionary<string, object> data, JsonReference footprint)
        {
            IPaziente assisitito = dataRepository.GetPatient((IIdentifier) data["IdMw"]);
            Patient fhirPatient = new Patient();
            // The id is set only when the stored reference has the "Patient/" form; otherwise the
            // resource goes out without an id.
            if (footprint.PatientResource.StartsWith("Patient"))
                fhirPatient.Id = footprint.PatientResource.Replace("Patient/", "");
            string idMpi = string.Empty;
            // The external patient id is preferred; the fiscal code is the fallback only when the
            // IdMpiRandomSeVuoto setting is on.
            if (assisitito.IdentificativoEsterno.ContainsKey("IdEsternoPaziente"))
            {
                idMpi = assisitito.IdentificativoEsterno["IdEsternoPaziente"];
            }
            else if (settings.IdMpiRandomSeVuoto)
            {
                idMpi = assisitito.CodiceFiscale;
            }
            // The MPI identifier is added only when it is non-empty and differs from the fiscal
            // code; any other case flags the footprint entry for the batch date and saves it, and
            // the build goes on.
            if (!string.IsNullOrEmpty(idMpi) && !idMpi.Equals(assisitito.CodiceFiscale))
            {
                var idMPI = new Identifier()
                {
                    Use = Identifier.IdentifierUse.Official,
                    System = "mpi/paziente",
                    Value = idMpi
                };
                fhirPatient.Identifier.Add(idMPI);
            }
            else
            {
                var dateTime = BatchDate.ToShortDateString();
                // The footprint's Data is keyed by the short date string of BatchDate, so the flag
                // lands on the current batch's entry.
                footprint.Data[dateTime].IsInError = true;
                footprint.Data[dateTime].ErrorDescription = "idMpi not found";
                dataRepository.SetReferences(assisitito.IdMw,footprint);
            }

            // Same flag-and-save handling as above, this time for a missing fiscal code; both
            // errors can be written in one call, and the second description overwrites the first.
            if (!string.IsNullOrEmpty(assisitito.CodiceFiscale))
            {
                var idCf = new Identifier()
                {
                    Use = Identifier.IdentifierUse.Official,
                    System = "codice fiscale",
                    Value = assisitito.CodiceFiscale
                };
                fhirPatient.Identifier.Add(idCf);
            }
            else
            {
                var dateTime = BatchDate.ToShortDateString();
                footprint.Data[dateTime].IsInError = true;
                footprint.Data[dateTime].ErrorDescription = "codice fiscale paziente not set";
                dataRepository.SetReferences(assisitito.IdMw, footprint);
            }

            var nomeAssistito = new HumanName();
            // Text is "surname name", while Given and Family hold the parts separately.
            nomeAssistito.Text = assisitito.Cognome + " " + assisitito.Nome;
            nomeAssistito.Given = new[] {assisitito.Nome};
            nomeAssistito.Family = assisitito.Cognome;
            fhirPatient.Name.Add(nomeAssistito);

            return fhirPatient;
        }

        /// <summary>
        /// Builds the Practitioner for the current repository practitioner with fiscal-code and
        /// regional-code identifiers, a name and one qualification; data["Id"] optionally adds a
        /// qualification identifier.
        /// </summary>
        private Practitioner BuildPractitioner(Dictionary<string, object> data, JsonReference footprint)
        {
            Practitioner fhirPractitioner = new Practitioner();
            // As for Patient, the id is taken only from a "Practitioner/" style reference.
            if (footprint.PractitionerResource.StartsWith("Practitioner"))
                fhirPractitioner.Id = footprint.PractitionerResource.Replace("Practitioner/", "");
            var idCf = new Identifier()
            {
                Use = Identifier.IdentifierUse.Official,
                System = "http://identifiers.example/documents/identifiers/medicoCF",
                Value = dataRepository.GetPractitioner().CodiceFiscale
            };
            fhirPractitioner.Identifier.Add(idCf);

            // A null or empty regional code throws and aborts the whole build, unlike the patient
            // builder, which only flags the footprint.
            if (dataRepository.GetPractitioner().CodiceRegionale != null &&
                dataRepository.GetPractitioner().CodiceRegionale.Length > 0)
            {
                var regionIdMedico = new Identifier()
                {
                    Use = Identifier.IdentifierUse.Official,
                    System = "http://identifiers.example/documents/identifiers/codice-prescrittore",
                    Value = dataRepository.GetPractitioner().CodiceRegionale
                };
                fhirPractitioner.Identifier.Add(regionIdMedico);
            }
            else
            {
                throw (new Exception("Missing codice Regionale per il CF: "));
            }

            var nomeMedico = new HumanName();
            nomeMedico.Text = dataRepository.GetPractitioner().Cognome + " " + dataRepository.GetPractitioner().Nome;
            nomeMedico.Given = new[] {dataRepository.GetPractitioner().Nome};
            nomeMedico.Family = dataRepository.GetPractitioner().Cognome;
            fhirPractitioner.Name.Add(nomeMedico);
            List<Coding> Quals = new List<Coding>();
            // Base doctors get category 145 and paediatricians category 146; any other contract
            // leaves Quals empty, and the qualification is still added with an empty coding list.
            if (dataRepository.GetPractitioner().Contratto is TipoContratto.MedicoBase)
            {
                Quals.Add(new Coding()
                {
                    System = "http://codesystems.example/fhir/CodeSystem/professionalCategory",
                    Code = "145",
                    Display = "Medici laureati generalisti"
                });
            }
            else if (dataRepository.GetPractitioner().Contratto is TipoContratto.MedicoPediatra)
            {
                Quals.Add(new Coding()
                {
                    System = "http://codesystems.example/fhir/CodeSystem/professionalCategory",
                    Code = "146",
                    Display = "Medici laureati specialisti"
                });
            }

            fhirPractitioner.Qualification = new List<Practitioner.QualificationComponent>();
            var pQualificationComponent = new Practitioner.QualificationComponent()
            {
                Code = new CodeableConcept()
                {
                    Coding = Quals
                }
            };
            // An empty id or "0" counts as absent, so no qualification identifier is written; a
            // missing "Id" key throws KeyNotFoundException.
            if (!string.IsNullOrEmpty((string)data["Id"])&&(string) data["Id"]!="0")
            {
                pQualificationComponent.Identifier = new List<Identifier>()
                {
                    new Identifier()
                    {
                        // The identifier system joins the fixed prefix, the practitioner's
                        // CodiceAsl and a fixed suffix string.
                        System = "http://qualificationidentifiers.example/" + dataRepository.GetPractitioner().CodiceAsl +
                                 StringLookup.StringDecoder.Decode(unchecked(-(82839599)) ^ -82872977),
                        Value = (string) data["Id"],
                    }
                };
            }


            fhirPractitioner.Qualification.Add(pQualificationComponent);


            return fhirPractitioner;
        }


        /**
         * ==============================================================================================================
         * Organization
         * ==============================================================================================================
         */
        private Organization BuildOrganization()
        {
            // definisco il riferimento a cui la filiera remota deve fare affidamento per aggregare le informazioni
            // attualmente viene utilizzato il codice della regione + il codice Asl
            // NOTA: visto il tipo di assegnazione dei codici di regione potrebbero essere sufficienti i 3 digit della Asl

            var org = new Organization();
            // The identifier is the plain concatenation of region code and ASL code, e.g. "080"
            // and "101" give "080101", and the same value is reused as the organization name.
            var neworganizationUbication = new Identifier()
            {
                Use = Identifier.IdentifierUse.Official,
                System = "termine-anagrafica",
                Value = dataRepository.GetPractitioner().CodiceRegione + dataRepository.GetPractitioner().CodiceAsl
            };
            org.Identifier.Add(neworganizationUbication);
            org.Name = neworganizationUbication.Value;

            return org;
        }

        /// <summary>
        /// Relies on the IIdentifier Equals implementation to match a visit to the patient.
        /// </summary>
        private bool MatchesVisitPatient(Visita visita, IIdentifier patientId)
        {
            return visita.IdPaziente.Equals(patientId);
        }

        /// <summary>
        /// Appends one completed activity to the care plan for each visit of the patient, taken
        /// from the repository's Accessi data.
        /// </summary>
        private void AddVisitActivities(IIdentifier patientId, CarePlan fhirCarePlan, JsonReference footprint)
        {
            // The repository result is cast to List<Visita>, so any other list type throws before
            // the loop starts.
            var visite = ((List<Visita>) dataRepository.GetData(myDataTypes.Accessi))
                .FindAll(visita => MatchesVisitPatient(visita, patientId));
            // If any step throws for a visit, the catch logs it and drops that visit alone; the
            // remaining visits still get their activities.
            foreach (var visita in visite)
            {
                try
                {
                    var activity = new CarePlan.ActivityComponent();
                    // Runs first so that the activity's Progress note and author reference are
                    // already set before the detail is built.
                    SetActivityProgress(fhirCarePlan, activity, visita.IdMedico.IdStr, footprint.PractitionerResource);
                    // Item1 of the visit codes is the coding code and Item2 is its display; both
                    // feed the first coding.
                    var visitCodes = GetVisitCodes(visita);
                    var codings = new List<Coding>();
                    codings.Add(new Coding()
                    {
                        System = StringLookup.StringDecoder.Decode(1112830109 ^ 1112820597),
                        Version = StringLookup.StringDecoder.Decode(494382904 ^ 494371518),
                        Code = visitCodes.Item1,
                        Display = visitCodes.Item2
                    });
                    // A second coding is added only for one fixed visit code, and which of the two
                    // codings is used depends on the lower-cased IdPrestazioneOvisita matching a
                    // fixed value.
                    if (visitCodes.Item1 == StringLookup.StringDecoder.Decode(1937253118 ^ 1937264794))
                    {
                        if (visita.IdPrestazioneOvisita.ToLower() ==
                            StringLookup.StringDecoder.Decode(unchecked(-(-240344533)) ^ 240377539))
                        {
                            codings.Add(new Coding()
                            {
                                System = StringLookup.StringDecoder.Decode(unchecked(-(1253323500)) ^ -1253356022),
                                Version = StringLookup.StringDecoder.Decode(311247130 >> 5 ^ 9717646),
                                Code = StringLookup.StringDecoder.Decode(758608215 ^ 758641199),
                                Display = StringLookup.StringDecoder.Decode(1879174018 ^ 1879140352)
                            });
                        }
                        else
                        {
                            codings.Add(new Coding()
                            {
                                System = StringLookup.StringDecoder.Decode(1675991365 ^ 1675958875),
                                Version = StringLookup.StringDecoder.Decode(1985355969 ^ 1985350983),
                                Code = StringLookup.StringDecoder.Decode(-1472653523 ^ -1472621343),
                                Display = StringLookup.StringDecoder.Decode(1848780910 ^ 1848814520)
                            });
                        }
                    }

                    // The detail is scheduled as a single event at the visit's execution time
                    // converted to UTC, and it reuses the care plan's Author as performer.
                    activity.Detail = new CarePlan.DetailComponent()
                    {
                        Performer = fhirCarePlan.Author,
                        Scheduled = new Timing()
                        {
                            EventElement = new List<FhirDateTime>()
                            {
                                new FhirDateTime(visita.DataEffettuazione.ToUniversalTime())
                            }
                        },
                        Status = CarePlan.CarePlanActivityStatus.Completed,
                        Category = new CodeableConcept()
                        {
                            Text = StringLookup.StringDecoder.Decode(2013402382 ^ 2013434116)
                        },
                        Code = new CodeableConcept()
                        {
                            Coding = codings
                        }
                    };
                    // Only visits with one fixed visit code get a reason code.
                    if (visitCodes.Item1 == StringLookup.StringDecoder.Decode(-2109449490 ^ -2109462326))
                    {
                        Coding codifica;
                        // A null diagnosis, or one without the expected marker text, gets a fixed
                        // default coding instead of a parsed one.
                        if (visita.Icd9Diagnosi == null ||
                            !visita.Icd9Diagnosi.Contains(StringLookup.StringDecoder.Decode(-1329244086 ^ -1329210262)))
                        {
                            codifica = new Coding()
                            {
                                System = StringLookup.StringDecoder.Decode(-1271115479 ^ -1271081713),
                                Version = StringLookup.StringDecoder.Decode(1936897214 ^ 1936890168),
                                Code = StringLookup.StringDecoder.Decode(274333811 ^ 274367515),
                                Display = StringLookup.StringDecoder.Decode(~-1583063468 ^ 1583031769)
                            };
                        }
                        else
                        {
                            // Takes the text inside the first bracket pair, e.g. "[401.9]
                            // Hypertension" splits into "", "401.9", " Hypertension", giving code
                            // "401.9".
                            string codiceDiagnosi = visita.Icd9Diagnosi.Split(new char[] {'[', ']'})[1];
                            codifica = new Coding()
                            {
                                System = StringLookup.StringDecoder.Decode(-1143687037 ^ -1143683841),
                                Version = StringLookup.StringDecoder.Decode(-1329244086 ^ -1329236532),
                                Code = codiceDiagnosi,
                                Display = visita.Icd9Diagnosi.Substring(
                                    visita.Icd9Diagnosi.IndexOf(
                                        StringLookup.StringDecoder.Decode(-1581511890 >> 5 ^ -49453931)) + 1).Trim()
                            };
                        }

                        List<CodeableConcept> reasonCodes = new List<CodeableConcept>()
                        {
                            new CodeableConcept()
                            {
                                Coding = new List<Coding>() {codifica}
                            }
                        };
                        activity.Detail.ReasonCode = reasonCodes;
                    }

                    fhirCarePlan.Activity.Add(activity);
                }
                catch (Exception e)
                {
                    // The log entry carries only the patient id, not which visit failed.
                    Logger.Error(StringLookup.StringDecoder.Decode(~1485578294 ^ -1485612261) + patientId.IdStr, e);
                }
            }
        }

        /// <summary>
        /// Fills the activity's first Progress annotation with an author reference and text that
        /// depend on whether the visit's practitioner turns out to differ from currentPractitioner.
        /// </summary>
        private void SetActivityProgress(CarePlan fhirCarePlan,
            CarePlan.ActivityComponent activity, string PractitionerID, string _referencePractitioner)
        {
            Logger.Debug("eGpiSpAdr:" + PractitionerID);
            // A fixed sentinel id or an empty id is treated as the current practitioner, so no
            // lookup runs.
            if (PractitionerID == StringLookup.StringDecoder.Decode(~1003179638 ^ -1003211601) ||
                string.IsNullOrEmpty(PractitionerID))
            {
                PractitionerID = currentPractitioner.IdStr;
            }

            string referencePractitioner = _referencePractitioner;
            // A remote lookup runs only for a different practitioner, and it starts from the
            // reference passed in from the footprint.
            if (PractitionerID != currentPractitioner.IdStr)
            {
                try
                {
                    // Only users of type base doctor or paediatrician are searched on the FHIR
                    // server by their fiscal code; all other types fall back to the current
                    // practitioner.
                    var user = ((IUserAdapter<IUser>) new UserAdapter(connectionParams)).GetUserFromId(PractitionerID);
                    if (user.Tipo == TipoUtente.MedicoBase || user.Tipo == TipoUtente.MedicoPediatra)
                    {
                        OperationOutcome oo = null;
                        string[] searchParams = new string[] {"identifier=" + user.CodiceFiscale};
                        var rese = fhirService.Search<Practitioner>(searchParams, ref oo);
                        if (rese?.Total > 0)
                        {
                            // Among the Practitioner entries, the one with the latest
                            // Meta.LastUpdated wins, and its id becomes the "Practitioner/{id}"
                            // reference.
                            var r = (Practitioner) rese.Entry.FindAll(be => be.Resource is Practitioner)
                                .OrderByDescending(entry => entry.Resource.Meta.LastUpdated).FirstOrDefault().Resource;
                            referencePractitioner = "Practitioner/" + r.Id;
                        }
                        else if (rese?.Total == 0) // se paziente non è iscritto ad un MMG
                        {
                            PractitionerID = currentPractitioner.IdStr;
                        }
                        else
                        {
                            PractitionerID = currentPractitioner.IdStr;
                        }
                    }
                    else
                    {
                        PractitionerID = currentPractitioner.IdStr;
                    }
                }
                catch (Exception e)
                {
                    PractitionerID = currentPractitioner.IdStr;
                    Logger.Error(e);
                }
            }

            // The first Progress note records the author reference; its text depends only on
            // whether PractitionerID still differs from currentPractitioner.IdStr after the lookup
            // above.
            activity.Progress = new List<Annotation>() {new Annotation()
            {
                // This is either the footprint reference or the one found by the search; on every
                // fallback path the footprint reference stays unchanged.
                Author = new ResourceReference()
                {
                    Reference = referencePractitioner
                },
            }};
            // currentPractitioner.IdStr marks "no other practitioner". Every lookup failure, including
            // an unexpected exception, falls back to it, so the note then reads that the base
            // doctor both requested and adopted the visit.
            if (PractitionerID != currentPractitioner.IdStr)
            {
                activity.Progress[0].Text = "Richiedente: Medico di Base, Adottante: Uro Andrologo periferico";
            }
            else
            {
                activity.Progress[0].Text = "Richiedente: Medico di Base, Adottante: Medico di Base";
            }
        }
    }
}
