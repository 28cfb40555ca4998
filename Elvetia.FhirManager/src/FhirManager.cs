/*
 * Wraps the HL7 FHIR client to send transaction bundles, run searches and read resources at one
 * base URL, writing each request and response as text through a file-log delegate. Each public
 * operation sets _fhirServiceName, sets the process-wide TLS settings, builds a new FhirClient and
 * hooks Client_OnBeforeRequest and Client_OnAfterResponse. Those hooks read the instance's token,
 * certificate, timeout and service name. When a call returns null or throws but the server sent a
 * body, that body is parsed and handed back as a resource. The static methods build a configured
 * instance and call the generic Search through reflection with a Type resolved at run time.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using System.Net;
using Eu.Teltaza.MilleCommons.Contract;
using System.Net.Security;

using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using Hl7.Fhir.Serialization;

namespace Elvetia.FhirManager
{
    public class FhirManager
    {
        #region Attributes & Properties

        /// <summary>
        /// Set at the start of each operation and read by both hooks and the error logs, so it
        /// names the current call's log files. For example, Search&lt;Patient&gt; sets
        /// "SearchPatient".
        /// </summary>
        private string _fhirServiceName;

        private string _baseUrl;
        public string BaseUrl
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }

        /// <summary>
        /// When not null or empty, this value goes into the Authorization header as "IHE-SAML "
        /// plus the value. FhirServiceSearchCore fills it with the base64 of the token's UTF-8
        /// bytes.
        /// </summary>
        private string _base64SamlToken;
        public string Base64SamlToken
        {
            get { return _base64SamlToken; }
            set { _base64SamlToken = value; }
        }

        /// <summary>
        /// Added to the client certificates of each outgoing request when set.
        /// </summary>
        private X509Certificate2 _clientCertificate;
        public X509Certificate2 Certificate
        {
            get { return _clientCertificate; }
            set { _clientCertificate = value; }
        }

        private int _timeout;
        public int Timeout
        {
            // Zero or negative falls back to 30000 ms, so 0 gives 30000 and 45000 stays 45000.
            // Client_OnBeforeRequest puts this value on the raw request, separately from the
            // FhirClient Timeout that each operation sets.
            get { return _timeout > 0 ? _timeout : 30000; }
            set { _timeout = value; }
        }

        #endregion

        #region Delegate Log

        /// <summary>
        /// May be null; every use goes through ?.Invoke, so a missing delegate just skips error
        /// logging.
        /// </summary>
        protected LogFunction _delegateLog { get; set; }

        protected LogFileFunction _delegateLogFile { get; set; }

        /// <summary>
        /// Does nothing without a file delegate; LogCommon builds the file name from the service
        /// name and extension.
        /// </summary>
        protected void LogRequest(string logString, string service, string fileExt = ".xml")
        {
            if (_delegateLogFile != null)
            {
                _delegateLogFile(logString, LogCommon.GetRequestFilename(service, fileExt), false);
            }
        }
        protected void LogResponse(string logString, string service, string fileExt = ".xml")
        {
            if (_delegateLogFile != null)
            {
                _delegateLogFile(logString, LogCommon.GetResponseFilename(service, fileExt), false);
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Token, certificate and timeout are left unset here; set them through the properties
        /// before calling an operation.
        /// </summary>
        public FhirManager(string baseUrl, LogFunction delegateLog, LogFileFunction delegateLogFile)
        {
            _baseUrl = baseUrl;
            _delegateLog = delegateLog;
            _delegateLogFile = delegateLogFile;
        }

        #endregion

        #region IHE.BPPC 

        /// <summary>
        /// Allow registered users to submit documents (Provide and Register submission set transaction based on the XDS.b standard) 
        /// </summary>
        /// <param name="bundle"> Bundle containing resources that can be submitted for the given transaction. </param>
        /// <returns> The status of the transaction. </returns>

        public Resource SendBundle(Bundle bundle)
        {
            // Names the log files "Transaction" for this call, including calls that come from
            // DeleteCarePlan.
            _fhirServiceName = "Transaction";

            // Accepts a server certificate only when there are no SSL policy errors. Because
            // ServicePointManager is process-wide, this replaces any callback set elsewhere in the
            // process.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            FhirClient client = new FhirClient(BaseUrl, false);
            // The hooks add authentication to each request and log traffic; a new client per call
            // means handlers are never attached twice.
            client.OnBeforeRequest += Client_OnBeforeRequest;
            client.OnAfterResponse += Client_OnAfterResponse;            
            
            client.PreferredFormat = ResourceFormat.Json;
            // Asks the server for minimal responses, so a successful call may yield no parsed
            // resource; the LastBody checks below cover that.
            client.PreferredReturn = Prefer.ReturnMinimal;
            client.ParserSettings.AllowUnrecognizedEnums = true;
            // Transactions get 60000 ms, while Search and Read use 30000.
            client.Timeout = 60000;

            Resource res = null;
            try
            {
                res = client.Transaction(bundle);
                // A null result with a body present returns the parsed body instead, typically an
                // outcome from the server.
                if (res == null && client.LastBody != null)
                {
                    return client.LastBodyAsResource;
                }
                else
                {
                    return res;
                }
            }
            catch (Exception)
            {
                // If the call throws but a response body did arrive, that body is returned in
                // place of the exception. With no body, the original exception propagates.
                if (res == null && client.LastBody != null)
                {
                    return client.LastBodyAsResource;
                }
                else
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// Allow registered users to search references of a document.
        /// </summary>
        /// <typeparam name="TResource"></typeparam>
        /// <param name="criteria">Search parameters.</param>
        /// <param name="operationOutcome">Operation outcome.</param>
        /// <returns>List of document references</returns>
        public Bundle Search<TResource> (string[] criteria, ref OperationOutcome operationOutcome) where TResource : Resource, new()
        {
            Bundle res = null;
            // Cleared first, so the caller sees an outcome only if this call produced one.
            operationOutcome = null;

            _fhirServiceName = "Search" + typeof(TResource).Name;

            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            FhirClient client = new FhirClient(BaseUrl, false);
            client.OnBeforeRequest += Client_OnBeforeRequest;
            client.OnAfterResponse += Client_OnAfterResponse;

            client.PreferredFormat = ResourceFormat.Json;
            client.PreferredReturn = Prefer.ReturnMinimal;
            client.Timeout = 30000;

            // Exceptions from the search are not caught here; they reach the caller or the
            // reflection wrapper in FhirServiceSearchCore.
            res = client.Search<TResource>(criteria);
            // On a null bundle with a body, an OperationOutcome goes out through the ref parameter
            // and the method returns null. Any other body becomes an Exception carrying the raw
            // text.
            if (res == null && client.LastBody != null)
            {
                if (client.LastBodyAsResource is OperationOutcome)
                {
                    operationOutcome = (OperationOutcome)client.LastBodyAsResource;
                }
                else
                {
                    throw new Exception(client.LastBodyAsText);
                }
            }

            return res;
        }

        /// <summary>
        /// Allow registered users to download documents.
        /// </summary>
        /// <typeparam name="TResource"></typeparam>
        /// <param name="location">Endpoint of a single document.</param>
        /// <returns>Document if success, otherwise operation outcome</returns>
        public Resource Read<TResource> (string location) where TResource : Resource
        {
            TResource res = null;
            _fhirServiceName = "Read" + typeof(TResource).Name;

            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            FhirClient client = new FhirClient(BaseUrl, false);
            client.OnBeforeRequest += Client_OnBeforeRequest;
            client.OnAfterResponse += Client_OnAfterResponse;

            client.PreferredFormat = ResourceFormat.Json;
            client.PreferredReturn = Prefer.ReturnMinimal;
            client.Timeout = 30000;

            try
            {
                // location is passed straight to the client's Read, which accepts a resource
                // location as the doc comment describes.
                res = client.Read<TResource>(location);
            }
            catch (Exception ex)
            {                
                // A failed read still returns the server's body when one arrived. Otherwise the
                // message is logged and the exception rethrown.
                if (res == null && client.LastBody != null)
                {
                    return client.LastBodyAsResource;
                }
                else
                {
                    _delegateLog?.Invoke(ex.Message, LogLevel.ERROR, _fhirServiceName);
                    throw ex;
                }
            }


            // A null result with a body returns that body, which is why the return type is
            // Resource and not TResource.
            if (res == null && client.LastBody != null)
            {
                return client.LastBodyAsResource;
            }

            return res;
        }


        /// <summary>
        /// Cancels the care plan contained in the bundle and submits the bundle.
        /// </summary>
        /// <param name="bundle">A Bundle resource containing the care plan to be cancelled.</param>
        /// <returns>Transaction Response </returns>
        public Resource DeleteCarePlan(Bundle bundle)
        {
            // Takes the first entry whose resource type is exactly CarePlan, so subclasses do not
            // match. With no such entry, entry is null and the next line throws.
            Bundle.EntryComponent entry = bundle.Entry.Find(en => en.Resource.GetType() == typeof(CarePlan));
            CarePlan carePlan = (CarePlan)entry.Resource;
            carePlan.Status = CarePlan.CarePlanStatus.Cancelled;
            // The bundle goes as a transaction that updates the plan where the server holds it.
            bundle.Type = Bundle.BundleType.Transaction;
            // Replaces any request already on that entry and builds the URL from the plan's Id, so
            // an Id of "42" gives "CarePlan/42"; other entries keep their own requests.
            entry.Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = "CarePlan/" + carePlan.Id };

            return SendBundle(bundle);
        }

        #endregion

        #region log

        /// <summary>
        /// Runs before each request, adding credentials and timeout, then building a text dump for
        /// the log.
        /// </summary>
        private void Client_OnBeforeRequest(object sender, BeforeRequestEventArgs e)
        {
            string requestLog = string.Empty;

            if (!string.IsNullOrEmpty(Base64SamlToken))
                e.RawRequest.Headers.Add("Authorization", "IHE-SAML " + Base64SamlToken);

            if (Certificate != null)
                e.RawRequest.ClientCertificates.Add(Certificate);

            // Uses the Timeout property, so an unset value still gives 30000 ms here.
            e.RawRequest.Timeout = Timeout;

            try
            {
                requestLog = e.RawRequest.Method + " " + e.RawRequest.Address.AbsoluteUri + "\r\n";

                foreach (var key in e.RawRequest.Headers.AllKeys)
                {
                    // Authorization is matched case-insensitively and written as "***", so the
                    // SAML token never reaches the log file.
                    string value = string.Equals(key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : e.RawRequest.Headers[key];
                    requestLog += key + ":" + value + "\r\n";
                }

                if (e.Body != null && e.Body.Length > 0)
                {
                    // The body is decoded as UTF-8 and placed after a blank line separating it
                    // from the headers.
                    requestLog = string.Format("{0}\r\n{1}", requestLog, UTF8Encoding.UTF8.GetString(e.Body));
                }
            }
            catch (Exception ex)
            {
                _delegateLog?.Invoke(ex.Message, LogLevel.ERROR, _fhirServiceName);
                throw ex;
            }
            // Written with a .txt extension rather than the .xml default, since the dump mixes
            // headers and a JSON body.
            LogRequest(requestLog, _fhirServiceName, ".txt");
        }

        /// <summary>
        /// Runs after each response and logs headers and body only; no status line is written.
        /// </summary>
        private void Client_OnAfterResponse(object sender, AfterResponseEventArgs e)
        {
            string responseLog = string.Empty;

            try
            {
                foreach (var key in e.RawResponse.Headers.AllKeys)
                {
                    responseLog = string.Format("{0}{1}:{2}\r\n", responseLog, key, e.RawResponse.Headers[key]);
                }

                if (e.Body != null && e.Body.Length > 0)
                {
                    // Same layout as the request dump: headers, a blank line, then the UTF-8 body.
                    responseLog = string.Format("{0}\r\n{1}", responseLog, UTF8Encoding.UTF8.GetString(e.Body));
                }
            }
            catch (Exception ex)
            {
                _delegateLog?.Invoke(ex.Message, LogLevel.ERROR, _fhirServiceName);
                throw ex;
            }

            LogResponse(responseLog, _fhirServiceName, ".txt");
        }

        #endregion

        #region static 

        /// <summary>
        /// Query ITI-38 FHIR with CDA
        /// </summary>
        /// <param name="baseUrl"> Endpoint </param>
        /// <param name="resourceString"> Resource to query </param>
        /// <param name="criteria">Query parameters</param>
        /// <param name="tokenSAML">Authentication token</param>
        /// <param name="certificateToOpenChannel">Certificate to use in order to open the channel</param>
        /// <param name="timeout"> Timeout TCP </param>
        /// <param name="delegateLog"> Log handler </param>
        /// <param name="delegateLogFile">Log File handler</param>
        public static string FhirServiceSearch(string baseUrl, 
                                               string resourceString, 
                                               string[] criteria,
                                               string tokenSAML,
                                               X509Certificate2 certificateToOpenChannel,
                                               int timeout,
                                               LogFunction delegateLog,
                                               LogFileFunction delegateLogFile)
        {
            string res = string.Empty;
            // resourceString must be a full type name such as "Hl7.Fhir.Model.Patient". If it does
            // not resolve, Type.GetType returns null and MakeGenericMethod later throws, which
            // FhirServiceSearchCore logs and rethrows.
            Type resourceType = Type.GetType(resourceString + ", Hl7.Fhir.STU3.Core");

            Bundle response = FhirServiceSearchCore(baseUrl, resourceType, criteria, tokenSAML, certificateToOpenChannel, timeout, delegateLog, delegateLogFile);            
            try
            {
                // A null bundle yields the empty string rather than JSON.
                if (response != null)
                {
                    FhirJsonSerializer serializer = new FhirJsonSerializer();
                    res = serializer.SerializeToString(response);
                }
            }
            catch (Exception ex)
            {
                delegateLog?.Invoke(ex.Message, LogLevel.ERROR, "FhirManager");
                throw ex;
            }            

            return res;
        }

        /// <summary>
        /// Query ITI-38 FHIR with CDA
        /// </summary>
        /// <param name="baseUrl"> Endpoint </param>
        /// <param name="resourceType"> Resource type </param>
        /// <param name="criteria">Query parameters</param>
        /// <param name="tokenSAML">Authentication token</param>
        /// <param name="certificateToOpenChannel">Certificate to use in order to open the channel</param>
        /// <param name="timeout"> Timeout TCP </param>
        /// <param name="delegateLog"> Log handler </param>
        public static Bundle FhirServiceSearchCore(string baseUrl,
                                                   Type resourceType,
                                                   string[] criteria,
                                                   string tokenSAML,
                                                   X509Certificate2 certificateToOpenChannel,
                                                   int timeout,
                                                   LogFunction delegateLog,
                                                   LogFileFunction delegateLogFile)
        {
            // The token's UTF-8 bytes are base64-encoded below, so "ab" becomes bytes 0x61 0x62
            // and then "YWI=".
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(tokenSAML);

            //Creazione Istanza Client            
            FhirManager fhirManager;
            try
            {
                fhirManager = new FhirManager(baseUrl, delegateLog, delegateLogFile);
                fhirManager.Base64SamlToken = Convert.ToBase64String(plainTextBytes, 0, plainTextBytes.Length);
                fhirManager.Certificate = certificateToOpenChannel;                
                fhirManager.Timeout = timeout;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            Bundle response;
            try
            {
                OperationOutcome operationOutcome = null;

                // The second slot stands in for Search's ref parameter; Invoke writes the outcome
                // back into this array, which is read after the call.
                object[] searchArgs = { criteria, null };
                // Reflection lets a run-time Type satisfy Search's generic parameter. A type that
                // is not a Resource with a public parameterless constructor makes
                // MakeGenericMethod throw. A TargetInvocationException is unwrapped so the inner
                // exception rethrows with its own stack; the trailing throw is never reached.
                try { response = (Bundle)typeof(FhirManager).GetMethod(nameof(Search)).MakeGenericMethod(resourceType).Invoke(fhirManager, searchArgs); }
                catch (System.Reflection.TargetInvocationException tie) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(tie.InnerException).Throw(); throw; }
                operationOutcome = (OperationOutcome)searchArgs[1];
                // A null bundle with an outcome becomes an Exception whose message is the outcome
                // serialized as XML.
                if (response == null && operationOutcome != null)
                {                    
                        FhirXmlSerializer serializer = new FhirXmlSerializer();
                        throw new Exception(serializer.SerializeToString(operationOutcome));        
                }
            }
            catch (Exception ex)
            {
                // Errors from either step are logged under "FhirManager" rather than the per-call
                // service name, then rethrown.
                delegateLog?.Invoke(ex.Message, LogLevel.ERROR, "FhirManager");
                throw ex;
            }
            return response;
        }

        #endregion
    }
}
