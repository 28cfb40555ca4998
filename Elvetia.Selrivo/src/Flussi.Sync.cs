/*
 * Builds FHIR transaction bundles for the indicator records of one batch date and keeps server ids
 * for those records, the care plan and the organisation in the JsonReference state. BuildBundles
 * reads the records from dataRepository and, depending on settings flags, adds or swaps in
 * synthetic indicator records. It then calls ResolveResourceIds, turns each record into an
 * Observation through BuildResource and sorts the entries into groups. ResolveResourceIds,
 * SyncCarePlan and SyncOrganization all read and update the entry keyed by
 * BatchDate.ToShortDateString(), and two of them save it through dataRepository.SetReferences. Ids
 * built from the byte-encoded prefix plus a GUID mark local resources, which the sync methods test
 * with StartsWith.
 */
namespace Elvetia.Selrivo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Beans;
    using Beans.Interface;
    using Hl7.Fhir.Model;
    using Clinical;
    using DAO;
    using ComContracts;

    public partial class Flussi : IImmunizationGateway
    {
        /// <summary>
        /// Turns the indicator records for BatchDate into FHIR bundles and appends them to the list in a
        /// fixed order: failed entries, then new ones, then updated ones. An empty group adds no
        /// bundle.
        /// </summary>
        private void BuildBundles(List<Bundle> bundles, JsonReference riferimenti)
        {
            // The cast throws InvalidCastException if the stored data is another type. The flags
            // below add to or clear this list in place, and the loop later works on whatever the
            // list holds then.
            List<BundleEntryObservation> list = (List<BundleEntryObservation>)dataRepository.GetData(myDataTypes.PattiAziendali);

            // The empty check runs before any flag, so an empty batch stops here even when a flag
            // would have added a synthetic record.
            if (list.Count == 0)
            {
                throw new EmptyPatientListException();
            }

            // New entries (POST), failed updates and verified updates are kept apart so that each
            // becomes its own bundle.
            var observationSuccesslist = new List<Bundle.EntryComponent>();
            var observationError = new List<Bundle.EntryComponent>();
            var observationSuccessVerified = new List<Bundle.EntryComponent>();

            // Random.Next excludes its upper bound, so the value is 1 to 1599. One value serves as
            // the numerator of every synthetic ratio in this call, over a denominator of 1600; for
            // example, 400 gives 400/1600.
            var percentuale = (decimal)new Random().Next(1, 1600);

            if (settings.AggiungiIndicatoreNonMGI)
            {
                // Each flag checks only the first Coding of every record. When no record carries
                // the plain code MGI, one record is appended and the existing ones are kept. A
                // record with an empty Coding list makes the lookup throw.
                if (list.Find(x => x.Code.Coding[0].Code == "MGI") == null)
                {
                    list.Add(new BundleEntryObservation()
                    {
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>() { new Coding
                            {
                                // The coding system joins a byte-encoded prefix, the
                                // practitioner's CodiceAsl and a byte-encoded suffix.
                                Code = Encoding.ASCII.GetString(new byte[] { 77, 71, 73 }),
                                System = Encoding.ASCII.GetString(new byte[] { 117, 114, 110, 58, 111, 105, 100, 58 }) + dataRepository.GetPractitioner().CodiceAsl + Encoding.ASCII.GetString(new byte[] { 46, 49, 46, 50, 58, 46, 53 }),
                                Display = Encoding.ASCII.GetString(new byte[] { 77, 71, 73 })
                            }
                            }
                        },
                        Value = new Ratio
                        {
                            Numerator = new Quantity(percentuale, Encoding.ASCII.GetString(new byte[] { 37 })),
                            Denominator = new Quantity(1600, "", "")
                        },
                        Id = Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 }) + Guid.NewGuid().ToString()
                    });
                }
            }

            if (settings.AggiungiIndicatoreERR)
            {
                // Unlike the MGI branch, this branch clears the list before adding. When the plain
                // code ERR is missing, the batch goes on with just the new record, and later flags
                // test the list as left here.
                if (list.Find(x => x.Code.Coding[0].Code == "ERR") == null)
                {
                    list.Clear();
                    list.Add(new BundleEntryObservation()
                    {
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>() { new Coding
                            {
                                Code = Encoding.ASCII.GetString(new byte[] { 69, 82, 82, 95, 70, 65, 76, 84, 79 }),
                                Display = Encoding.ASCII.GetString(new byte[] { 69, 82, 82, 95, 70, 65, 76, 84, 79 })
                            }
                            }
                        },
                        Value = new Ratio
                        {
                            Numerator = new Quantity(percentuale, Encoding.ASCII.GetString(new byte[] { 37 })),
                            Denominator = new Quantity(1600, "", "")
                        },
                        Id = Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 }) + Guid.NewGuid().ToString()
                    });
                }
            }

            if (settings.AggiungiIndicatoreTIME)
            {
                // This branch keys on the plain code TD_PRESCRIZIONE and follows the same
                // clear-and-add pattern, so it can replace whatever earlier flags left.
                if (list.Find(x => x.Code.Coding[0].Code == "TD_PRESCRIZIONE") == null)
                {
                    list.Clear();
                    list.Add(new BundleEntryObservation()
                    {
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>() { new Coding
                            {
                                Code = Encoding.ASCII.GetString(new byte[] { 84, 68, 95, 80, 82, 69, 83, 67, 82, 73, 90, 73, 79, 78, 69 }),
                                Display= Encoding.ASCII.GetString(new byte[] { 84, 68, 32, 80, 82, 69, 83, 67, 82, 73, 90, 73, 79, 78, 69 })
                            }
                            }
                        },
                        Value = new Ratio
                        {
                            Numerator=new Quantity(percentuale, Encoding.ASCII.GetString(new byte[] { 37 })),
                            Denominator=new Quantity(1600, "", "")
                        },
                        Id = Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 }) + Guid.NewGuid().ToString()
                    });
                }
            }

            if (settings.AggiungiIndicatoreTIME2)
            {
                // This branch keys on TD_PRESCRIZIONE_2018. The check is an exact match on Code,
                // so a record with TD_PRESCRIZIONE does not satisfy it.
                if (list.Find(x => x.Code.Coding[0].Code == "TD_PRESCRIZIONE_2018") == null)
                {
                    list.Clear();
                    list.Add(new BundleEntryObservation()
                    {
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>() { new Coding
                            {
                                Code= Encoding.ASCII.GetString(new byte[] { 84, 68, 95, 80, 82, 69, 83, 67, 82, 73, 90, 73, 79, 78, 69, 95, 50, 48, 49, 56 }),
                                Display = Encoding.ASCII.GetString(new byte[] { 84, 68, 32, 80, 82, 69, 83, 67, 82, 73, 90, 73, 79, 78, 69, 32, 50, 48, 49, 56 })
                            }
                            }
                        },
                        Value = new Ratio
                        {
                            Numerator=new Quantity(percentuale, Encoding.ASCII.GetString(new byte[] { 37 })),
                            Denominator = new Quantity(1600, "", "")
                        },
                        Id = Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 }) + Guid.NewGuid().ToString()
                    });
                }
            }

            if (settings.AggiungiIndicatore6999)
            {
                // This branch keys on the code 6999 and also clears and adds a single record.
                if (list.Find(x => x.Code.Coding[0].Code == "6999") == null)
                {
                    list.Clear();
                    list.Add(new BundleEntryObservation()
                    {
                        Code = new CodeableConcept
                        {
                            Coding = new List<Coding>(){ new Coding
                            {
                                Code= Encoding.ASCII.GetString(new byte[] { 54, 57, 57, 57 }),
                                Display= Encoding.ASCII.GetString(new byte[] { 77, 71, 73 })
                            }
                            }
                        },
                        Value = new Ratio
                        {
                            Numerator=new Quantity(percentuale, Encoding.ASCII.GetString(new byte[] { 37 })),
                            Denominator = new Quantity(1600, "", "")
                        },
                        Id = Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 }) + Guid.NewGuid().ToString()
                    });
                }
            }

            // Ids must be set before the loop. The loop uses each record's Id for FullUrl and for
            // the server read, and the random Ids given to synthetic records may be replaced here.
            ResolveResourceIds(list, riferimenti);

            foreach (BundleEntryObservation patto in list)
            {
                var parameters = new Dictionary<string, dynamic>();

                // The values are dynamic, so one dictionary can carry both the record and the
                // references. Dictionary.Add throws ArgumentException if two keys are equal.
                parameters.Add(Encoding.ASCII.GetString(new byte[] { 83, 112, 101, 115, 97 }), patto);
                parameters.Add(Encoding.ASCII.GetString(new byte[] { 80, 114, 97, 99, 116, 105, 116, 105, 111, 110, 101, 114 }), riferimenti.PractitionerResource);
                // BuildObservation reads the record and the practitioner under these names.
                parameters.Add("FhirObservation", patto);
                parameters.Add("Author", riferimenti.PractitionerResource);
                parameters.Add(Encoding.ASCII.GetString(new byte[] { 79, 114, 103, 97, 110, 105, 122, 97, 116, 105, 111, 110 }), riferimenti.OrganizationResource);

                // The parameters pass the record, the practitioner reference and the organisation reference
                // to the builder under fixed keys.
                var observation = BuildResource<Observation>(parameters, riferimenti);
                // The method comes from the built Observation: POST when it has no id, PUT when it
                // does. For example, an id of "x1" gives PUT.
                Bundle.HTTPVerb method = Bundle.HTTPVerb.POST;

                if (!string.IsNullOrEmpty(observation.Id))
                {
                    method=Bundle.HTTPVerb.PUT;
                }

                Bundle.EntryComponent entry;
                // When the record itself asks for PUT, the Observation is marked Cancelled and
                // sent as PUT, whatever id it carries.
                if (patto.GetHttpMethod() == Bundle.HTTPVerb.PUT)
                {
                    observation.Status = ObservationStatus.Cancelled;
                    method = Bundle.HTTPVerb.PUT;
                    try
                    {
                        Observation toDelete = (Observation)fhirService.Read<Observation>(patto.Id);
                    }
                    catch (System.Exception)
                    {
                        ;
                    }
                }

                // An id that already starts with the byte-encoded prefix is used as the FullUrl
                // unchanged. Otherwise every occurrence of that prefix is removed and another
                // byte-encoded prefix is put in front. The request URL is the base URL, a
                // separator, the type segment and, only when the Observation has an id, a
                // separator and that id.
                entry = new Bundle.EntryComponent()
                {
                    FullUrl = patto.Id.StartsWith(Encoding.ASCII.GetString(new byte[] { 117, 114, 110, 58, 117, 117, 105, 100, 58 })) ? patto.Id : Encoding.ASCII.GetString(new byte[] { 104, 116, 116, 112, 115, 58, 47, 47 }) + patto.Id.Replace(Encoding.ASCII.GetString(new byte[] { 117, 114, 110, 58, 117, 117, 105, 100, 58 }), ""),
                    Resource = observation,
                    Request = new Bundle.RequestComponent
                    {
                        Method = method,
                        Url = fhirService.BaseUrl + Encoding.ASCII.GetString(new byte[] { 47 }) + Encoding.ASCII.GetString(new byte[] { 79, 98, 115, 101, 114, 118, 97, 116, 105, 111, 110 }) + (string.IsNullOrEmpty(observation.Id) ? "" : Encoding.ASCII.GetString(new byte[] { 47 }) + observation.Id)
                    },
                };

                // ReconcileObservation runs after the entry is built. The entry holds a reference
                // to the same Observation object, so its changes still reach the bundle.
                if (!patto.CheckTextUnit())
                {
                    ReconcileObservation(observation);
                }

                // POST entries go straight to the new group, so the error check below applies only
                // to updates.
                if (method == Bundle.HTTPVerb.POST)
                {
                    observationSuccesslist.Add(entry);
                    continue;
                }

                // An update fails when the batch-date entry is flagged IsInError or when the first
                // bool annotation on the Observation is true. DefaultIfEmpty(false) treats a
                // missing annotation as false.
                if (riferimenti.Data[BatchDate.ToShortDateString()].IsInError || (bool)(observation.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault()))
                {
                    observationError.Add(entry);
                    continue;
                }

                // Verified updates leave with their FullUrl cleared, while failed and new entries
                // keep theirs.
                entry.FullUrl = Encoding.ASCII.GetString(new byte[] { });

                observationSuccessVerified.Add(entry);
            }

            // Groups are added in a fixed order, and an empty group adds nothing. ToList copies
            // the DELETE entries first, so removing them does not change the sequence being
            // enumerated.
            if (observationError.Count > 0)
            {
                var bundle = GetBundlePatti(observationError, riferimenti);
                bundle.Entry.Where(e => e.Request.Method == Bundle.HTTPVerb.DELETE).ToList().ForEach(e => bundle.Entry.Remove(e));
                bundles.Add(bundle);
            }

            if (observationSuccesslist.Count > 0)
            {
                var bundle = GetBundlePatti(observationSuccesslist, riferimenti);
                bundle.Entry.Where(e => e.Request.Method == Bundle.HTTPVerb.DELETE).ToList().ForEach(e => bundle.Entry.Remove(e));
                bundles.Add(bundle);
            }

            if (observationSuccessVerified.Count > 0)
            {
                var bundle = GetBundlePatti(observationSuccessVerified, riferimenti);
                bundle.Entry.Where(e => e.Request.Method == Bundle.HTTPVerb.DELETE).ToList().ForEach(e => bundle.Entry.Remove(e));
                bundles.Add(bundle);
            }
        }

        /// <summary>
        /// Gives every record an Id in two passes. If a stored id exists for each code, the method
        /// returns without searching or saving. Otherwise it may search the server, falls back to
        /// fresh local ids, and saves the references.
        /// </summary>
        private void ResolveResourceIds(List<BundleEntryObservation> list, JsonReference riferimenti)
        {
            OperationOutcome outcome = null;
            Bundle searchResult = null;
            bool mancante = false;

            // This pass ends at the first code without a stored id. Ids it set before that point
            // are set again in the second pass.
            foreach (var item in list)
            {
                // Stored ids are kept per indicator code in PattiAziendali of the batch-date
                // entry. A null dictionary counts as a missing id.
                if (riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali != null && riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali.ContainsKey(item.Code.Coding[0].Code))
                {
                    item.Id = riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali[item.Code.Coding[0].Code];
                }
                else
                {
                    mancante = true;
                    break;
                }
            }

            if (!mancante)
            {
                return;
            }

            // The search filters join three byte-encoded prefixes with the practitioner's
            // CodiceFiscale, BatchDate and creationTime. Both dates use the same byte-encoded
            // format string.
            var parametri = new string[]
            {
                    Encoding.ASCII.GetString(new byte[] { 115, 117, 98, 106, 101, 99, 116, 46, 105, 100, 101, 110, 116, 105, 102, 105, 101, 114, 61 }) + dataRepository.GetPractitioner().CodiceFiscale,
                    Encoding.ASCII.GetString(new byte[] { 100, 97, 116, 101, 61, 103, 101 }) + BatchDate.ToString(Encoding.ASCII.GetString(new byte[] { 121, 121, 121, 121, 45, 77, 77, 45, 100, 100 })),
                    Encoding.ASCII.GetString(new byte[] { 100, 97, 116, 101, 61, 108, 101 }) + creationTime.ToString(Encoding.ASCII.GetString(new byte[] { 121, 121, 121, 121, 45, 77, 77, 45, 100, 100 }))
            };


            // Without SincronizzaObservation no search is made, so searchResult stays null and every
            // code with no stored id gets a new local id. A failed search stops the batch.
            if (settings.SincronizzaObservation)
            {
                try
                {
                    searchResult = fhirService.Search<Observation>(parametri, ref outcome);
                    // The OperationOutcome comes back through the ref argument and is handed to
                    // GenerateErrorFromOperationOutcome whenever it is set.
                    if (outcome != null)
                    {
                        GenerateErrorFromOperationOutcome(outcome);
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            // The second pass covers every record, again preferring stored ids over search
            // results.
            foreach (var item in list)
            {
                if (riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali != null && riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali.ContainsKey(item.Code.Coding[0].Code))
                {
                    item.Id = riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali[item.Code.Coding[0].Code];
                }
                else
                {
                    // A server Observation matches when its id contains the code as a substring,
                    // and the most recently updated match wins. For example, the code MGI matches
                    // any id holding those three letters. A null result or Entry list gives null
                    // here, which leads to a new local id.
                    var entry = searchResult?.Entry?.FindAll(e => e.Resource.Id.Contains(item.Code.Coding[0].Code)).OrderByDescending(x => x.Resource.Meta.LastUpdated).FirstOrDefault();
                    if (entry != null)
                    {
                        // A found id goes both into the record and into PattiAziendali. The
                        // dictionary is created when null, so the next run finds the id in the
                        // first pass.
                        item.Id = entry.Resource.Id;
                        if (riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali == null)
                        {
                            riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali = new Dictionary<string, string>();
                        }
                        if (riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali.ContainsKey(item.Code.Coding[0].Code))
                        {
                            riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali[item.Code.Coding[0].Code] = entry.Resource.Id;
                        }
                        else
                        {
                            riferimenti.Data[BatchDate.ToShortDateString()].PattiAziendali.Add(item.Code.Coding[0].Code, entry.Resource.Id);
                        }
                    }
                    else
                    {
                        // A new local id is not written to PattiAziendali, so the same code is
                        // missing again on the next run and triggers another search.
                        item.Id = Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 }) + Guid.NewGuid().ToString();
                    }
                }
            }

            // The references are saved with a null patient id. This line runs only when at least
            // one code lacked a stored id.
            dataRepository.SetReferences(null, riferimenti);
        }

        /// <summary>
        /// Replaces the batch-date ResourceId with the newest server CarePlan, if the server has
        /// one. The method returns early when syncing is off or when ResourceId starts with the
        /// byte prefix used for local ids.
        /// </summary>
        private void SyncCarePlan(IIdentifier patientId, JsonReference riferimenti)
        {
            if (!settings.SincronizzaCarePlan)
            {
                return;
            }

            if (riferimenti.Data[BatchDate.ToShortDateString()].ResourceId.StartsWith(Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 })))
            {
                return;
            }

            OperationOutcome outcome = null;

            // The filters name two subjects, the practitioner and the patient, each by
            // CodiceFiscale, with the same date bounds as the Observation search.
            var parametri = new string[]
            {
                Encoding.ASCII.GetString(new byte[] { 115, 117, 98, 106, 101, 99, 116, 46, 105, 100, 101, 110, 116, 105, 102, 105, 101, 114, 61 }) + dataRepository.GetPractitioner().CodiceFiscale,
                Encoding.ASCII.GetString(new byte[] { 115, 117, 98, 106, 101, 99, 116, 46, 105, 100, 101, 110, 116, 105, 102, 105, 101, 114, 61 }) + dataRepository.GetPatient(patientId).CodiceFiscale,
                Encoding.ASCII.GetString(new byte[] { 100, 97, 116, 101, 61, 103, 101 }) + BatchDate.ToString(Encoding.ASCII.GetString(new byte[] { 121, 121, 121, 121, 45, 77, 77, 45, 100, 100 })),
                Encoding.ASCII.GetString(new byte[] { 100, 97, 116, 101, 61, 108, 101 }) + creationTime.ToString(Encoding.ASCII.GetString(new byte[] { 121, 121, 121, 121, 45, 77, 77, 45, 100, 100 }))
            };

            // This search has no try block, so a failing call propagates to the caller.
            Bundle searchResult = fhirService.Search<CarePlan>(parametri, ref outcome);
            if (outcome != null)
            {
                GenerateErrorFromOperationOutcome(outcome);
            }

            if (searchResult != null)
            {
                // Total must be above zero. The entry with the latest Meta.LastUpdated is chosen,
                // and its id is stored after a byte-encoded type prefix and saved under patientId.
                if (searchResult?.Total > 0)
                {
                    var entry = searchResult.Entry.OrderByDescending(e => e.Resource.Meta.LastUpdated).FirstOrDefault();

                    if (entry != null)
                    {
                        riferimenti.Data[BatchDate.ToShortDateString()].ResourceId = Encoding.ASCII.GetString(new byte[] { 67, 97, 114, 101, 80, 108, 97, 110, 47 }) + entry.Resource.Id;
                        dataRepository.SetReferences(patientId, riferimenti);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a local organisation reference with the server reference. Results are kept in
        /// organizationCache by the practitioner's CodiceFiscale, so the search runs at most once per
        /// practitioner.
        /// </summary>
        private void SyncOrganization(JsonReference riferimenti)
        {
            if (!settings.SincronizzaMedico)
            {
                return;
            }

            // Only organisation references that start with the local byte prefix are replaced;
            // server references are left as they are.
            if (riferimenti.OrganizationResource.StartsWith(Encoding.ASCII.GetString(new byte[] { 80, 65, 84, 84, 73 })))
            {
                // The cache key is the practitioner's CodiceFiscale, so practitioners who share an
                // organisation still search separately.
                string cf = dataRepository.GetPractitioner().CodiceFiscale;
                if (!organizationCache.ContainsKey(cf))
                {

                    OperationOutcome outcome = null;

                    // The single filter is a byte-encoded prefix followed by CodiceRegione and
                    // CodiceAsl with no separator. For example, region "03" and ASL "201" give
                    // "03201".
                    var parametri = new string[]
                    {
                    Encoding.ASCII.GetString(new byte[] { 110, 97, 109, 101, 61, 82, 101, 103, 105, 111, 110, 101, 32, 45, 32, 65, 96, 32, 60 }) + dataRepository.GetPractitioner().CodiceRegione + dataRepository.GetPractitioner().CodiceAsl
                    };

                    Bundle organizations = fhirService.Search<Organization>(parametri, ref outcome);
                    if (outcome != null)
                    {
                        GenerateErrorFromOperationOutcome(outcome);
                    }

                    // When nothing is found or no id contains "26DS", nothing is cached, so the
                    // search runs again on the next call for this practitioner.
                    if (organizations != null)
                    {
                        if (organizations?.Total > 0 && organizations.Entry.Exists(e => e.Resource.Id.Contains("26DS")))
                        {
                            // Of the organisations returned, only the one whose id contains "26DS"
                            // is used; without one the local reference stays.
                            Organization organization = (Organization)organizations.Entry.Find(e => e.Resource.Id.Contains("26DS")).Resource;

                            string reference = Encoding.ASCII.GetString(new byte[] { 79, 114, 103, 97, 110, 105, 122, 97, 116, 105, 111, 110, 47 }) + organization.Id;
                            riferimenti.OrganizationResource = reference;

                            // This check guards Add, which throws ArgumentException on an existing
                            // key.
                            if (!organizationCache.ContainsKey(cf))
                            {
                                organizationCache.Add(cf, reference);
                            }
                        }
                    }
                }
                else
                {
                    // A cached server reference replaces the local one without a new search.
                    riferimenti.OrganizationResource = organizationCache[cf];
                }
            }
        }
    }
}
