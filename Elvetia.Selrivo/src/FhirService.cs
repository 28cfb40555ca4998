/*
 * Sends FHIR bundles through the inherited FhirManager, turns the server's reply into stored
 * results or exceptions, and searches active patients by practitioner. Both send methods call
 * base.SendBundle and then branch on whether the reply is a Bundle, an OperationOutcome or
 * something else. They hand the reply to the IDataRepository before deciding whether to throw.
 * StopProcessingException tells callers to halt the whole run, and IssueException carries the
 * issue texts of a bundle reply. GetMyPatients decodes the inherited Base64SamlToken, so that
 * token must hold valid Base64 before the call.
 */
using Eu.Dedalus.MilleCommons.Beans;
using Hl7.Fhir.Model;
using Beans.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Utility;
using VenetoCommon;
using Placeholders;
using Bundle = Hl7.Fhir.Model.Bundle;

namespace Elvetia.Selrivo
{
    using FhirManager = Elvetia.FhirManager.FhirManager;

    public class FhirService : FhirManager
    {
        #region Costruttore
        /// <summary>
        /// The base class's three-argument log callback is forwarded with its arguments reversed:
        /// the third comes first, the second is cast to LogLevel, the first goes third, and null is
        /// passed last.
        /// </summary>
        public FhirService(
            string baseUrl,
            LogExFunction delegateLog,
            LogFileFunction delegateLogFile) : base(baseUrl, (m, l, s) => delegateLog(s, (LogLevel)l, m, null), (c, f, a) => delegateLogFile(c, f, a))
        {

        }
        #endregion

        #region Pubblici
        public Bundle GetMyPatients(string cfMedico, string url)
        {
            Type resource = typeof(Patient);

            // The stored token is Base64 text; decoding it and reading the bytes as UTF-8 gives
            // the raw assertion passed to the search.
            string SAMLAssertion = Encoding.UTF8.GetString(Convert.FromBase64String(base.Base64SamlToken));

            // When url is null or empty the search goes to "merge". The two criteria limit results
            // to active patients whose general practitioner identifier equals cfMedico.
            return FhirManager.FhirServiceSearchCore(
                (string.IsNullOrEmpty(url) ? "merge" : url),
                resource,
                new string[] {
                        "general-practitioner.identifier=" + cfMedico,
                        "active=true"
                    },
                 SAMLAssertion,
               this.Certificate,
               30000,
               base._delegateLog,
               base._delegateLogFile);
        }

        #region Opendata

        /// <summary>
        /// This send is keyed only by the period string, with no patient. Failures other than
        /// StopProcessingException are written to that period's month entry and then swallowed, so
        /// the method returns normally.
        /// </summary>
        public void InviaPattiAziendali(Bundle bundle, IIdentifier practitionerId, string dataInizioPeriodo, IDataRepository dataRepository)
        {
            
            // This is declared outside the try so the catch can record the gathered issue text in
            // place of the exception message.
            string issueDescription = "";
            try
            {
                Resource _r = base.SendBundle(bundle);

                if (_r is Bundle)
                {
                    dataRepository.ProcessBundleResponse(bundle, (Bundle)_r, null, dataInizioPeriodo, string.Empty, null);
                }

                if (_r is OperationOutcome)
                {
                    dataRepository.ProcessOperationOutcomeResponse((OperationOutcome)_r,null, dataInizioPeriodo);
                    // If any issue has a Details coding with this code, processing stops. The
                    // catch below rethrows this exception without recording it.
                    if (((OperationOutcome)_r).Issue.Find(iss => iss.Details != null && iss.Details.Coding.Find(cod => cod.Code == "SAE-MP-HandlerNotFoundException") != null) != null)
                    {
                        throw new StopProcessingException();
                    }
                    foreach (OperationOutcome.IssueComponent issue in ((OperationOutcome)_r).Issue)
                    {
                        if (issue.Details != null)
                        {
                            foreach (Coding coding in issue.Details.Coding)
                            {
                                // Each coding adds its Display in markers; for example, displays
                                // "A" and "B" give "--A-- !!--B-- !!".
                                issueDescription = issueDescription + "--" + coding.Display + "-- !!";
                            }
                            
                        }
                        else
                        {
                            // An issue without Details adds its Diagnostics to the text gathered so far.
                            issueDescription = issueDescription + issue.Diagnostics;
                        }
                    }
                    // An outcome is accepted only when one issue has type Duplicate. Otherwise
                    // this throw lands in this method's own catch, which records the error.
                    if (((OperationOutcome)_r).Issue?.Find(r => r.Code.Value == OperationOutcome.IssueType.Duplicate) == null)
                    {
                        throw new Exception("No patients found");
                    }
                }
            }
            catch (StopProcessingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The month entry for dataInizioPeriodo must already exist in Data, or the indexer
                // throws inside the catch.
                JsonReference dataRef = dataRepository.GetReferences(dataInizioPeriodo, null);
                dataRef.Data[dataInizioPeriodo].IsInError = true;
                dataRef.Data[dataInizioPeriodo].ErrorDescription = String.IsNullOrEmpty(issueDescription) ? ex.Message : issueDescription;
                dataRepository.SetReferences(null, dataRef);
                // Both sides are lowercased, so the request-failure message matches in any letter
                // case and ends the run as a communication error.
                if (ex.Message.ToLower().Contains("An error occurred while sending the request.".ToLower()))
                {
                    dataRef.Data[dataInizioPeriodo].ErrorDescription = "Errore di comunicazione con il server. Se il problema persiste contattare l'assistenza";
                    throw new StopProcessingException();
                }
                
            }
        }
        #endregion
        
        /// <summary>
        /// Unlike the period-only send, every failure path here throws to the caller. The send
        /// error and the unmatched-reply case are also recorded against the patient's month.
        /// </summary>
        public void SendBundleAndStoreId(Bundle bundle, IIdentifier patientId, IIdentifier practitionerId, string dataInizioPeriodo, IDataRepository dataRepository)
        {

            Resource _r = null;
            try
            {
                _r = base.SendBundle(bundle);
            }
            catch (Exception ex)
            {
                // A send failure is recorded on the patient's month and rethrown with its own message.
                dataRepository.SetError(ex.Message, patientId, dataInizioPeriodo);
                throw;
            }
            if (_r is Bundle)
            {
                // The repository gets the SAML token and this service, so it can act on the reply
                // with the same credentials.
                dataRepository.ProcessBundleResponse(bundle, (Bundle)_r, patientId, dataInizioPeriodo, base.Base64SamlToken, this);

                // Only entries whose response outcome is an OperationOutcome holding at least one
                // issue are kept for the error message.
                List<Bundle.EntryComponent> iss_resp = ((Bundle)_r).Entry.FindAll(en => en.Response.Outcome is OperationOutcome && ((OperationOutcome)en.Response.Outcome).Issue.Count > 0);
                if (iss_resp.Count > 0)
                {

                    List<string> issList = new List<string>();
                    foreach (Bundle.EntryComponent entry in iss_resp)
                    {
                        foreach (OperationOutcome.IssueComponent iss in ((OperationOutcome)entry.Response.Outcome).Issue)
                        {
                            // An issue without Details gives its Diagnostics, as in the outcome branches.
                            foreach (string display in iss.Details?.Coding.Select(c => c.Display) ?? new[] { iss.Diagnostics })
                            {
                                // Checking before adding keeps the first-seen order with no
                                // repeats; for example, displays "X", "X", "Y" give "X --- Y".
                                if (!issList.Contains(display))
                                {
                                    issList.Add(display);
                                }
                            }

                        }
                    }
                    if (issList.Count > 0)
                    {
                        throw new IssueException(string.Join(" --- ", issList.ToArray()));
                    }
                }



            }
            else if (_r is OperationOutcome)
            {
                // Here the repository has already processed the outcome, so the throws below only
                // carry the error back to the caller.
                dataRepository.ProcessOperationOutcomeResponse((OperationOutcome)_r, patientId, dataInizioPeriodo);
                if (((OperationOutcome)_r).Issue.Find(iss => iss.Details != null && iss.Details.Coding.Find(cod => cod.Code == "SAE-MP-HandlerNotFoundException") != null) != null)
                {
                    throw new StopProcessingException();
                }
                if (((OperationOutcome)_r).Issue?.Find(r => r.Code.Value == OperationOutcome.IssueType.Duplicate) == null)//OperationOutcome in caso di duplicati sotto TF
                {
                    throw new Exception("Sae operation error");
                }
            }
            else
            {
                // Any other reply, null included, is treated as missing.
                dataRepository.SetError("Appointment not found", patientId, dataInizioPeriodo);
                throw new Exception("Appointment not found");
            }
        }

        #endregion

        #region Class

        /// <summary>
        /// Carries the joined, deduplicated issue texts of a bundle reply. The protected
        /// constructor lets the exception be rebuilt from serialized data.
        /// </summary>
        [Serializable]
        public class IssueException : Exception
        {
            public IssueException() { }
            public IssueException(string message) : base(message) { }
            public IssueException(string message, Exception innerException) : base(message, innerException) { }
            protected IssueException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

        #endregion
    }
}
