// Stand-in for the host's SOAP security token (Utility.SoapClient.SoapSecurityToken): the SAML assertion text.
namespace Utility.SoapClient
{
    public class SoapSecurityToken
    {
        public string Assertion { get; set; }
    }
}
