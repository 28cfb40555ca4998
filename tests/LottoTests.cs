/*
 * Runs the host's GetLotto call against a local lot server that is started on a free port and fed
 * from lotti.json, with a new server for each test. The constructor copies the host's settings
 * file, points the lot service at that server, sets the password and the log folder, and publishes
 * the copy through HOST_SETTINGS_FILE before any call reads it. The tests check three things: the
 * lots the lotto command prints, the lots chosen by antigen when no MINSAN code is given, and that
 * a 401 body comes back unchanged. Dispose stops the server, restores the fixture's settings path
 * and deletes the temporary files and logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Stubs.Fhir;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>FlussiCom.GetLotto against the lot-stock stand-in (lotti.json) on a free port.</summary>
    [Collection("Host")]
    public class LottoTests : IDisposable
    {
        private readonly HostFixture host;
        private readonly LotServer lots;
        /// <summary>
        /// A unique folder for each instance, so one test never reads logs written by another;
        /// Dispose deletes it.
        /// </summary>
        private readonly string logFolder = Path.Combine(Path.GetTempPath(), "host-logs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every settings copy written by Settings, all deleted together in Dispose.
        /// </summary>
        private readonly List<string> settingsFiles = new List<string>();

        public LottoTests(HostFixture host)
        {
            this.host = host;
            lots = new LotServer(FhirServerFixture.FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lotti.json"));
            lots.Start();
            // Called after Start, so the copied settings carry the BaseUrl of the running server.
            Settings("lotti-password");
        }

        /// <summary>Points the host's settings at the stand-in, with this password for the service.</summary>
        private void Settings(string password)
        {
            string file = Path.Combine(Path.GetTempPath(), "host-settings-lotti-" + Guid.NewGuid().ToString("N") + ".ini");
            // Makes three text replacements in the fixture's settings: the default lot service URL
            // becomes lots.BaseUrl, the password line takes the given password, and the empty log
            // Directory gets logFolder; text missing from the template is left as it is.
            File.WriteAllText(file, File.ReadAllText(host.SettingsFile).Replace("http://127.0.0.1:8091/", lots.BaseUrl)
                .Replace("Password = lotti-password", "Password = " + password).Replace("Directory =", "Directory = " + logFolder));
            settingsFiles.Add(file);
            // The host reads its settings path from this variable, so the latest call wins; the
            // refusal test calls Settings again to switch to the wrong password.
            Environment.SetEnvironmentVariable("HOST_SETTINGS_FILE", file);
        }

        /// <summary>
        /// Region 501 and the two further arguments are fixed, matching the ones the lotto command
        /// test passes.
        /// </summary>
        private static object GetLotto(string minsan, string vaccine) =>
            HostProgram.Program.CallFlussiCom("GetLotto", new object[] { minsan, vaccine, "501", "31303031", "31" });

        /// <summary>
        /// Parses the answer as a JSON array and keeps each entry's lot field, in order; an answer
        /// that is not an array throws.
        /// </summary>
        private static string[] LotNumbers(object answer) => JArray.Parse((string)answer).Select(lot => (string)lot["lot"]).ToArray();

        [Fact]
        public void LottoCommandPrintsTheLotsOfTheMinsanCode()
        {
            var printed = new StringWriter();
            TextWriter output = Console.Out;
            // Output is captured because the lotto command prints its answer; the finally block
            // restores the console even if Main throws.
            Console.SetOut(printed);
            try
            {
                // The MINSAN code comes first: the vaccine's antigen (FLU) is not asked for.
                Assert.Equal(0, HostProgram.Program.Main(new[] { "lotto", "050123016", "INFL26", "501", "31303031", "31" }));
            }
            finally
            {
                Console.SetOut(output);
            }
            Assert.Equal(new[] { "PN2026C11" }, LotNumbers(printed.ToString()));
            // The request log must show the MINSAN code and the region sent as query parameters.
            Assert.Contains("GetLotto: " + lots.BaseUrl + "getlotto_stock/json?cdMinsan=050123016&region=501",
                File.ReadAllText(Path.Combine(logFolder, "HTML_GetLotto_Stock_Request.log")));
            // The printed answer, trimmed of its newline, must appear in the response log.
            Assert.Contains(printed.ToString().Trim(), File.ReadAllText(Path.Combine(logFolder, "HTML_GetLotto_Stock_Response.log")));
        }

        [Theory]
        [InlineData("INFL26", new[] { "FL2026A01", "FX2026D03" })]                            // its first antigen, FLU, in region 501
        [InlineData("NOVAX", new[] { "FL2026A01", "FX2026D03", "PN2026C11", "CV2026B07" })]  // no antigen: every product of region 501
        public void WithoutMinsanTheVaccinesAntigenChoosesTheLots(string vaccine, string[] expected)
        {
            // An empty MINSAN code lets the vaccine's antigen choose the lots.
            Assert.Equal(expected, LotNumbers(GetLotto("", vaccine)));
        }

        [Fact]
        public void ARefusalComesBackAsTheServiceSentIt()
        {
            // The host also uses the wrong password, so the direct request and GetLotto receive
            // the same refusal.
            Settings("wrong-password");
            var request = (HttpWebRequest)WebRequest.Create(lots.BaseUrl + "getlotto_stock/json?cdMinsan=050123016&region=501");
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("lotti:wrong-password"));
            // HttpWebRequest throws WebException on a 401; its Response still holds the status and
            // the body.
            var refused = Assert.Throws<WebException>(() => request.GetResponse()).Response;
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused).StatusCode);
            string body = new StreamReader(refused.GetResponseStream()).ReadToEnd();

            // GetLotto returns the refusal body as its result instead of throwing.
            Assert.Equal(body, GetLotto("050123016", ""));
        }

        public void Dispose()
        {
            lots.Stop();
            // Restores the fixture's settings path, so later tests in the Host collection read the
            // original settings.
            Environment.SetEnvironmentVariable("HOST_SETTINGS_FILE", host.SettingsFile);
            settingsFiles.ForEach(File.Delete);
            if (Directory.Exists(logFolder))
            {
                Directory.Delete(logFolder, true);
            }
        }
    }
}
