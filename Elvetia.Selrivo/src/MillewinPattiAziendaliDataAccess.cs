/*
 * Loads a practitioner's monthly encrypted FHIR bundle files, turns their Observation entries into
 * BundleEntryObservation items, and keeps a per-month reference record as JSON inside the user's
 * extra-info string. LoadData fills the shared pattiAziendali list, and GetData hands that list
 * out. After a send, ProcessBundleResponse or ProcessOperationOutcomeResponse calls GetReferences,
 * stamps the month entry and every item, then calls SetReferences to write the record back.
 * LoadData must run before either process method, because both iterate the list it builds.
 */
using Beans;
using Beans.Interface;
using Hl7.Fhir.Model;
using Elvetia.Selrivo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elvetia.Selrivo
{

    public class MillewinPattiAziendaliDataAccess : IDataRepository
    {
        /// <summary>
        /// Parsed once in the constructor from the DSN connection string and reused by each
        /// UserAdapter created in GetReferences and SetReferences.
        /// </summary>
        Utility.DBConnectionParams conn;
        /// <summary>
        /// Rebuilt from scratch by each LoadData call; the process methods later set the message
        /// header and error state on these same objects.
        /// </summary>
        List<Clinical.BundleEntryObservation> pattiAziendali;
        /// <summary>
        /// The dataType argument is not consulted; the result is null until LoadData has run once.
        /// </summary>
        public override object GetData(myDataTypes dataType)
        {
            return pattiAziendali;
        }

        public override List<Impegnativa> GetImpegnativeRicovero(Accertamento ric)
        {
            return null;
        }

        public MillewinPattiAziendaliDataAccess(IIdentifier practitionerId) : base(practitionerId)
        {
            conn = Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString());
        }

        /// <summary>
        /// Builds the reference record for the month key firstDayOfMonth: it takes the JSON stored
        /// in the user's extra-info, overlays the resource ids from the user options table, and
        /// persists the result before returning it, so even a plain read rewrites the stored
        /// options.
        /// </summary>
        public override JsonReference GetReferences(string firstDayOfMonth, IIdentifier patientId)
        {
            try
            {
                // UtIni is expected to be a serialized UserExtraInfo whose flussiStore member
                // holds the JsonReference JSON; if parsing fails, the exception is caught and
                // references keeps whatever it already held.
                string UtIni = new MilleBridge.Adapter.UserAdapter(conn).GetUtIni(Practitioner.IdMw.IdStr);
                if (!string.IsNullOrWhiteSpace(UtIni))
                {
                    try
                    {
                        Beans.ConfigManager.UserExtraInfo userExtra = Newtonsoft.Json.JsonConvert.DeserializeObject<Beans.ConfigManager.UserExtraInfo>(UtIni);
                        if (!string.IsNullOrWhiteSpace(userExtra.flussiStore))
                        {
                            references = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonReference>(userExtra.flussiStore);
                        }
                    }
                    catch (Exception)
                    {

                    }

                }

                if (references == null)
                {
                    references = new JsonReference();
                }

                // The three options below are each looked up under the PractitionerMGR group; a
                // missing option yields a default value instead of leaving the stored one.
                var recs = storage.GetGenericUserOpzioni(Practitioner.IdMw.IdStr, FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR);
                if (recs.FindIndex(o => o.opzione == FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Practitioner) == -1)
                {
                    // SetReferences does not store values carrying this prefix, so a fresh
                    // GUID-based id is generated on each call until a server-assigned id replaces
                    // it.
                    references.PractitionerResource = FlussiAcnVeneto.tools.TableTags.K.PractitionerResourcePrefix + Guid.NewGuid().ToString();
                }
                else
                {
                    references.PractitionerResource = recs.Find(o => o.opzione == FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Practitioner).valore;
                }

                if (recs.FindIndex(o => o.opzione == FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_PractitionerMGI) == -1)
                {
                    // Defaults to an empty string, which SetReferences still writes back as the
                    // MGI option.
                    references.PractitionerMGI = "";
                }
                else
                {
                    references.PractitionerMGI = recs.Find(o => o.opzione == FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_PractitionerMGI).valore;
                }

                if (recs.FindIndex(o => o.opzione == FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Organization) == -1)
                {
                    // SetReferences does not write the organization option, so a stored value here
                    // comes only from what is already in the options table.
                    references.OrganizationResource = FlussiAcnVeneto.tools.TableTags.K.OrganizationResourcePrefix + Guid.NewGuid().ToString();
                }
                else
                {
                    references.OrganizationResource = recs.Find(o => o.opzione == FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Organization).valore;
                }

                // Month entries are keyed by the exact firstDayOfMonth string, so callers must
                // format it the same way every time or a second entry is created.
                if ((references.Data == null) || (!references.Data.ContainsKey(firstDayOfMonth)))
                {
                    if (references.Data == null)
                    {
                        references.Data = new Dictionary<string, JsonMonthReference>();
                    }

                    references.Data.Add(firstDayOfMonth, new JsonMonthReference() { DateCreation = DateTime.Now.Ticks, LastUpdate = DateTime.Now.Ticks });                    
                }


                SetReferences(patientId, references);
            }
            catch (Exception ex)
            {
            }

            return references;
        }

        /// <summary>
        /// Only the year and zero-padded month of dataInizio shape the file pattern: month 3 of
        /// year Y with fiscal code CF gives PAZ_CF_0_Y03_DEFINITIVO_*.flussi in the configured
        /// folder.
        /// </summary>
        public override List<IIdentifier> LoadData(IIdentifier patientId, DateTime dataInizio, DateTime dataFine)
        {
            pattiAziendali = new List<Clinical.BundleEntryObservation>();
            Hl7.Fhir.Serialization.FhirXmlParser parser = new Hl7.Fhir.Serialization.FhirXmlParser();

            System.Text.Encoding flussidEncoding = System.Text.Encoding.GetEncoding("UTF-8");

            var flussidDir = FlussiAcnVeneto.tools.TableTags.K.FlussiAlimentateFolder;
            var flussidFileNameFormat = "PAZ_{0}_0_{1}{2}_DEFINITIVO_*.flussi";
            var files = System.IO.Directory.GetFiles(flussidDir, string.Format(flussidFileNameFormat, Practitioner.CodiceFiscale, dataInizio.Year, dataInizio.Month.ToString().PadLeft(2, '0')));
            for (int i = 0; i < files.Length; i++)
            {
                var filePath = files[i];

                try
                {
                    string flussidResult = "";
                    // Each file is passed through RC4.Decrypt with the UTF-8 bytes of the key
                    // constant, then decoded as UTF-8 text.
                    byte[] fileContentB = System.IO.File.ReadAllBytes(filePath);
                    fileContentB = FlussiAcnVeneto.tools.RC4.Decrypt(flussidEncoding.GetBytes(FlussiAcnVeneto.tools.TableTags.K.SicurezzaSanitariaRCKey), fileContentB);
                    flussidResult = flussidEncoding.GetString(fileContentB);
                    // The preamble constant is removed when present so that the XML reader starts
                    // at the bundle markup.
                    if (flussidResult.StartsWith(FlussiAcnVeneto.tools.TableTags.K.FlussiXmlPreamble))
                    {
                        flussidResult = flussidResult.Remove(0, FlussiAcnVeneto.tools.TableTags.K.FlussiXmlPreamble.Length);
                    }

                    Bundle respBundle = null;
                    System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                    // Auto conformance lets the reader accept either a full document or a
                    // fragment, and skipping whitespace and comments keeps the parser from seeing
                    // extra nodes.
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(flussidResult), settings))
                    {
                        respBundle = parser.Parse<Hl7.Fhir.Model.Bundle>(reader);
                    }

                    // Every entry is cast to Observation; a non-Observation entry throws inside
                    // the per-file try, so the rest of that file is skipped while items already
                    // added stay in the list.
                    foreach (var entry in respBundle.Entry)
                    {
                        Hl7.Fhir.Model.Observation obs = (Observation)entry.Resource;
                        Clinical.BundleEntryObservation pattoAziendale = new Clinical.BundleEntryObservation()
                        {
                            Subject = obs.Subject,
                            Category = obs.Category,
                            Code = obs.Code,
                            Value = obs.Value,
                            Component = obs.Component,
                            Effective = obs.Effective,
                        };

                        // Carries the bundle request verb onto the item so it keeps the operation
                        // the file asked for.
                        pattoAziendale.SetHttpMethod(entry.Request.Method);
                        pattiAziendali.Add(pattoAziendale);
                    }


                }
                catch (Exception ex)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Location values are split on '/' and element 1 is kept, so a location of
        /// Practitioner/123/_history/1 yields 123, to which the matching tag is prefixed.
        /// </summary>
        public override void ProcessBundleResponse(Bundle request, Bundle response, IIdentifier patientId, string dataInizio, string saml, FhirService service)
        {
            var refs = GetReferences(dataInizio, patientId);
            if (response.Entry.Find(o => o.Response.Location.Contains(FlussiAcnVeneto.tools.TableTags.K.MilleFhirPractitionerTag)) != null)
            {
                refs.PractitionerResource = FlussiAcnVeneto.tools.TableTags.K.MilleFhirPractitionerTag + response.Entry.Find(o => o.Response.Location.Contains(FlussiAcnVeneto.tools.TableTags.K.MilleFhirPractitionerTag)).Response.Location.Split('/')[1];
            }

            foreach (var item in pattiAziendali)
            {
                try
                {
                    // Each item gets its header from the entry whose location contains the message
                    // header tag, and its id from the Observation whose first coding code matches
                    // its own; a failed lookup throws and is caught for that item alone.
                    item.MessageHeader = FlussiAcnVeneto.tools.TableTags.K.MessageBundleResponsePrefix + response.Entry.Find(o => o.Response.Location.Contains(FlussiAcnVeneto.tools.TableTags.K.MilleFhirMessageHeaderTag)).Response.Location.Split('/')[1];
                    var observationId = FlussiAcnVeneto.tools.TableTags.K.ObservationResourcePrefix + response.Entry.Find(o => o.Resource is Observation && ((Observation)o.Resource).Code.Coding[0].Code == item.Code.Coding[0].Code).Resource.Id;
                    if (refs.Data[dataInizio].PattiAziendali == null)
                    {
                        refs.Data[dataInizio].PattiAziendali = new Dictionary<string, string>();
                    }

                    // The first id stored for a code is kept, so a later item with the same first
                    // coding code does not overwrite it.
                    if (!refs.Data[dataInizio].PattiAziendali.ContainsKey(item.Code.Coding[0].Code))
                    {
                        refs.Data[dataInizio].PattiAziendali.Add(item.Code.Coding[0].Code, observationId);
                    }

                }
                catch (Exception ex)
                {

                }
            }

            // GetReferences normally creates this month entry already; the check makes the
            // indexing below hold even without it.
            if ((refs.Data == null) || (!refs.Data.ContainsKey(dataInizio)))
            {
                if (refs.Data == null)
                {
                    refs.Data = new Dictionary<string, JsonMonthReference>();
                }

                refs.Data.Add(dataInizio, new JsonMonthReference() { DateCreation = DateTime.Now.Ticks, LastUpdate = DateTime.Now.Ticks });
            }


            // Needs at least one loaded item, since the month header is copied from the first one.
            refs.Data[dataInizio].MessageHeader = pattiAziendali[0].MessageHeader;
            refs.Data[dataInizio].IsInError = false;
            refs.Data[dataInizio].ErrorDescription = "";
            refs.Data[dataInizio].ErrorValueBase64 = "";
            SetReferences(patientId, refs);
        }

        public override void ProcessErrorResponse(OperationOutcome response, IIdentifier patientId, string dataInizio)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A Duplicate issue counts as success: the month and every item take the location that
        /// starts with the message header tag and have their error state cleared. Any other outcome
        /// marks all of them as in error.
        /// </summary>
        public override void ProcessOperationOutcomeResponse(OperationOutcome response, IIdentifier patientId, string dataInizio)
        {

            JsonReference refs = GetReferences(dataInizio, patientId);
            OperationOutcome.IssueComponent warn = response.Issue?.Find(r => r.Code.Value == OperationOutcome.IssueType.Duplicate);
            if (warn != null)
            {
                var loc = warn.Location.Where(l => l.StartsWith(FlussiAcnVeneto.tools.TableTags.K.FlussiResponseTag_MessageHeader)).FirstOrDefault();
                refs.Data[dataInizio].MessageHeader = loc;
                refs.Data[dataInizio].IsInError = false;
                refs.Data[dataInizio].ErrorValueBase64 = "";
                foreach (var item in pattiAziendali)
                {
                    item.MessageHeader = loc;
                    item.SetIsInError(false);
                    item.SetErrorValueBase64("");
                }
                SetReferences(patientId, refs);
            }
            else
            {
                // The first extension's base64 binary is decoded as UTF-8 text, and that text is
                // stored as ErrorValueBase64.
                string sVal = (response.Extension != null && response.Extension.Count > 0) ? System.Text.Encoding.UTF8.GetString(((Base64Binary)response.Extension[0].Value).Value) : "";
                string displayDescription = string.Empty;
                // Each issue adds the display of every coding in its details, or its diagnostics
                // when it has no details, with each part ending in CRLF.
                foreach (var item in response.Issue)
                {
                    if (item.Details != null)
                    {
                        foreach (var it in item.Details.Coding)
                        {
                            displayDescription += it.Display + "\r\n";
                        }
                    }
                    else
                    {
                        displayDescription += item.Diagnostics + "\r\n";
                    }
                }

                foreach (var item in pattiAziendali)
                {
                    item.SetIsInError(true);
                    item.SetErrorValueBase64(sVal);
                    item.SetErrorDescription(displayDescription);
                }
                refs.Data[dataInizio].ErrorValueBase64 = sVal;
                refs.Data[dataInizio].ErrorDescription = displayDescription;
                refs.Data[dataInizio].IsInError = true;
                SetReferences(patientId, refs);
            }
        }

        /// <summary>
        /// Writes the MGI option every time and the practitioner option only for ids without the
        /// generated prefix. It then rebuilds the extra-info object from Practitioner's current
        /// settings, not by merging it with the stored one, and puts the serialized reference
        /// record in flussiStore.
        /// </summary>
        public override bool SetReferences(IIdentifier patientId, JsonReference data)
        {
            List<KeyValuePair<string, string>> opzioni = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(data.PractitionerResource) && (!data.PractitionerResource.StartsWith(FlussiAcnVeneto.tools.TableTags.K.PractitionerResourcePrefix)))
            {
                opzioni.Add(new KeyValuePair<string, string>(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Practitioner, data.PractitionerResource));
            }

            opzioni.Add(new KeyValuePair<string, string>(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_PractitionerMGI, data.PractitionerMGI));
            storage.SetUserOpzioni(Practitioner.IdMw.IdStr, opzioni);

            var userAdapter = new MilleBridge.Adapter.UserAdapter(conn);
            Beans.ConfigManager.UserExtraInfo userExtra = new Beans.ConfigManager.UserExtraInfo();
            userExtra.defaultprinter = Practitioner.DefaultPrinter;
            userExtra.defaultprinter_nossn = Practitioner.DefaultPrinterNoSSN;
            userExtra.defaultprinter_demat = Practitioner.DefaultPrinterDemat;
            userExtra.defaultprinter_demat_coll = Practitioner.DefaultPrinterDematColl;
            userExtra.stampadiretta = Practitioner.StampaDiretta == 1;
            // When no substitute is set, the practitioner's own id is stored as substitute.
            userExtra.substitute = (Practitioner.SostitutoAttualeIdMw == null) ? Practitioner.IdMw.IdStr : Practitioner.SostitutoAttualeIdMw.IdStr;
            userExtra.flussiStore = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            userAdapter.SetUtIni(Practitioner.IdMw.IdStr, Newtonsoft.Json.JsonConvert.SerializeObject(userExtra));
            return true;
        }

        public override void SetError(string error, IIdentifier patientId, string dataInizio)
        {
            throw new NotSupportedException();
        }

        public override void SetWarning(string warning, IIdentifier patientId, string dataInizio)
        {

        }
    }
}
