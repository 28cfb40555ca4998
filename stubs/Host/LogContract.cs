// Stand-in for the host's logging contract (Eu.Teltaza.MilleCommons.Contract) that FhirManager imports.
using System;
using System.IO;

namespace Eu.Teltaza.MilleCommons.Contract
{
    public enum LogLevel { DEBUG, INFO, WARN, ERROR, FATAL }

    public delegate void LogFunction(string message, LogLevel level, string source);

    public delegate void LogFileFunction(string content, string fileName, bool append);

    public static class LogCommon
    {
        public static string GetRequestFilename(string service, string fileExt)
        {
            return GetFilename(service, "Request", fileExt);
        }

        public static string GetResponseFilename(string service, string fileExt)
        {
            return GetFilename(service, "Response", fileExt);
        }

        private static string GetFilename(string service, string kind, string fileExt)
        {
            return Path.Combine(Path.GetTempPath(), string.Format("{0:yyyyMMdd_HHmmssfff}_{1}_{2}{3}", DateTime.Now, service, kind, fileExt));
        }
    }
}
