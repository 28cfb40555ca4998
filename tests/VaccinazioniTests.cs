using System;
using System.IO;
using System.Linq;
using Beans;
using DAO.Millewin;
using Elvetia.Selrivo;
using MilleBridge.Adapter;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>FlussiCom.SendPatientImmunizations for patient 1001 (hex 31303031), on the seeded database; resets it after each test.</summary>
    [Collection("Host")]
    public class VaccinazioniTests : IDisposable
    {
        private const string Patient = "31303031";
        private const string Ok = "Nessun Errore Riscontrato";
        private readonly HostFixture host;

        public VaccinazioniTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>The host's XML for vaccination 900001 with these end markers (null leaves the value out).</summary>
        private static string Xml(string written, string check) =>
            "<lotto IDMWLOTTO=\"393030303031\"><userDefText>" +
            "<value urlTitle=\"HL7VXGE\" endMarker=\"" + written + "\"/>" +
            (check == null ? "" : "<value urlTitle=\"TERZAVAL\" endMarker=\"" + check + "\"/><value urlTitle=\"HL7VPGPZC2\" endMarker=\"" + Ok + "\"/>" +
                                  "<value urlTitle=\"HL7VSU1\" endMarker=\"Scrittura Vaccinazioni OK\"/>") +
            "</userDefText></lotto>";

        private static object Send(params object[] arguments) => HostProgram.Program.CallFlussiCom("SendPatientImmunizations", arguments);

        private static System.Collections.Generic.List<Vaccino> Vaccinations() =>
            new VaccinoAdapter(Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString()))
                .GetVaccinoByPatient("1001", null, TipoEstrazioneVaccino.Tutti);

        [Fact]
        public void VaccinazioniCommandEndsInTheSendsErrorHandling()
        {
            var printed = new StringWriter();
            TextWriter output = Console.Out;
            Console.SetOut(printed);
            string said;
            try
            {
                said = HostFixture.Dialogs("No", () => HostProgram.Program.Main(new[] { "vaccinazioni", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vaccinazione.xml"), Patient, "31", "03/11/2026", "medico", "medico" }));
            }
            finally
            {
                Console.SetOut(output);
            }

            // The bundle is built with hidden-string keys, so it has no CarePlan: the send's own catch answers 2.
            Assert.Equal("2", printed.ToString().Trim());
            Assert.Contains("Esecuzione terminata con errori", said);
            // The month's references, keyed by its first day as the window keys them, hold the build's error.
            string key = new DateTime(2026, 11, 1).ToShortDateString();
            Assert.True(new MillewinFlussiDataAccess(IdMwUser.FromIdStr("1")).GetReferences(key, IdMwPatient.FromIdStr("1001")).Data[key].IsInError);
        }

        [Fact]
        public void AnEmptyWriteMarkerAnswers2AndSendsNothing()
        {
            int resources = host.Server.Count;
            object result = null;
            string said = HostFixture.Dialogs("OK", () => result = Send(Xml("", null), Patient, "31", "03/11/2026", "medico", "medico"));

            Assert.Equal(2, result);
            Assert.Contains("Errori riscontrati in fase di scrittura.", said);
            Assert.DoesNotContain("Esecuzione terminata", said);
            Assert.Equal(resources, host.Server.Count);
        }

        [Fact]
        public void FailGoesStraightToSending()
        {
            int before = Vaccinations().Count;
            object result = null;
            string said = HostFixture.Dialogs("Yes", () => result = Send("Fail", Patient, "31", "03/11/2026", "medico", "medico"));

            // No XML is read and no follow-up offered, though every dialog says Yes; the send runs and ends in its catch.
            Assert.Equal(2, result);
            Assert.Contains("Esecuzione terminata con errori", said);
            Assert.Equal(before, Vaccinations().Count);
        }

        [Theory]
        [InlineData(Ok, "Yes", 1)]
        [InlineData(Ok, "No", 0)]
        [InlineData("Errori riscontrati", "Yes", 0)]   // a check not passed: nobody is asked
        public void AFollowUpDoseIsInsertedWhenTheUserSaysYes(string check, string answer, int added)
        {
            var before = Vaccinations();
            HostFixture.Dialogs(answer, () => Send(Xml("Scrittura Vaccinazioni OK", check), Patient, "31", "03/11/2026", "medico", "medico"));

            var inserted = Vaccinations().Where(v => !before.Any(b => b.Id == v.Id)).ToList();
            Assert.Equal(added, inserted.Count);
            // The follow-up is vaccination 900001 under a new id, with no dose, given elsewhere.
            Assert.All(inserted, v => Assert.Equal(new object[] { "INFL26", "FL2026A01", "", LuogoEsecuzioneVaccino.Altro },
                                                   new object[] { v.CodiceVaccino, v.Lotto, v.Dose, v.Luogo }));
        }

        [Theory]
        [InlineData(Patient, "03/11/2026", 2)]      // the bundle's build fails: the catch
        [InlineData(Patient, "03/01/2026", 1)]      // no data in the month: the empty patient list counts as done
        [InlineData("39393939", "03/11/2026", 2)]   // a patient the host does not know: fails before the build
        public void TheSessionIsClosedOnEveryPath(string patient, string date, int expected)
        {
            int sessions = Millewin.OpenSessions;
            object result = null;
            HostFixture.Dialogs("OK", () => result = Send(patient, "31", date, "medico", "medico"));

            Assert.Equal(expected, result);
            Assert.Equal(sessions, Millewin.OpenSessions);
        }

        public void Dispose()
        {
            HostFixture.ResetDatabase();
        }
    }
}
