/*
 * Builds the FHIR transaction Bundle sent for one batch period, plus the CarePlan that goes into
 * it. LoadData must run first: it sets BatchDate and creationTime and fills patientList, and
 * BatchDate.ToShortDateString() is the key used to reach this batch's entry in references.Data.
 * GetBundlePatti fills a parameters dictionary and passes it, with the references, to
 * BuildResource, which picks the builder for the requested resource type. It puts a MessageHeader
 * first, then adds Practitioner and Organization entries only when their references are temporary
 * urn:uuid values, and appends the caller's entries last. BuildCarePlan collects activities from
 * the Add*Activities helpers and can return null.
 */
using DAO.Millewin;
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using log4net;
using MilleBridge;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Elvetia.Selrivo
{
    public partial class Flussi : ComContracts.IImmunizationGateway
    {
        /// <summary>
        /// Expects a non-empty entries list, because entries[0] is read for the prefix, and an
        /// entry in references.Data for the current BatchDate.
        /// </summary>
        public Bundle GetBundlePatti(List<Bundle.EntryComponent> entries, JsonReference references)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            var user = dataRepository.GetPractitioner();
            // Clears this batch's error state before the practitioner and organization are
            // resolved again.
            references.Data[BatchDate.ToShortDateString()].IsInError = false;
            references.Data[BatchDate.ToShortDateString()].ErrorDescription = "";
            ResolvePractitionerReference(references, null, user.IdMw);
            SyncOrganization(references);

            var bundle = new Bundle()
            {
                Type = Bundle.BundleType.Transaction
            };

            // The same dictionary goes to every builder in this method, so later keys add to what
            // earlier builders saw; this key is overwritten with PractitionerMGI before the
            // Practitioner is built.
            parameters.Add(".practitionerMGI", references.PractitionerResource);

            // Joins all entry FullUrls with '|': entries "urn:uuid:a" and "urn:uuid:b" give
            // "urn:uuid:a|urn:uuid:b".
            parameters.Add("PK", string.Join("|", entries.Select(x => x.FullUrl)));
            // The prefix is taken from the first entry only and is taken to hold for all of them.
            parameters.Add("Prefix", entries[0].FullUrl.StartsWith("urn:uuid:") ? "urn:uuid:" : "");
            var propertyManager = ManagerProxy.getInstance().PropertiesManager;
            var properties = propertyManager.getResource("MINISTRY_FLUSSO_D", "", "");
            var conProlungataAssistenza = "";
            // If the key is missing the parameter stays an empty string, so the MessageHeader
            // builder always finds "consensoProlungata".
            if (properties.ContainsKey("CONSENSO_PROLUNGATA_ASSISTENZA")) conProlungataAssistenza = (string)properties["CONSENSO_PROLUNGATA_ASSISTENZA"];

            parameters.Add("consensoProlungata", conProlungataAssistenza);

            // Built before the practitioner is resolved again, so it carries the reference set up
            // for the repository's practitioner.
            var mh = BuildResource<MessageHeader>(parameters, references);
            bundle.Entry.Add(new Bundle.EntryComponent()
            {
                FullUrl = "urn:uuid:" + Guid.NewGuid().ToString(),
                Resource = mh,
                Request = new Bundle.RequestComponent()
                {
                    Method = Bundle.HTTPVerb.POST,
                    Url = fhirService.BaseUrl + "MessageHeader"
                }
            });

            // The practitioner reference is resolved again for the current practitioner. The
            // MessageHeader built above used the reference tied to the logged-in doctor.
            ResolvePractitionerReference(references, null, currentPractitioner);

            parameters[".practitionerMGI"] = references.PractitionerMGI;
            // A urn:uuid reference points to a resource that does not exist yet, so it is POSTed
            // in this transaction with FullUrl equal to the reference, letting other entries
            // resolve it; a server id gets no entry.
            if(references.PractitionerResource.StartsWith("urn:uuid:"))
            {
                var pr = BuildResource<Practitioner>(parameters, references);
                bundle.Entry.Add(new Bundle.EntryComponent()
                {
                    FullUrl = references.PractitionerResource,
                    Resource = pr,
                    Request = new Bundle.RequestComponent()
                    {
                        Method = Bundle.HTTPVerb.POST,
                        Url = fhirService.BaseUrl + "Practitioner"
                    }
                });
            }           

            // Added only now, so the Practitioner builder above never sees this key; Add would
            // throw if the key already existed.
            parameters.Add(".organizzazioneSanitaria", references.OrganizationResource);
            // Same rule as for the practitioner: a new Organization entry is added only for a
            // temporary urn:uuid reference.
            if (references.OrganizationResource.StartsWith("urn:uuid:"))
            {
                var orgR = BuildResource<Organization>(parameters, references);
                bundle.Entry.Add(new Bundle.EntryComponent()
                {
                    FullUrl = references.OrganizationResource,
                    Resource = orgR,
                    Request = new Bundle.RequestComponent()
                    {
                        Method = Bundle.HTTPVerb.POST,
                        Url = fhirService.BaseUrl + "Organization"
                    }
                });
            }         

            // Caller entries go in last and are not changed.
            bundle.Entry.AddRange(entries);

            return bundle;
        }

        /// <summary>
        /// Sets the shared period state that GetBundlePatti and BuildCarePlan read.
        /// </summary>
        public void LoadData(Beans.Interface.IIdentifier patientId, DateTime dataInizio, DateTime? dataFine)
        {
            BatchDate = dataInizio;
            // With no end date, creationTime is one month after the start minus one day, which
            // from the 1st of a month is that month's last day; with an end date its value is not
            // used and creationTime is the current time.
            if (!dataFine.HasValue)
            {
                creationTime = dataInizio.AddMonths(1).AddDays(-1);
            }
            else
            {
                creationTime = DateTime.Now;
            }

            if (patientId != null)
            {
                patientList = dataRepository.LoadData(patientId, dataInizio, creationTime);
            }
            else
            {
                // A null patientId is swapped for a fresh IdMwPatient, so the repository always
                // receives an identifier.
                Beans.Interface.IIdentifier pmgi = new Beans.IdMwPatient();
                patientList = dataRepository.LoadData(pmgi, dataInizio, creationTime);
            }
        }

        /// <summary>
        /// Compares without regard to case through ToLower, which needs IdPrestazioneOvisita to be
        /// non-null; any value other than "prestazione" gets the second code, and the system is
        /// always SNOMED CT.
        /// </summary>
        private static Tuple<string, string> GetVisitCodes(Beans.Visita visit)
        {
            string code = string.Empty;
            string system = string.Empty;

            if (visit.IdPrestazioneOvisita.ToLower() == "prestazione")
            {
                code = "2591000241103";
                system = "http://snomed.info/sct";
            }
            else
            {
                code = "2491000241101";
                system = "http://snomed.info/sct";
            }

            return new Tuple<string, string>(code, system);
        }

        /// <summary>
        /// OrigineSpesa is an exact, case-sensitive check and wins over any impegnative. Otherwise
        /// only the first impegnativa's Urgenza counts: "B" and "D" get their own codes and any
        /// other value gets the default. A null or empty list gives the same code as "D".
        /// </summary>
        private static Tuple<string, string> GetPrescriptionCodes(Beans.Accertamento accertamento, List<Beans.Impegnativa> impegnative)
        {
            string code = string.Empty;
            string system = string.Empty;

            if (accertamento.OrigineSpesa == "LIBERO-PROSCRIZIONE")
            {
                code = "2491000241101";
                system = "http://snomed.info/sct";
            }
            else if (impegnative != null && impegnative.Count > 0)
            {
                switch (impegnative[0].Urgenza)
                {
                    case "B":
                        code = "25561000246102";
                        system = "http://snomed.info/sct";
                        break;
                    case "D":
                        code = "2591000241103";
                        system = "http://snomed.info/sct";
                        break;
                    default:
                        code = "2491000241101";
                        system = "http://snomed.info/sct";
                        break;
                }
            }
            else
            {
                code = "2591000241103";
                system = "http://snomed.info/sct";
            }

            return new Tuple<string, string>(code, system);
        }

        /// <summary>
        /// Picks the builder by comparing typeof(TResource), and casts through object because a
        /// generic type parameter cannot be converted directly. Any type not listed throws
        /// NotSupportedException carrying the type name.
        /// </summary>
        private TResource BuildResource<TResource>(Dictionary<string, object> parameters, JsonReference references)
        {
            if (typeof(TResource) == typeof(Hl7.Fhir.Model.Patient))
            {
                return (TResource)(object)BuildPatient(parameters, references);
            }
            else if (typeof(TResource) == typeof(Practitioner))
            {
                return (TResource)(object)BuildPractitioner(parameters, references);
            }
            else if (typeof(TResource) == typeof(Organization))
            {
                // The Organization builder gets no parameters or references.
                return (TResource)(object)BuildOrganization();
            }
            else if (typeof(TResource) == typeof(CarePlan))
            {
                return (TResource)(object)BuildCarePlan(parameters, references);
            } else if (typeof(TResource) == typeof(Immunization)) {
                return (TResource)(object)BuildImmunization(parameters, references);
            }
            else if (typeof(TResource) == typeof(MessageHeader))
            {
                return (TResource)(object)BuildMessageHeader(parameters);
            }
            else if (typeof(TResource) == typeof(Observation))
            {
                return (TResource)(object)BuildObservation(parameters);
            }
            else
            {
                throw new NotSupportedException(typeof(TResource).Name);
            }
        }

        /// <summary>
        /// parameters must hold an IIdentifier under "patientId"; a missing key throws
        /// KeyNotFoundException and another type throws InvalidCastException.
        /// </summary>
        private CarePlan BuildCarePlan(Dictionary<string, object> parameters, JsonReference references)
        {
            var idMw = (Beans.Interface.IIdentifier)parameters["patientId"];

            CarePlan cp = new CarePlan();
            // A stored server reference such as "CarePlan/123" gives Id "123", so the existing
            // plan is identified; an empty or "urn" value leaves Id unset.
            if (!references.Data[BatchDate.ToShortDateString()].ResourceId.StartsWith("urn") && references.Data[BatchDate.ToShortDateString()].ResourceId != "")
            {
                cp.Id = references.Data[BatchDate.ToShortDateString()].ResourceId.Split('/')[1];
            }
            cp.Status = CarePlan.CarePlanStatus.Active;
            cp.Intent = CarePlan.CarePlanIntent.Proposal;
            // Start is a plain date, while End is written with a fixed +02:00 offset.
            cp.Period = new Period()
            {
                Start = BatchDate.ToString("yyyy-MM-dd"),
                End = creationTime.ToString("yyyy-MM-ddTHH:mm:ss+02:00")
            };
            cp.Subject = new ResourceReference() { Reference = references.PatientResource };
            cp.Subject.AddAnnotation(idMw.IdStr);
            var author1 = new List<ResourceReference>
            {
                new ResourceReference() { Reference = references.PractitionerResource },
                new ResourceReference() { Reference = references.OrganizationResource }
            };
            cp.Author = author1;
            // Each helper appends to cp.Activity, so this call order sets the order of activities.
            AddHospitalActivities(idMw, cp, references);
            AddVisitActivities(idMw, cp, references);
            AddHomeVisitActivities(idMw, cp, references);
            AddPpipAndHealthCheckActivities(idMw, cp, references);
            AddAdiAdpActivities(idMw, cp, references);
            AddVaccineActivities(idMw, cp, references);
            AddCompanyAgreementActivities(idMw, cp, references);

            if (cp != null)
            {
                // This also holds with zero activities, since 0 equals 0. In that case a patient
                // who is not under the SSN agreement, or is TERMINATO, DEREGISTRATO, SCADUTO or
                // REVOCATO, gets null instead of a plan, and callers must handle null.
                if (cp.Activity.Count == cp.Activity.FindAll(x => x.Detail.Prohibited == true).Count)
                {                    
                    var paziente = dataRepository.GetPatient((Beans.Interface.IIdentifier)parameters["patientId"]);

                    if (paziente.TipoConvenzione != Beans.Convenzione.SSN ||
                                paziente.StatoRevoca == Beans.StatoAffiliazione.TERMINATO ||
                                paziente.StatoRevoca == Beans.StatoAffiliazione.DEREGISTRATO ||
                                paziente.StatoRevoca == Beans.StatoAffiliazione.SCADUTO ||
                                paziente.StatoRevoca == Beans.StatoAffiliazione.REVOCATO
                                )
                    {
                        return null;
                    }                    
                }
            }
            return cp;
        }
    }
}
