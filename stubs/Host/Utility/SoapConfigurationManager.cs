// Stand-in for the host's certificate store (SoapConfigurationManager, AuthenticationName): every name gets the test certificate kept in stubs/Host.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Host;

namespace Utility
{
    /// <summary>Names of the certificates the host keeps for its secure channels.</summary>
    public static class AuthenticationName
    {
        public const string X509_Cos_Name = "X509_COS";
    }

    public static class SoapConfigurationManager
    {
        /// <summary>The test certificate kept beside Host.dll and its password.</summary>
        private const string BundledFile = "host-test-cert.pfx";
        private const string BundledPassword = "stand-in";

        /// <summary>The certificate of [Certificates] File and Password (a .pfx), else the bundled test certificate, whatever the name asked for.</summary>
        public static X509Certificate2 GetX509Certificate(string name)
        {
            string file = HostSettings.ResolvePath(HostSettings.Get("Certificates", "File"));
            string password = HostSettings.Get("Certificates", "Password");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(HostSettings.AssemblyFolder, BundledFile);
                password = BundledPassword;
            }
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Certificate for '" + name + "' not found", file);
            }
            return new X509Certificate2(file, password ?? "", X509KeyStorageFlags.Exportable);
        }
    }
}
