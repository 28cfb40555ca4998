/*
 * Builds FHIR transaction bundles from each patient's care plan data for the batch date.
 * GetBundleList sets the session flags and, on a forced resend, clears two user options. It then
 * either calls GetBundleFlussi for each patient in patientList, or loads references without a
 * patient id and hands them to BuildBundles. GetBundleFlussi works on the references.Data entry
 * keyed by BatchDate.ToShortDateString(). It syncs, saves the references, fills a key/value
 * dictionary, and passes that dictionary to BuildResource for each resource type it adds. Failures
 * are written to that entry's error fields and saved through dataRepository.SetReferences.
 */
using DAO;
using StringLookup;
using Hl7.Fhir.Model;
using Clinical;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Elvetia.Selrivo
{
    public partial class Flussi : ComContracts.IImmunizationGateway
    {
        /// <summary>
        /// Returns null in two cases: online sync cannot resolve the patient reference, or
        /// BuildResource yields no care plan. In every other case it returns the bundle, even after
        /// errors; the outer catch keeps the entries added before the failure.
        /// </summary>
        public Bundle GetBundleFlussi(Beans.Interface.IIdentifier patientId, JsonReference references, bool onlineSync)
        {
            // A transaction bundle is filled in a fixed order: message header, then patient,
            // practitioner and organization when needed, then the care plan, its immunizations and
            // its observations.
            Bundle bundle = new Bundle { Type = Bundle.BundleType.Transaction };
            // BuildResource reads its inputs from this dictionary, and the later steps add to it.
            // It is new on each call, so the unguarded Add calls below cannot hit a duplicate key.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { StringDecoder.pCjQryxVRs(-209435657 ^ -209441417), references },
                { StringDecoder.pCjQryxVRs(-1503960298 ^ -1503982212), patientId },
                { StringDecoder.pCjQryxVRs(1512169757 ^ 1512145067), references.PractitionerMGI },
                { StringDecoder.pCjQryxVRs(-209435657 ^ -209441431), references.PractitionerResource },
                { StringDecoder.pCjQryxVRs(361420646 ^ 361413034), references.OrganizationResource }
            };
            try
            {
                // A forced resend clears the error state and the resource id of the batch entry.
                // It also gives the four references new values, each a fixed prefix plus a fresh
                // GUID. The prefix checks further down decide from these values.
                if (settings.ForzaReinvioDiTutto)
                {
                    // ToShortDateString follows the current culture's date format, so the key for
                    // the same BatchDate depends on the machine's culture settings.
                    references.Data[BatchDate.ToShortDateString()].IsInError = false;
                    references.Data[BatchDate.ToShortDateString()].ErrorDescription = "";
                    references.Data[BatchDate.ToShortDateString()].ResourceId = "";
                    references.OrganizationResource = StringDecoder.pCjQryxVRs(1009131803 ^ 1009126347) + Guid.NewGuid();
                    references.PatientResource = StringDecoder.pCjQryxVRs(1332115099 << 1 ^ -1630746650) + Guid.NewGuid();
                    references.PractitionerResource = StringDecoder.pCjQryxVRs(unchecked(-(1376615733)) ^ -1376588751) + Guid.NewGuid();
                    references.PractitionerMGI = StringDecoder.pCjQryxVRs(152836476 ^ 152860550) + Guid.NewGuid();
                }
                try
                {
                    // Runs whether or not onlineSync is set, so the care plan sync happens in both
                    // modes.
                    SyncCarePlan(patientId, references);
                    if (onlineSync)
                    {
                        // Online mode clears the error state before it resolves the practitioner,
                        // the patient and the organization.
                        references.Data[BatchDate.ToShortDateString()].IsInError = false;
                        references.Data[BatchDate.ToShortDateString()].ErrorDescription = "";
                        ResolvePractitionerReference(references, patientId, currentPractitioner);
                        // Returning here also skips the SetReferences save below, so nothing from
                        // this call is stored for the patient.
                        if (!ResolvePatientReference(patientId, references))
                        {
                            return null;
                        }

                        SyncOrganization(references);
                    }
                }
                catch (TimeoutException)
                {
                    references.Data[BatchDate.ToShortDateString()].IsInError = true;
                    references.Data[BatchDate.ToShortDateString()].ErrorDescription = StringDecoder.pCjQryxVRs(~1012589789 ^ -1012566986);
                    dataRepository.SetReferences(patientId, references);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    references.Data[BatchDate.ToShortDateString()].IsInError = true;
                    references.Data[BatchDate.ToShortDateString()].ErrorDescription = StringDecoder.pCjQryxVRs(2132805387 ^ 2132830309);
                    dataRepository.SetReferences(patientId, references);
                }

                dataRepository.SetReferences(patientId, references);

                // vrn stays empty unless the manager response contains the checked key. The empty
                // value is still added to the dictionary.
                var managerResponse = DAO.Millewin.ManagerProxy.getInstance().PropertiesManager.getResource(StringDecoder.pCjQryxVRs(728804186 ^ 728810732), "", "");
                string vrn = "";
                if (managerResponse.ContainsKey(StringDecoder.pCjQryxVRs(-1702026739 ^ -1702015521)))
                {
                    vrn = (string)managerResponse[StringDecoder.pCjQryxVRs(1173547779 << 5 ^ -1101197390)];
                }

                dictionary.Add(StringDecoder.pCjQryxVRs(182169955 ^ -1075173913 ^ -1255015562), references.Data[BatchDate.ToShortDateString()].ResourceId);
                // The choice rests on the care plan resource id, which needs both the prefix and
                // more than 12 characters. For example, an id of exactly 12 characters that has
                // the prefix takes the else branch.
                if (references.Data[BatchDate.ToShortDateString()].ResourceId.StartsWith(StringDecoder.pCjQryxVRs(738247734 ^ 738258640)) && references.Data[BatchDate.ToShortDateString()].ResourceId.Length > 12)
                {
                    dictionary.Add(StringDecoder.pCjQryxVRs(1908915375 ^ 1908919479), StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30678752));
                }
                else
                {
                    dictionary.Add(StringDecoder.pCjQryxVRs(unchecked(-549219233 + 2000164574) ^ 1450957605), StringDecoder.pCjQryxVRs(-1548342018 ^ -1548329792));
                }
                dictionary.Add(StringDecoder.pCjQryxVRs(1222801751 ^ 1222773017), vrn);

                // The message header is always sent as a POST, with a full URL built from a fixed
                // prefix and a new GUID.
                MessageHeader messageHeader = BuildResource<MessageHeader>(dictionary, references);
                bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = StringDecoder.pCjQryxVRs(-1548342018 ^ -1548351954) + Guid.NewGuid(), Resource = messageHeader, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.POST, Url = fhirService.BaseUrl + StringDecoder.pCjQryxVRs(unchecked(-749419304 - -82676586) ^ -666755042) } });
                // The change check runs before the log and the prefix test. The patient entry is
                // added when either the reference has the prefix or the patient changed.
                bool patientChanged = CheckPatientChanged(dictionary, references);
                Logger.Debug(StringDecoder.pCjQryxVRs(197879205 ^ 197858777) + references.PatientResource);
                if (references.PatientResource.StartsWith(StringDecoder.pCjQryxVRs(~148344583 ^ -148350424)) || patientChanged)
                {
                    Patient patient = BuildResource<Patient>(dictionary, references);
                    Bundle.HTTPVerb method = Bundle.HTTPVerb.POST;
                    // A built patient with an Id becomes a PUT to the URL that ends in that Id;
                    // one without an Id becomes a POST to the collection URL.
                    if (!string.IsNullOrEmpty(patient.Id))
                    {
                        method = Bundle.HTTPVerb.PUT;
                    }
                    bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = references.PatientResource, Resource = patient, Request = new Bundle.RequestComponent { Method = method, Url = fhirService.BaseUrl + (string.IsNullOrEmpty(patient.Id) ? StringDecoder.pCjQryxVRs(622084238 ^ 622080040) : StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225474809) + patient.Id) } });
                }

                // Same pattern as the patient, but the change check takes only the references.
                bool practitionerChanged = CheckPractitionerChanged(references);
                if (references.PractitionerResource.StartsWith(StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069898856)) || practitionerChanged)
                {
                    Practitioner doctor = BuildResource<Practitioner>(dictionary, references);
                    Bundle.HTTPVerb method = Bundle.HTTPVerb.POST;
                    if (!string.IsNullOrEmpty(doctor.Id))
                    {
                        method = Bundle.HTTPVerb.PUT;
                    }
                    bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = references.PractitionerResource, Resource = doctor, Request = new Bundle.RequestComponent { Method = method, Url = fhirService.BaseUrl + (string.IsNullOrEmpty(doctor.Id) ? StringDecoder.pCjQryxVRs(1324350358 ^ 1324321612) : StringDecoder.pCjQryxVRs(unchecked(-(615788133)) ^ -615800543) + doctor.Id) } });
                }

                // The organization is added only by the prefix test, and always as a POST.
                if (references.OrganizationResource.StartsWith(StringDecoder.pCjQryxVRs(622084238 ^ 622094942)))
                {
                    Organization organization = BuildResource<Organization>(dictionary, references);
                    bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = references.OrganizationResource, Resource = organization, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.POST, Url = fhirService.BaseUrl + StringDecoder.pCjQryxVRs(823031034 ^ 823002114) } });
                }

                // A null care plan discards every entry built so far. The references were already
                // saved above.
                CarePlan carePlan = BuildResource<CarePlan>(dictionary, references);
                if (carePlan == null)
                {
                    return null;
                }
                Bundle.HTTPVerb carePlanMethod = Bundle.HTTPVerb.POST;
                if (!string.IsNullOrEmpty(carePlan.Id))
                {
                    carePlanMethod = Bundle.HTTPVerb.PUT;
                }
                // The care plan entry uses the batch entry's ResourceId as its full URL. It is a
                // PUT with an Id suffix when the care plan has an Id.
                bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = references.Data[BatchDate.ToShortDateString()].ResourceId, Resource = carePlan, Request = new Bundle.RequestComponent { Method = carePlanMethod, Url = fhirService.BaseUrl + StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025723576) + (string.IsNullOrEmpty(carePlan.Id) ? "" : StringDecoder.pCjQryxVRs(1675991365 ^ 1676008591) + carePlan.Id) } });

                // Vaccinazioni
                foreach (var item in carePlan.Activity.FindAll(DelegateCache.VaccinationActivityFilter ??= new Predicate<CarePlan.ActivityComponent>(DelegateCache.Instance.IsVaccinationActivity)))
                {
                    // If an activity has no outcome reference, FirstOrDefault gives null and this
                    // line throws. The outer catch records that exception as an error and returns
                    // the bundle as it stands.
                    if (item.OutcomeReference.FirstOrDefault().Reference.StartsWith(StringDecoder.pCjQryxVRs(~-1846809639 ^ 1846814286)))
                    {
                        string annotation = (string)item.Detail.Annotations(typeof(string)).FirstOrDefault();
                        // The annotation is set again on every activity, so each BuildResource
                        // call sees the annotation of the current activity.
                        if (dictionary.ContainsKey(StringDecoder.pCjQryxVRs(494382904 ^ 494394900)))
                        {
                            dictionary[StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47161998)] = annotation;
                        }
                        else
                        {
                            dictionary.Add(StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546639320), annotation);
                        }
                        Immunization immunization = BuildResource<Immunization>(dictionary, references);

                        // Each immunization is a POST, and its full URL is the activity's first
                        // outcome reference.
                        bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = item.OutcomeReference.FirstOrDefault().Reference, Resource = immunization, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.POST, Url = fhirService.BaseUrl + StringDecoder.pCjQryxVRs(unchecked(-(-1841046318)) ^ 1841058402) } });
                    }
                }

                // Observation
                foreach (var item in carePlan.Activity.FindAll(DelegateCache.CompanyAgreementActivityFilter ??= new Predicate<CarePlan.ActivityComponent>(DelegateCache.Instance.IsCompanyAgreementActivity)))
                {
                    var context = new ImmunizationContext();
                    // The tuple comes from the activity detail's annotations. Its Item2 list is
                    // added to the dictionary below only when the checked key is not already
                    // present.
                    context.ResourceIdPair = (Tuple<string, List<ResourceReference>>)item.Detail.Annotations(typeof(Tuple<string, List<ResourceReference>>)).FirstOrDefault();
                    if (!dictionary.ContainsKey(StringDecoder.pCjQryxVRs(604889061 ^ 604876431)))
                    {
                        dictionary.Add(StringDecoder.pCjQryxVRs(442303039 ^ 442331989), context.ResourceIdPair.Item2);
                    }

                    // Fetched again on every activity. List.Find returns null when no record
                    // matches the context's observation id, and that null is what gets stored.
                    List<BundleEntryObservation> pattiAziendali = (List<BundleEntryObservation>)dataRepository.GetData(myDataTypes.PattiAziendali);
                    // The first observation adds the matching record under this key; every later
                    // one replaces it.
                    if (!dictionary.ContainsKey(StringDecoder.pCjQryxVRs(1866720864 ^ 1866700790)))
                    {
                        dictionary.Add(StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225475071), pattiAziendali.Find(new Predicate<BundleEntryObservation>(context.MatchesObservationId)));
                    }
                    else
                    {
                        dictionary[StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069921058)] = pattiAziendali.Find(new Predicate<BundleEntryObservation>(context.MatchesObservationId));
                    }

                    // The observation follows the same POST or PUT choice as the care plan, with
                    // an Id suffix when it has an Id.
                    Observation observation = BuildResource<Observation>(dictionary, references);
                    Bundle.HTTPVerb methodObservation = Bundle.HTTPVerb.POST;
                    if (!string.IsNullOrEmpty(observation.Id))
                    {
                        methodObservation = Bundle.HTTPVerb.PUT;
                    }
                    bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = item.OutcomeReference.FirstOrDefault().Reference, Resource = observation, Request = new Bundle.RequestComponent { Method = methodObservation, Url = fhirService.BaseUrl + StringDecoder.pCjQryxVRs(unchecked(-1842243621 - -2017407946) ^ 175159827) + (string.IsNullOrEmpty(observation.Id) ? "" : StringDecoder.pCjQryxVRs(-1038151040 ^ -1038133430) + observation.Id) } });
                }

                // The built bundle is sent only in online mode. A timeout or any other failure is
                // recorded on the batch entry and saved, and the bundle is still returned.
                if (onlineSync)
                {
                    try
                    {
                        SyncCarePlan(bundle, BatchDate, references, patientId);
                    }
                    catch (TimeoutException)
                    {
                        references.Data[BatchDate.ToShortDateString()].IsInError = true;
                        references.Data[BatchDate.ToShortDateString()].ErrorDescription = StringDecoder.pCjQryxVRs(1009131803 ^ 1009143311);
                        dataRepository.SetReferences(patientId, references);
                    }
                    catch (Exception)
                    {
                        references.Data[BatchDate.ToShortDateString()].IsInError = true;
                        references.Data[BatchDate.ToShortDateString()].ErrorDescription = StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47168720);
                        dataRepository.SetReferences(patientId, references);
                    }
                }
            }
            catch (Exception)
            {
                references.Data[BatchDate.ToShortDateString()].IsInError = true;
                references.Data[BatchDate.ToShortDateString()].ErrorDescription = StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30678820);
                dataRepository.SetReferences(patientId, references);
            }
            return bundle;
        }
        /// <summary>
        /// The ACN path builds one bundle per patient in patientList, until cts is cancelled, and
        /// drops patients whose bundle is null. The other path builds bundles from references
        /// loaded without a patient id.
        /// </summary>
        public List<Bundle> GetBundleList(bool isFlussoACN, bool onlineSync, CancellationToken cts)
        {
            // Each patient's bundle goes into this bag in patient order, and the bag is turned
            // into a list at the end.
            ConcurrentBag<Bundle> results = new ConcurrentBag<Bundle>();

            ParallelOptions parallelOptions = new ParallelOptions();
            parallelOptions.CancellationToken = cts;
            parallelOptions.MaxDegreeOfParallelism = 2;

            // Both flags are reset before any bundle is built, for either path.
            isSessionOpen = true;
            isPractitionerChecked = false;
            // A forced resend first clears two user options for the current practitioner by storing
            // empty values for them.
            if (settings.ForzaReinvioDiTutto)
            {
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                KeyValuePair<string, string> item = new KeyValuePair<string, string>(StringDecoder.pCjQryxVRs(1866720864 ^ 1866714550), string.Empty);
                list.Add(item);
                KeyValuePair<string, string> item2 = new KeyValuePair<string, string>(StringDecoder.pCjQryxVRs(-1671091117 >> 4 ^ -104431911), string.Empty);
                list.Add(item2);
                // The options are stored under the current practitioner's IdStr, with empty
                // strings as their values.
                dataRepository.storage.SetUserOpzioni(currentPractitioner.IdStr, list);
            }

            if (isFlussoACN)
            {
                // An empty patient list throws before any references are read.
                if (patientList.Count == 0)
                    throw new EmptyPatientListException();

                foreach (var patientId in patientList)
                {
                    // Cancellation is checked only between patients. A patient already in progress
                    // is finished, and the bundles built so far are returned.
                    if (cts.IsCancellationRequested)
                        break;
                    // The references are loaded per patient under the same date key that
                    // GetBundleFlussi uses.
                    JsonReference references = dataRepository.GetReferences(BatchDate.ToShortDateString(), patientId);
                    Bundle bundle = GetBundleFlussi(patientId, references, onlineSync);
                    if (bundle != null)
                    {
                        results.Add(bundle);
                    }
                }
                return results.ToList();
            }
            else
            {
                List<Bundle> bundles = new List<Bundle>();
                // The references are loaded with a null patient id, and BuildBundles adds its
                // results straight into the list that is returned.
                JsonReference references = dataRepository.GetReferences(BatchDate.ToShortDateString(), null);
                BuildBundles(bundles, references);

                return bundles;
            }
        }
    }
}
