using System;
using System.IO;
using System.Reflection;
using DAO.Millewin;
using Millennium.Millewin.Contract;
using Npgsql;
using Stubs.Fhir;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>
    /// What the plug-in's jobs run on: the host database reset to its seed, the FHIR server stand-in
    /// seeded from stubs/FhirServer/seed on a free loopback port, and a host settings file pointing at it.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public FhirServer Server { get; }
        public string BaseUrl => Server.BaseUrl;
        public string SettingsFile { get; }

        public HostFixture()
        {
            ResetDatabase();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Server = new FhirServer(FhirServerFixture.FreePort(), Path.Combine(folder, "fhirseed"));
            Server.Start();
            SettingsFile = Path.Combine(Path.GetTempPath(), "host-settings-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(SettingsFile, File.ReadAllText(Path.Combine(folder, "host-settings.ini"))
                .Replace("File = host-test-cert.pfx", "File = " + Path.Combine(folder, "host-test-cert.pfx"))
                .Replace("http://127.0.0.1:8090/", BaseUrl));
            Environment.SetEnvironmentVariable("HOST_SETTINGS_FILE", SettingsFile);
        }

        /// <summary>Puts the host database back to stubs/db's schema and seed.</summary>
        public static void ResetDatabase()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db");
            using (var connection = new NpgsqlConnection(Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString()).ConnectionString()))
            {
                connection.Open();
                string sql = "DROP SCHEMA public CASCADE; CREATE SCHEMA public;" +
                             File.ReadAllText(Path.Combine(folder, "schema.sql")) + File.ReadAllText(Path.Combine(folder, "seed.sql"));
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>The practitioner of the seed, signed in.</summary>
        public static IMillewin Login()
        {
            var database = new Millewin();
            Assert.True(database.Connetti("", string.Empty, "medico", "medico", null));
            return database;
        }

        /// <summary>Runs action with every dialog answered by answer, and returns what the dialogs said.</summary>
        public static string Dialogs(string answer, Action action)
        {
            var said = new StringWriter();
            TextWriter error = Console.Error;
            Environment.SetEnvironmentVariable("HOST_MESSAGEBOX_RESULT", answer);
            Console.SetError(said);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
                Environment.SetEnvironmentVariable("HOST_MESSAGEBOX_RESULT", null);
            }
            return said.ToString();
        }

        /// <summary>Calls a method of the plug-in that only its controls call.</summary>
        public static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, target, arguments);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>A field of the plug-in's classes that the window's controls read.</summary>
        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public void Dispose()
        {
            Server.Stop();
            Environment.SetEnvironmentVariable("HOST_SETTINGS_FILE", null);
            File.Delete(SettingsFile);
        }
    }

    /// <summary>The jobs share the database, the server and the process's settings: they run one at a time.</summary>
    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
