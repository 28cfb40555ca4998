/*
 * Builds and sends a patient's immunizations to a regional FHIR server, resolves FHIR patient and
 * practitioner references, and queries a lot-stock REST service. Patient resolution stores the
 * server's id per fiscal code in patientResourceCache, so later calls for the same patient skip
 * the search. Practitioner resolution searches only while isSessionOpen is set and persists what
 * it finds through dataRepository.SetReferences. The XML overload of SendPatientImmunizations
 * checks end markers, may insert a recall vaccination, and then hands over to the other overload.
 * That overload connects to the database, gets a SAML token, builds a Flussi instance, loads one
 * month of data and sends the first bundle, reporting 0, 1 or 2 with message boxes.
 */
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DAO.Millewin;
using Eu.Dedalus.MilleCommons.Beans;
using Hl7.Fhir.Rest;
using Utility;

using Eu.Dedalus.MilleCommons.Utility;
using Millennium.Millewin.Contract;
using MilleBridge;
using Newtonsoft.Json;
using Hl7.Fhir.Serialization;
using MilleBridge.Adapter.Interface;
using MilleBridge.Adapter;
using Utility.SoapClient;

using VenetoCommon;
using log4net;
using RestSharp;
using Task = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using DAO;
using Beans;
using ComContracts;

namespace Elvetia.Selrivo
{
    public partial class Flussi : IImmunizationGateway
    {
        /// <summary>
        /// Rewrites jsonRef.PatientResource in place and returns true on every path, so the result
        /// carries no information. With patient sync on, only a reference still in urn:uuid form is
        /// replaced with the server's id; a reference in any other form is left unchanged.
        /// </summary>
        bool ResolvePatientReference(Beans.Interface.IIdentifier idPaziente, JsonReference jsonRef)
        {
            if (settings.SincronizzaPaziente)
            {
                Logger.Debug("PatientResource: " + jsonRef.PatientResource);

                if (jsonRef.PatientResource.StartsWith("urn:uuid:") == true)
                {
                    Beans.IPaziente paziente = dataRepository.GetPatient(idPaziente);
                    string codiceFiscale = paziente.CodiceFiscale;

                    // The cache is keyed by the patient's fiscal code, not by idPaziente. A hit
                    // takes the else branch and reuses the stored reference without a server call.
                    if (!patientResourceCache.ContainsKey(codiceFiscale))
                    {
                        OperationOutcome oo = null;
                        string codRegione = string.Empty;
                        if (paziente.IdentificativoEsterno.ContainsKey("CodiceRegione"))
                        {
                            codRegione = paziente.IdentificativoEsterno["CodiceRegione"];
                        }
                        else
                        {
                            // Without a regional code there is nothing to search by: the local uuid
                            // stays, as when the search finds nobody.
                            return true;
                        }

                        // The search uses the regional code.
                        string[] queryPatient =
                        {
                            "identifier=" + codRegione
                        };
                        // Search fills oo by reference when the server reports an issue; the
                        // returned bundle can still be null, which the checks below allow for.
                        Bundle patientSearched = fhirService.Search<Patient>(queryPatient, ref oo);
                        if (oo != null)
                        {
                            GenerateErrorFromOperationOutcome(oo);
                        }

                        Logger.Debug("patientSearched Total: " + patientSearched?.Total);

                        if (patientSearched != null)
                        {
                            if (patientSearched.Total > 0)
                            {
                                // A Total above zero is taken to mean there is a Patient entry.
                                // The first one in Entry order wins, even if several patients
                                // matched.
                                Patient patient = (Patient)patientSearched.Entry.Find(entry => entry.Resource.ResourceType == ResourceType.Patient).Resource;
                                // The server id keeps the urn:uuid: prefix, so the next call for
                                // this patient also passes the prefix test and is served from the
                                // cache. For example, an Id of abc becomes urn:uuid:abc.
                                string patientResource = "urn:uuid:" + patient.Id;
                                jsonRef.PatientResource = patientResource;
                                Logger.Debug("patientResource: " + patientResource);
                                // This second check keeps Add from throwing if the key was added
                                // since the test above.
                                if (!patientResourceCache.ContainsKey(codiceFiscale))
                                {
                                    patientResourceCache.Add(codiceFiscale, patientResource);
                                }
                            }
                        }
                    }
                    else
                    {
                        jsonRef.PatientResource = patientResourceCache[codiceFiscale];
                    }
                }
            }
            else
            {
                // With patient sync off, every call overwrites any previous value with a new
                // random uuid.
                jsonRef.PatientResource = "urn:uuid:" + Guid.NewGuid().ToString();
            }

            return true;
        }

        /// <summary>
        /// Searches only when practitioner sync is on, isSessionOpen is set and the reference is
        /// not yet in urn:uuid form. A search with results, or with Total 0, clears isSessionOpen
        /// so later calls skip it; a null bundle leaves it set, so the next call searches again.
        /// </summary>
        void ResolvePractitionerReference(JsonReference jsonRef, Beans.Interface.IIdentifier idPaziente, Beans.Interface.IIdentifier idMedico)
        {
            if (!settings.SincronizzaMedico)
            {
                return;
            }

            if (isSessionOpen && !jsonRef.PractitionerResource.StartsWith("urn:uuid:"))
            {
                // The search key is the practitioner's fiscal code from dataRepository, not
                // idMedico.
                string codiceFiscale = dataRepository.GetPractitioner().CodiceFiscale;

                OperationOutcome oo = null;
                string[] queryPractitioner =
                {
                    "identifier=" + codiceFiscale
                };
                Bundle practitionerSearched = fhirService.Search<Practitioner>(queryPractitioner, ref oo);

                if (oo != null)
                {
                    GenerateErrorFromOperationOutcome(oo);
                }

                if (practitionerSearched != null)
                {
                    if (practitionerSearched.Total > 0)
                    {
                        // Among the Practitioner entries, the one with the most identifiers is
                        // chosen. For example, entries with 1 and 3 identifiers give the second;
                        // on a tie, the stable OrderByDescending keeps the earlier entry.
                        Practitioner practitioner = (Practitioner)practitionerSearched.Entry.FindAll(entry => entry.Resource.ResourceType == ResourceType.Practitioner).OrderByDescending(entry => ((Practitioner)entry.Resource).Identifier.Count).FirstOrDefault().Resource;
                        string practitionerResource = "urn:uuid:" + practitioner.Id;
                        jsonRef.PractitionerResource = practitionerResource;
                        // The resolved reference is stored against the patient, so it outlives
                        // this object.
                        dataRepository.SetReferences(idPaziente, jsonRef);
                        isSessionOpen = false;
                    }
                }

                if (practitionerSearched != null)
                {
                    if (practitionerSearched.Total == 0)
                    {
                        isSessionOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a GET to the lot-stock service and returns the raw response body. URL, path, user
        /// and password each come from the region properties under HTML/GetLotto_Stock, with a
        /// built-in default used when the property is empty.
        /// </summary>
        public string GetLotto(string CodiceMinsan, string codiceMwVaccino, string codiceAsl, string patientId, string userId)
        {
            // These are static ServicePointManager settings, so they apply beyond this request.
            // The callback accepts a server certificate only when there are no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            string fhirUrl = ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("HTML", "GetLotto_Stock", "Url");
            if (string.IsNullOrEmpty(fhirUrl))
            {
                fhirUrl = "https://lotti.example:8080/LottiXMyFHIR/";
            }
            string path = ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("HTML", "GetLotto_Stock", "Path");
            if (string.IsNullOrEmpty(path))
            {
                path = "/getlotto_stock/json";
            }
            string fhirUser = ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("HTML", "GetLotto_Stock", "User");
            if (string.IsNullOrEmpty(fhirUser))
            {
                fhirUser = "utente@lotti.example";
            }
            string fhirPassword = ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("HTML", "GetLotto_Stock", "Password");
            if (string.IsNullOrEmpty(fhirPassword))
            {
                fhirPassword = "<PASSWORD>";
            }

            var client = new RestSharp.RestClient(fhirUrl);
            var request = new RestSharp.RestRequest();
            request.Method = RestSharp.Method.Get;
            request.Resource = path;
            // The lookup goes by Minsan code when one is given. Otherwise it uses Item1 of the
            // vaccine's first antigen; with no antigens, only the region parameter is sent.
            if (!string.IsNullOrEmpty(CodiceMinsan))
            {
                request.AddParameter("cdMinsan", CodiceMinsan);
            }
            else
            {
                List<Tuple<string, string>> vaxAgentList = new MillewinFlussiDataAccess(new IdMwUser(userId)).GetAntigeniFromVaccinoIdMw(codiceMwVaccino);
                if (vaxAgentList.Count > 0)
                {
                    request.AddParameter("cdvaxagent", vaxAgentList[0].Item1);
                }
            }
            request.AddParameter("region", codiceAsl);
            client.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(fhirUser, fhirPassword);

            // The client certificate is loaded from SoapConfigurationManager by that name and
            // attached to every request of this client.
            X509Certificate2 certificate = SoapConfigurationManager.GetX509Certificate("math.unipd.it");
            client.Options.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection();
            client.Options.ClientCertificates.Add(certificate);

            // The status code is not checked: an error body, or null content, reaches the caller
            // unchanged after logging.
            var response = client.Execute(request);

            // BuildUri produces the full URL including the query parameters added above, which is
            // what gets logged.
            ManagerProxy.getInstance().DebugLogManager.LogRequest("GetLotto: " + client.BuildUri(request).AbsoluteUri, "HTML", "GetLotto_Stock", "Comunicazione", false);
            ManagerProxy.getInstance().DebugLogManager.LogResponse(response.Content, "HTML", "GetLotto_Stock", "Comunicazione", false);

            return response.Content;
        }

        /// <summary>
        /// Returns 2 with an error box when no usable end marker is found; otherwise returns
        /// whatever the XML-free overload returns. A malformed mwXml makes LoadXml throw, and
        /// nothing here catches it.
        /// </summary>
        public int SendPatientImmunizations(string mwXml, string patientId, string userId, string dataVaccinazione, string username, string password)
        {
            string endMarker = string.Empty;

            #region marcia parte male
            // The literal input "Fail" skips all XML parsing and gets a non-empty marker, so
            // execution goes straight to the send below.
            if (mwXml == "Fail")
            {
                endMarker = "Scrittura Vaccinazioni OK";
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(mwXml);
                // If the HL7VXGE node is absent or empty, the method returns 2 below.
                endMarker = doc.SelectSingleNode("//userDefText/value[@urlTitle='HL7VXGE']/@endMarker")?.InnerText;
                string endMarker3 = doc.SelectSingleNode("//userDefText/value[@urlTitle='TERZAVAL']/@endMarker")?.InnerText;
                string endMarker4 = doc.SelectSingleNode("//userDefText/value[@urlTitle='HL7VPGPZC2']/@endMarker")?.InnerText;
                string endMarker5 = doc.SelectSingleNode("//userDefText/value[@urlTitle='HL7VSU1']/@endMarker")?.InnerText;

                // The recall path runs only when all three markers hold exactly these texts; any
                // other value skips it without affecting the send.
                if (endMarker3 == "Nessun Errore Riscontrato" && endMarker4 == "Nessun Errore Riscontrato" && endMarker5 == "Scrittura Vaccinazioni OK")
                {
                    VaccinationState state = new VaccinationState();
                    IVaccinoAdapter<Vaccino> vaccino = new VaccinoAdapter(connectionParams);
                    // Both the lot id and patientId arrive hex-encoded and are decoded by
                    // ConvertHexToString before the lookup.
                    string idLotto = doc.SelectSingleNode("/lotto/@IDMWLOTTO")?.InnerText;
                    state.Target = vaccino.GetVaccinoByID(ConvertHexToString(idLotto), ConvertHexToString(patientId));

                    // The && short-circuits, so the Yes/No box appears only when no existing
                    // vaccination of the patient since the registration date matches IsSameRecall.
                    // A matching recall, or a No answer, skips the insert.
                    if (vaccino.GetVaccinoByPatient(ConvertHexToString(patientId), state.Target.DataRegistrazione, TipoEstrazioneVaccino.Tutti).FindAll(state.IsSameRecall).Count == 0
                        && TopMostMessageBox.Show("", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        Vaccino richiamo = state.Target;
                        // A fresh id from getUid6 and cleared dose, request and no-vax fields turn
                        // the loaded vaccination into the recall record passed to Insert.
                        richiamo.Id = MilleBridgeUtility.getUid6();
                        richiamo.Dose = "";
                        richiamo.Luogo = LuogoEsecuzioneVaccino.Altro;
                        richiamo.NoVaxCodice = "";
                        richiamo.NoVaxDescrizione = "";
                        richiamo.Richiesta = "";
                        vaccino.Insert(new List<Vaccino>() { richiamo }, false);
                    }
                }
            }

            if (string.IsNullOrEmpty(endMarker))
            {
                TopMostMessageBox.Show("Errori riscontrati in fase di scrittura.", "Errore di scrittura", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 2;
            }
            else
            {
                return SendPatientImmunizations(patientId, userId, dataVaccinazione, username, password);
            }
            #endregion
        }

        /// <summary>
        /// Decodes two hex digits at a time into one character. For example, 4142 gives 0x41 and
        /// 0x42, that is "AB". An empty string gives an empty result, an odd length throws from
        /// Substring on the last digit, and a non-hex pair throws FormatException.
        /// </summary>
        public static string ConvertHexToString(string HexValue)
        {
            string StrValue = "";
            while (HexValue.Length > 0)
            {
                StrValue += System.Convert.ToChar(System.Convert.ToUInt32(HexValue.Substring(0, 2), 16)).ToString();
                HexValue = HexValue.Substring(2, HexValue.Length - 2);
            }
            return StrValue;
        }

        /// <summary>
        /// The copy is a JSON round trip, so only what Json.NET serializes and can read back
        /// survives.
        /// </summary>
        public static T DeepClone<T>(T obj)
        {
            string json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public int SendPatientImmunizations(string patientId, string userId, string dataVaccinazione, string username, string password)
        {
            // The logger writes to Log/FhirManager.txt under the application base directory; it is
            // registered again on every call.
            string fileFullName = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"), "FhirManager.txt");
            Millennium.Log.LoggerManager.AddToLogger("FhirManager", new FileInfo(fileFullName));
            ILog Logger = LogManager.GetLogger("Flussi.Logger", "FhirManager");

            Logger.Debug("SendFhirPatientImmunizations");

            IMillewin database = new DAO.Millewin.Millewin();
            // The connection opened here is closed in the finally block on every exit, including
            // the early return of 0.
            database.Connetti("", string.Empty, username, password, null);

            string msgResult = "Immunizzazioni inviate correttamente";

            try
            {
                DateTime dtSubmission;
                // The TryParseExact result is ignored: on a parse failure dtSubmission stays
                // DateTime.MinValue, so the month key becomes the first month of year 1.
                DateTime.TryParseExact(dataVaccinazione, Settings.DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtSubmission);

                // The first day of the vaccination's month as a short date, the key of the references
                // as the window keeps them; Convert.ToDateTime below parses it back.
                string dtCorrente = new DateTime(dtSubmission.Year, dtSubmission.Month, 1).ToShortDateString();

                // The user's region code selects the mapped region; an empty mapping falls back to
                // a fixed code.
                string codiceRegione = ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("FhirManager", "Regions", database.User.CodiceRegione);
                if (string.IsNullOrEmpty(codiceRegione))
                {
                    codiceRegione = "200000";
                }

                Bundle bundle = null;

                MillewinFlussiDataAccess flussiDataAccess = new MillewinFlussiDataAccess(database.User.IdMw);
                IdMwUser idMedico = database.User.IdMw;
                IPaziente paziente = flussiDataAccess.GetPatient(IdMwPatient.GetIdMw(patientId));

                // The SAML assertion is requested for the patient's holder and the patient's
                // fiscal codes; its logging goes through the two static helpers below.
                Utility.SoapClient.SoapSecurityToken soapSecurityToken = VenetoCommon.VenetoCommon.GetSamlAssertionByCF_VENETO(codiceRegione, paziente.CFTitolare, paziente.CodiceFiscale, database, LogToDebugManager, LogFileToDebugManager, null);
                // The assertion text is Base64-encoded from its UTF-8 bytes before being passed to
                // Flussi.
                string tokenSaml = Convert.ToBase64String(new UTF8Encoding().GetBytes(soapSecurityToken.Assertion));

                // For a user who is not a Medico, data access and the practitioner switch to the
                // patient's holder. The SAML token above was still obtained with the logged-in
                // user's connection.
                if (database.User.Tipo != TipoUtente.Medico)
                {
                    flussiDataAccess = new MillewinFlussiDataAccess(paziente.IDTitolare);
                    idMedico = paziente.IDTitolare;
                }

                Flussi flussi = new Flussi(idMedico, codiceRegione, new Settings(), flussiDataAccess, tokenSaml, Logger);

                // Data is loaded from the first day of the vaccination's month, with no end date.
                flussi.LoadData(IdMwPatient.GetIdMw(patientId), Convert.ToDateTime(dtCorrente), dataFine: null);

                // Only the first bundle is sent; an empty list throws here and ends in the generic
                // error branch with result 2.
                bundle = flussi.GetBundleList(true, true, CancellationToken.None)[0];

                // The bundle is sent only when its CarePlan has an activity matching
                // HasBoolAnnotation; otherwise 0 is returned with no message. A bundle without a
                // CarePlan entry throws and returns 2.
                if (((CarePlan)bundle.Entry.Find(DelegateCache.Instance.IsCarePlanEntry).Resource).Activity.Find(DelegateCache.Instance.HasBoolAnnotation) != null)
                {
                    flussi.fhirService.SendBundleAndStoreId(bundle, IdMwPatient.GetIdMw(patientId), database.User.IdMw, Convert.ToDateTime(dtCorrente).ToShortDateString(), flussiDataAccess);
                }
                else
                {
                    return 0;
                }

                // Any failure while reading back the stored references is swallowed, so the
                // success message still follows.
                try
                {
                    JsonReference jsonReference = flussiDataAccess.GetReferences(Convert.ToDateTime(dtCorrente).ToShortDateString(), IdMwPatient.GetIdMw(patientId));

                    if (jsonReference.Data[Convert.ToDateTime(dtCorrente).ToShortDateString()].IsInError)
                    {
                        // This one server error text gets an extra warning before the success
                        // message; other recorded errors do not change the outcome.
                        if (jsonReference.Data[Convert.ToDateTime(dtCorrente).ToShortDateString()].ErrorDescription.Contains("La vaccinazione deve essere avvenuta dopo l'anno 1900"))
                        {
                            TopMostMessageBox.Show("Attenzione! Lotto vaccinante non corretto. Codice avviso 1115.", "Avviso", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        }
                    }
                }
                catch (Exception) { }

                TopMostMessageBox.Show(msgResult, "Esecuzione Completata", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return 1;
            }
            catch (Exception ex)
            {
                // An IssueException counts as success and shows the normal message under a warning
                // caption; an EmptyPatientListException returns 1 with no message.
                if (ex is FhirService.IssueException)
                {
                    TopMostMessageBox.Show(msgResult, "Avviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return 1;
                }
                if (ex is EmptyPatientListException)
                {
                    return 1;
                }
                TopMostMessageBox.Show("Esecuzione terminata con errori: " + ex.Message, "Invio comunicazioni non conforme", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return 2;
            }
            finally
            {
                database.Disconnetti();
            }

        }

        /// <summary>
        /// Sends a GET carrying the given client certificate and discards the response. It sets the
        /// same static ServicePointManager options as GetLotto.
        /// </summary>
        private void PostWithClientCertificate(X509Certificate2 cert)
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert1, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var client = new RestSharp.RestClient(@"https://token.example/SaitokenWeb/service/saml/subject");
            var request = new RestSharp.RestRequest();
            request.Method = RestSharp.Method.Get;
            client.Options.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection();
            client.Options.ClientCertificates.Add(cert);

            client.Execute(request);
        }

        /// <summary>
        /// Its signature matches the logging callback handed to GetSamlAssertionByCF_VENETO. Each
        /// message goes both to the debug log under the HL7VF2 tag and to the debug message
        /// manager.
        /// </summary>
        static void LogToDebugManager(string series, LogLevel level, string message, Exception ex)
        {
            ManagerProxy.getInstance().DebugLogManager.Log(series, level, "HL7VF2", message);

            ManagerProxy.getInstance().DebugMessageManager.MsgDbg(message, series, level);
        }

        static void LogFileToDebugManager(string msg, string tagDebug, bool accoda)
        {
            // The target file name is built from the FlussoVaccinaliDLL project name and tagDebug,
            // and accoda is passed through unchanged.
            ManagerProxy.getInstance().DebugLogManager.LogFile(msg, LogCommon.GetProjectFilename("FlussoVaccinaliDLL", tagDebug), accoda);
        }

        bool MatchesAslIdentifier(Hl7.Fhir.Model.Identifier identifier)
        {
            // An exact, case-sensitive string comparison of the identifier system with a fixed
            // prefix plus the practitioner's CodiceAsl; the practitioner is fetched again on every
            // call.
            return identifier.System == "https://registry.example/N1Struct/si/cf_aslAppartenenza/" + dataRepository.GetPractitioner().CodiceAsl;
        }

    }
}
