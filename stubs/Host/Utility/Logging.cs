// Stand-in for the host's logging contract and log history (Utility: LogLevel, LogExFunction, LogFileFunction, LogCommon, LogsHistory).
using System;
using System.IO;
using Host;

namespace Utility
{
    public enum LogLevel { DEBUG, INFO, WARN, ERROR, FATAL }

    public delegate void LogExFunction(string series, LogLevel level, string message, Exception ex);

    public delegate void LogFileFunction(string content, string fileName, bool append);

    public static class LogCommon
    {
        /// <summary>A file in the host's log folder named after the project and the debug tag.</summary>
        public static string GetProjectFilename(string project, string tag)
        {
            return Path.Combine(HostLog.Folder, string.Format("{0}_{1}_{2:yyyyMMdd}.log", project, tag, DateTime.Now));
        }
    }

    /// <summary>The host's history of log entries: one line per entry in LogsHistory.log of the log folder.</summary>
    public static class LogsHistory
    {
        public static void InsertLogException(string series, LogLevel level, string message, Exception ex)
        {
            HostLog.AppendLine("LogsHistory.log", string.Format("{0} {1} {2}{3}", level, series, message, ex == null ? "" : " | " + ex));
        }

        /// <summary>Writes content to fileName; a relative name is taken inside the log folder.</summary>
        public static void InsertLog(string content, string fileName, bool append)
        {
            HostLog.WriteFile(fileName, content, append);
        }
    }
}

namespace Host
{
    internal static class HostLog
    {
        private static readonly object sync = new object();

        /// <summary>[Logging] Directory of the settings file, else host-logs in the temporary folder; created on demand.</summary>
        public static string Folder
        {
            get
            {
                string folder = HostSettings.ResolvePath(HostSettings.Get("Logging", "Directory"));
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "host-logs");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static void AppendLine(string fileName, string line)
        {
            WriteFile(fileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, line, Environment.NewLine), true);
        }

        public static void WriteFile(string fileName, string content, bool append)
        {
            string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(Folder, fileName);
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (append)
                {
                    File.AppendAllText(path, content ?? "");
                }
                else
                {
                    File.WriteAllText(path, content ?? "");
                }
            }
        }
    }
}
