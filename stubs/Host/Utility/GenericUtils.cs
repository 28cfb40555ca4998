// Stand-in for the host's general utilities (Utility.GenericUtils): database connection string and HTML-to-PDF conversion.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Host;
using Npgsql;

namespace Utility
{
    public static class GenericUtils
    {
        public const string ConnectionVariable = "HOST_DB_CONNECTION";

        /// <summary>The host database's connection string: HOST_DB_CONNECTION, else [Database] ConnectionString of the settings file.</summary>
        public static string MilleDbCnnString()
        {
            string connection = Environment.GetEnvironmentVariable(ConnectionVariable);
            if (string.IsNullOrEmpty(connection))
            {
                connection = HostSettings.Get("Database", "ConnectionString");
            }
            if (string.IsNullOrEmpty(connection))
            {
                throw new InvalidOperationException("No database connection string: set " + ConnectionVariable + " or [Database] ConnectionString in " + HostSettings.FilePath);
            }
            return connection;
        }

        public static DBConnectionParams GetParamsFromMillePs_dsn(string dsn)
        {
            var builder = new NpgsqlConnectionStringBuilder(dsn);
            return new DBConnectionParams
            {
                Server = builder.Host,
                Port = builder.Port,
                Database = builder.Database,
                User = builder.Username,
                Password = builder.Password,
                TimeOut = builder.CommandTimeout
            };
        }

        /// <summary>Writes the HTML to a temporary file and converts it to a PDF at fileName with wkhtmltopdf.</summary>
        public static void HtmlToPdf(string html, string fileName)
        {
            string program = HostSettings.Get("Tools", "HtmlToPdf");
            string htmlFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(htmlFile, "<html><head><meta charset=\"utf-8\"></head><body>" + html + "</body></html>", new UTF8Encoding(false));
            try
            {
                var start = new ProcessStartInfo(string.IsNullOrEmpty(program) ? "wkhtmltopdf" : program)
                {
                    Arguments = "--quiet \"" + htmlFile + "\" \"" + fileName + "\"",
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (Process process = Process.Start(start))
                {
                    string errors = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(fileName))
                    {
                        throw new InvalidOperationException("HTML to PDF conversion failed (" + process.ExitCode + "): " + errors);
                    }
                }
            }
            finally
            {
                File.Delete(htmlFile);
            }
        }
    }
}
