/*
 * Decides whether locally held practitioner and patient data still match the resources on a FHIR
 * server, so a resource whose server copy has changed, or could not be checked, is sent again. The
 * main constructor sets up the FhirService with TLS 1.2, a client certificate and a SAML token
 * that may first be recompressed, and keeps the data repository used for the local side of each
 * comparison. The practitioner comparison is made only once per instance, through the
 * isPractitionerChecked flag. Both constructors start the organization and patient caches empty.
 */
using Beans;
using Beans.Interface;
using ComContracts;
using DAO;
using Eu.Dedalus.MilleCommons.Beans;
using Eu.Dedalus.MilleCommons.Utility;
using Hl7.Fhir.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Utility;
using VenetoCommon;

namespace Elvetia.Selrivo
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("FlussiCom")]
    [ComDefaultInterface(typeof(IImmunizationGateway))]
    public partial class Flussi : IImmunizationGateway
    {
        private DBConnectionParams connectionParams;

        public FhirService fhirService;
        private readonly ILog _logger;

        public List<IIdentifier> patientList;
        internal readonly IDataRepository dataRepository;
        private readonly IIdentifier currentPractitioner;
        private readonly Settings settings;
        private DateTime creationTime;
        private DateTime BatchDate;
        private Dictionary<string, string> organizationCache;
        private Dictionary<string, string> patientResourceCache;
        public ILog Logger => _logger;

        internal bool isSessionOpen = false;
        internal bool isPractitionerChecked = false;

        public Flussi(IIdentifier practitionerId, string baseUrl, Settings settings, IDataRepository dataRepository, string base64SamlToken, ILog logger)
        {

            connectionParams = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());

            // ServicePointManager is process-wide, so this forces TLS 1.2 for every connection the
            // process opens afterwards, not just for this service.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // The service's exception and log callbacks are routed to LogsHistory, so FHIR call
            // failures are recorded there rather than in the log4net logger.
            fhirService = new FhirService(baseUrl, (w, x, y, z) => LogsHistory.InsertLogException(w, x, y, z), (x, y, z) => LogsHistory.InsertLog(x, y, z));
            _logger = logger;
            // The timeout is applied after the parameters are parsed from the DSN, so it replaces
            // whatever the connection string gave.
            connectionParams.TimeOut = 60;
            X509Certificate2 certificate = SoapConfigurationManager.GetX509Certificate(AuthenticationName.X509_Cos_Name);
            fhirService.Certificate = certificate;

            currentPractitioner = practitionerId;
            this.settings = settings;
            this.dataRepository = dataRepository;
            organizationCache = new Dictionary<string, string>();
            patientResourceCache = new Dictionary<string, string>();

            // The configured authentication method decides whether the incoming token must be
            // recompressed before it is attached to the service.
            string token = DAO.Millewin.ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("AppName", "Millewin", "AuthenticationMethod");

            // The check is a substring test against "x509 oauth", so "oauth" or "X509" match
            // (after lowercasing), while "saml" does not.
            if (!string.IsNullOrEmpty(token) && "x509 oauth".Contains(token.ToLower()))
            {
                // The token is base64-decoded, deflated and base64-encoded again; the result
                // replaces the parameter value that is stored below.
                base64SamlToken = Convert.ToBase64String(Tools.DeflateData(Convert.FromBase64String(base64SamlToken)));
            }

            fhirService.Base64SamlToken = base64SamlToken;

        }

        /// <summary>
        /// Only the connection parameters and the caches are set here; fhirService, settings, the
        /// repository, the practitioner and the logger are left unassigned.
        /// </summary>
        public Flussi()
        {
            connectionParams = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());
            organizationCache = new Dictionary<string, string>();
            patientResourceCache = new Dictionary<string, string>();
        }

        /// <summary>
        /// Always throws. Coding displays are concatenated as "(a)(b)"; an issue without Details
        /// adds its Diagnostics to what is collected so far.
        /// </summary>
        public static void GenerateErrorFromOperationOutcome(OperationOutcome operationOutcome)
        {
            string error = string.Empty;
            foreach (OperationOutcome.IssueComponent issue in operationOutcome.Issue)
            {
                if (issue.Details != null)
                {
                    // Find the error message
                    foreach (Coding coding in issue.Details.Coding)
                    {
                        error += "(" + coding.Display + ")";
                    }
                }
                else
                {
                    error += issue.Diagnostics;
                }
            }
            // With no issues the exception message is empty.
            throw new Exception(error);
        }
       
        /// <summary>
        /// Returns true when the server practitioner's regional code, contract code or tax code
        /// differs from the local one, or when the check throws.
        /// </summary>
        private bool CheckPractitionerChanged(JsonReference practitionerJsonReference)
        {
            if (isPractitionerChecked)
            {
                return false;
            }
            // The flag is set before any read, so even a failed check is not repeated and later
            // calls on this instance return false.
            isPractitionerChecked = true;

            bool res = false;
            try
            {
                // References that do not start with "Practitioner" are treated as unchanged.
                if (practitionerJsonReference.PractitionerResource.StartsWith("Practitioner"))
                {
                    Practitioner practitioner = (Practitioner)fhirService.Read<Practitioner>(practitionerJsonReference.PractitionerResource);

                    if (practitioner != null)
                    {
                        var milleCodiceRegionale = practitioner.Qualification.FirstOrDefault()?.Identifier?.Find(MatchesAslIdentifier)?.Value;

                        // A file value of "-1" or empty counts as no code, so it matches a server
                        // practitioner without an ASL identifier.
                        var fileCodiceRegionale = practitionerJsonReference.PractitionerMGI == "-1" || string.IsNullOrEmpty(practitionerJsonReference.PractitionerMGI) ? null : practitionerJsonReference.PractitionerMGI;
                    
                        if (milleCodiceRegionale != fileCodiceRegionale)
                        {
                             res = true;
                        }

                        var milleSpecializzazione = practitioner.Qualification.FirstOrDefault()?.Code?.Coding.FirstOrDefault()?.Code;

                        // Dirigente maps to "DIR" and Parametrico to "PA"; any other contract
                        // gives "". For example, Parametrico with server code "PA" is unchanged.
                        var milleContratto = (dataRepository.GetPractitioner().Contratto == TipoContratto.Dirigente) ? "DIR" : "";
                        
                        milleContratto = (dataRepository.GetPractitioner().Contratto  == TipoContratto.Parametrico) ? "PA" : milleContratto;
                        
                        // When the server qualification has no code, Equals(null) is false, so the
                        // practitioner counts as changed.
                        if (!milleContratto.Equals(milleSpecializzazione))
                        {
                            res = true;
                        }
                        var codiceFiscale = practitioner.Identifier.FindAll(ident => ident.System == CodiceFiscaleFhir_Veneto.COD_FISCALE_SYSTEM);
                        // Only the first tax-code identifier is compared, and it is compared with
                        // the local CodiceRegionale.
                        if (codiceFiscale.Count > 0 && codiceFiscale[0].Value != dataRepository.GetPractitioner().CodiceRegionale)
                        {
                            res = true;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // A check that could not be made counts as a change, so the resource is sent again.
                Logger.Error(ex);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Returns true only when the server patient's first tax-code identifier differs from the
        /// locally stored tax code, or when the check fails; parametri must hold an IIdentifier under "id".
        /// </summary>
        private bool CheckPatientChanged(Dictionary<string, object> parametri, JsonReference patientJsonReference)
        {
            bool res = false;
            try
            {
                // References that do not start with "Patient" are treated as unchanged.
                if (patientJsonReference.PatientResource.StartsWith("Patient"))
                {
                    // The local patient is loaded before the server read, so a failure in either
                    // step ends in the catch and counts as a change.
                    IPaziente paz = dataRepository.GetPatient(((IIdentifier)parametri["id"]));
                    Patient p = (Patient)fhirService.Read<Patient>(patientJsonReference.PatientResource);
                    if (p != null)
                    {
                        var codiceFiscale = p.Identifier.FindAll(ident => ident.System == CodiceFiscaleFhir_Veneto.COD_FISCALE_SYSTEM);
                        // A server patient with no tax-code identifier counts as unchanged.
                        if (codiceFiscale.Count > 0 && codiceFiscale[0].Value != paz.CodiceFiscale)
                        {
                            res = true;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // A check that could not be made counts as a change, so the resource is sent again.
                Logger.Error(ex);
                res = true;
            }
            return res;
        }

    }
}
