// Stand-in for the host's regional library (VenetoCommon): SAML sign-in, a plain stand-in that builds the assertion from its inputs.
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Millennium.Millewin.Contract;
using Utility;
using Utility.SoapClient;

namespace VenetoCommon
{
    /// <summary>Identifier systems of the regional FHIR server.</summary>
    public static class CodiceFiscaleFhir_Veneto
    {
        public const string COD_FISCALE_SYSTEM = "http://arsenal.it/fhir/NamingSystem/codicefiscale";
    }

    public static class VenetoCommon
    {
        /// <summary>
        /// Stand-in for the regional SAML sign-in service: no service is called; the assertion names the signed-in user,
        /// the account holder and the patient, and is valid for one hour. The text goes to the log file function.
        /// </summary>
        public static SoapSecurityToken GetSamlAssertionByCF_VENETO(string codiceRegione, string cfTitolare, string cfPaziente,
            IMillewin database, LogExFunction log, LogFileFunction logFile, X509Certificate2 certificate)
        {
            DateTime now = DateTime.UtcNow;
            string user = database != null && database.User != null ? database.User.CodiceFiscale : cfTitolare;
            string assertion =
                "<saml2:Assertion xmlns:saml2=\"urn:oasis:names:tc:SAML:2.0:assertion\" ID=\"_" + Guid.NewGuid().ToString("N") +
                "\" IssueInstant=\"" + now.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\" Version=\"2.0\">" +
                "<saml2:Issuer>" + Xml(codiceRegione) + "</saml2:Issuer>" +
                "<saml2:Subject><saml2:NameID>" + Xml(user) + "</saml2:NameID></saml2:Subject>" +
                "<saml2:Conditions NotBefore=\"" + now.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\" NotOnOrAfter=\"" + now.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"/>" +
                "<saml2:AttributeStatement>" +
                "<saml2:Attribute Name=\"urn:stand-in:titolare\"><saml2:AttributeValue>" + Xml(cfTitolare) + "</saml2:AttributeValue></saml2:Attribute>" +
                "<saml2:Attribute Name=\"urn:stand-in:paziente\"><saml2:AttributeValue>" + Xml(cfPaziente) + "</saml2:AttributeValue></saml2:Attribute>" +
                "</saml2:AttributeStatement></saml2:Assertion>";
            if (log != null)
            {
                log("SAML", LogLevel.DEBUG, "Assertion for " + cfPaziente, null);
            }
            if (logFile != null)
            {
                logFile(assertion, LogCommon.GetProjectFilename("SAML", "Assertion"), false);
            }
            return new SoapSecurityToken { Assertion = assertion };
        }

        private static string Xml(string text)
        {
            return SecurityElement.Escape(text ?? "");
        }
    }
}
