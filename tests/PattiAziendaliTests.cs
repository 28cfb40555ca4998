/*
 * Drives the month's company-agreement flow through frmFlussi and through the Flussi and
 * MillewinPattiAziendaliDataAccess objects behind it. Tests write encrypted .flussi files into the
 * host's feed folder, then either open the form on its second tab or call the data access and
 * Flussi directly. They reach private members through HostFixture.Field and HostFixture.Call, and
 * answer message boxes through HostFixture.Dialogs. Month and Key name the month whose references
 * are stored and read back. The constructor creates the feed folder and Dispose deletes it and
 * resets the database, so files and stored references never carry over from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Beans;
using Clinical;
using Elvetia.Selrivo;
using FlussiAcnVeneto.tools;
using Hl7.Fhir.Model;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>
    /// The month's company agreements: the practitioner's .flussi files read, the month's Observations of the regional
    /// server listed on the second tab, and Invia.
    /// </summary>
    [Collection("Host")]
    public class PattiAziendaliTests : IDisposable
    {
        /// <summary>
        /// Practitioner id used in the file names and expected back as the subject of the
        /// Observations that are read.
        /// </summary>
        private const string Practitioner = "TSTMDC70A01L736A";
        private static readonly DateTime Month = new DateTime(2026, 11, 1);
        /// <summary>
        /// The month's key in the stored references; ToShortDateString follows the current culture.
        /// </summary>
        private static readonly string Key = Month.ToShortDateString();
        /// <summary>
        /// Read once; every file a test writes carries this same text.
        /// </summary>
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "flussi", "patti-aziendali-2026-11.xml"));

        private readonly HostFixture host;

        public PattiAziendaliTests(HostFixture host)
        {
            this.host = host;
            // Created for each test, because Dispose deletes it recursively.
            Directory.CreateDirectory(TableTags.K.FlussiAlimentateFolder);
        }

        public void Dispose()
        {
            Directory.Delete(TableTags.K.FlussiAlimentateFolder, true);
            // Resets the fixture's database so that one test's stored references never reach the
            // next test.
            HostFixture.ResetDatabase();
        }

        /// <summary>A .flussi file as the host feeds it: the preamble and the text, RC4-encrypted with key.</summary>
        private static void WriteFlussi(string name, string key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(TableTags.K.FlussiXmlPreamble + Sample);
            // RC4 is symmetric, so running it over the plain bytes with the key produces the
            // encrypted content, which a reader recovers with the same key.
            File.WriteAllBytes(Path.Combine(TableTags.K.FlussiAlimentateFolder, name), RC4.Decrypt(Encoding.UTF8.GetBytes(key), plain));
        }

        private static frmFlussi OpenOnAgreements()
        {
            frmFlussi form = null;
            // Any message box the constructor raises is answered OK, so building the form does not
            // block the test.
            HostFixture.Dialogs("OK", () => form = new frmFlussi(HostFixture.Login()));
            HostFixture.Field<TabControl>(form, "tabControl").SelectedIndex = 1;
            // Any day inside the month selects that month; every row expected later is dated the
            // first of the month.
            HostFixture.Field<DateTimePicker>(form, "monthPicker").Value = new DateTime(2026, 11, 14);
            return form;
        }

        private static string ClickCell(frmFlussi form, string column)
        {
            var grid = HostFixture.Field<DataGridView>(form, "observationsGrid");
            // CurrentCell is set first, so the handler sees the clicked cell through the grid as
            // well as through the event args (column index, row 0).
            grid.CurrentCell = grid.Rows[0].Cells[column];
            // Returns the text of any message box the click handler shows, or an empty string when
            // none appears.
            return HostFixture.Dialogs("OK", () => HostFixture.Call(form, "OnObservationCellClick", grid, new DataGridViewCellEventArgs(grid.Columns[column].Index, 0)));
        }

        [Fact]
        public void Job_RicercaListsTheMonthsAgreements_InviaReadsTheFileAndStopsAtTheHiddenHeaderKey()
        {
            // Encrypted with the host's own key, so the file decrypts.
            WriteFlussi("PAZ_" + Practitioner + "_0_202611_DEFINITIVO_1.flussi", TableTags.K.SicurezzaSanitariaRCKey);
            frmFlussi form = OpenOnAgreements();
            var grid = HostFixture.Field<DataGridView>(form, "observationsGrid");

            // Runs the search with an empty filter; no message box is expected.
            string said = HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnConferma_Click", null, EventArgs.Empty));
            Assert.Equal("", said);
            // Flattens each row into its formatted cells in a fixed column order joined by ';', so
            // a single string compares id, status, date, code, description, category, value and
            // comment.
            var rows = grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(";", new[] { "Id", "error", "Data", "Codice", "Descrizione", "Categoria", "Valore", "Commento" }.Select(c => r.Cells[c].FormattedValue))).ToList();
            Assert.Equal(new[]
            {
                "patti-PA01-202611;Pubblicato;01/11/2026;PA01;Diabetici con emoglobina glicata nell'anno;Patti aziendali;64;",
                "patti-PA02-202611;Da Inviare;01/11/2026;PA02;Vaccinati antinfluenzale over 65;Patti aziendali;42 / 60;",
                "patti-PA03-202611;Errore;01/11/2026;PA03;Spirometrie nei pazienti BPCO;Patti aziendali;12;Valore fuori dalla soglia concordata"
            }, rows);
            // The month's cancelled agreement gets no row but turns Invia on.
            Assert.True(HostFixture.Field<Button>(form, "actionButton").Enabled);

            // The visualizza column reports when the document was uploaded.
            Assert.Contains("Document HTML uploaded on ", ClickCell(form, "visualizza"));
            // Row 0 is not in error, so info_err shows nothing.
            Assert.Equal("", ClickCell(form, "info_err"));
            string xml = null;
            // The xml column opens a modal window holding a TextBox. This WinForms timer keeps
            // ticking inside that modal's message loop, checks every 100 ms for a form with a
            // TextBox, copies its text and closes it, which lets ClickCell return.
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.OfType<TextBox>().Any());
                if (shown == null) return;
                closer.Stop();
                xml = shown.Controls.OfType<TextBox>().First().Text;
                shown.Close();
            };
            closer.Start();
            ClickCell(form, "xml");
            Assert.Contains("<id value=\"patti-PA03-202611\" />", xml);

            // Invia reads the file, resolves the ids on the server, builds the Observations and stops at the header's key.
            said = HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnInvio_Click", null, EventArgs.Empty));
            // The error names the missing dictionary key; the expected key text is produced at run
            // time by StringLookup.
            Assert.Contains("Errore nell'invio dei flussi: The given key '" + StringLookup.StringDecoder.Decode(-1909248106 >> 1 ^ -954603565) + "'", said);
            // Only PA01 and PA02 end up in the month's stored ids after the failed send.
            var stored = HostFixture.Field<MillewinPattiAziendaliDataAccess>(form, "agreementDataAccess").GetReferences(Key, null).Data[Key].PattiAziendali;
            Assert.Equal(new Dictionary<string, string> { { "PA01", "patti-PA01-202611" }, { "PA02", "patti-PA02-202611" } }, stored);
            // The failed send leaves all three grid rows in place.
            Assert.Equal(3, grid.Rows.Count);
            form.Dispose();
        }

        [Fact]
        public void Ricerca_WithATypedId_ListsThatObservationAlone()
        {
            frmFlussi form = OpenOnAgreements();
            // A typed id narrows the search to that one Observation.
            HostFixture.Field<TextBox>(form, "filterTextBox").Text = "patti-PA02-202611";

            string said = HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnConferma_Click", null, EventArgs.Empty));

            Assert.Equal("", said);
            var grid = HostFixture.Field<DataGridView>(form, "observationsGrid");
            Assert.Equal(new[] { "patti-PA02-202611" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Id"].Value));
            form.Dispose();
        }

        [Fact]
        public void LoadData_ReadsOnlyThePractitionersFileOfTheMonth_SkipsOneThatDoesNotDecrypt()
        {
            string key = TableTags.K.SicurezzaSanitariaRCKey;
            WriteFlussi("PAZ_" + Practitioner + "_0_202611_DEFINITIVO_1.flussi", key);
            // Encrypted with a different key, so it does not decrypt and is skipped without
            // failing the load.
            WriteFlussi("PAZ_" + Practitioner + "_0_202611_DEFINITIVO_2.flussi", key + "-other");
            // Another month and, below, another practitioner: both files must be ignored.
            WriteFlussi("PAZ_" + Practitioner + "_0_202610_DEFINITIVO_1.flussi", key);
            WriteFlussi("PAZ_PDTGLI75B41L736E_0_202611_DEFINITIVO_1.flussi", key);
            var data = new MillewinPattiAziendaliDataAccess(HostFixture.Login().User.IdMw);

            // The range runs from the month's first day to its last day.
            data.LoadData(new IdMwPatient(), Month, Month.AddMonths(1).AddDays(-1));

            var read = (List<BundleEntryObservation>)data.GetData(myDataTypes.PattiAziendali);
            // Only the first file's agreements are read, each with the HTTP method it carries.
            Assert.Equal(new[] { "PA01 POST", "PA02 PUT", "PA04 POST" }, read.Select(o => o.Code.Coding[0].Code + " " + o.GetHttpMethod()));
            Assert.Equal(Practitioner, read[0].Subject.Identifier.Value);
        }

        [Fact]
        public void ResolveResourceIds_PrefersTheStoredIds_ThenTheServersThenANewOne()
        {
            var user = HostFixture.Login().User;
            var data = new MillewinPattiAziendaliDataAccess(user.IdMw);
            var flussi = new Flussi(user.IdMw, host.BaseUrl, new Settings(), data, Convert.ToBase64String(Encoding.UTF8.GetBytes("<assertion/>")), log4net.LogManager.GetLogger(typeof(PattiAziendaliTests)));
            flussi.LoadData(null, Month, null);
            JsonReference references = data.GetReferences(Key, null);
            // Puts a stored id for PA01 into the month's references before resolving.
            references.Data[Key].PattiAziendali = new Dictionary<string, string> { { "PA01", "Observation/stored-PA01" } };
            var list = new[] { "PA01", "PA02", "PA09" }.Select(code => new BundleEntryObservation { Code = new CodeableConcept { Coding = new List<Coding> { new Coding { Code = code } } } }).ToList();

            // Resolves each code in order: the stored id first, then the server's id for that code
            // and month, and otherwise a new id starting with PATTI.
            HostFixture.Call(flussi, "ResolveResourceIds", list, references);

            Assert.Equal("Observation/stored-PA01", list[0].Id);
            Assert.Equal("patti-PA02-202611", list[1].Id);
            Assert.StartsWith("PATTI", list[2].Id);
            // An id resolved from the server is written back into the month's references.
            Assert.Equal("patti-PA02-202611", data.GetReferences(Key, null).Data[Key].PattiAziendali["PA02"]);
        }

        /// <summary>
        /// Builds a Flussi and its data access for the month, with a minimal base64-encoded
        /// assertion and loaded data.
        /// </summary>
        private Flussi Agreements(out MillewinPattiAziendaliDataAccess data)
        {
            var user = HostFixture.Login().User;
            data = new MillewinPattiAziendaliDataAccess(user.IdMw);
            var flussi = new Flussi(user.IdMw, host.BaseUrl, new Settings(), data, Convert.ToBase64String(Encoding.UTF8.GetBytes("<assertion/>")), log4net.LogManager.GetLogger(typeof(PattiAziendaliTests)));
            flussi.LoadData(null, Month, null);
            return flussi;
        }

        [Theory]
        [InlineData("Observation/stored-PA01", "stored-PA01")]
        [InlineData("patti-PA02-202611", "patti-PA02-202611")]
        public void BuildObservation_KeepsTheIdOfAnAgreementResolvedToAStoredOrServerObservation(string resolved, string id)
        {
            var flussi = Agreements(out _);
            var agreement = new BundleEntryObservation { Id = resolved, Code = new CodeableConcept { Coding = new List<Coding> { new Coding { Code = "PA01" } } } };

            // A stored id keeps its "Observation/" prefix, while the built Observation takes only
            // the part after it; a server id is used as it is.
            var built = (Observation)HostFixture.Call(flussi, "BuildObservation", new Dictionary<string, object> { { "Author", "Practitioner/pr-medico" }, { "FhirObservation", agreement } });

            Assert.Equal(id, built.Id);
        }

        [Theory]
        [InlineData(false, "Diabetici:66:%")]
        [InlineData(true, "Diabetici:45:60:")]
        public void AddCompanyAgreementActivities_WritesTheValueOfAQuantityOrOfAnAgreementOverAPeriod(bool ratioOverPeriod, string description)
        {
            var flussi = Agreements(out var data);
            var agreement = new BundleEntryObservation
            {
                Subject = new ResourceReference { Reference = "1001" },
                Code = new CodeableConcept { Coding = new List<Coding> { new Coding { Code = "PA01", Display = "Diabetici" } } },
                Value = ratioOverPeriod ? new Ratio { Numerator = new Quantity(45, ""), Denominator = new Quantity(60, "") } : (Element)new Quantity(66, "%"),
                Effective = ratioOverPeriod ? new Period { Start = "2026-11-01", End = "2026-11-30" } : null
            };
            ((List<BundleEntryObservation>)data.GetData(myDataTypes.PattiAziendali)).Add(agreement);
            var care = new CarePlan();

            HostFixture.Call(flussi, "AddCompanyAgreementActivities", IdMwPatient.FromIdStr("1001"), care, data.GetReferences(Key, null));

            // The description joins display, value and unit with ':': "Diabetici:66:%" for the
            // Quantity, and "Diabetici:45:60:" for the Ratio, which gives numerator, then
            // denominator, then an empty unit.
            Assert.Equal(description, care.Activity.Single().Detail.Description);
        }

        [Fact]
        public void InviaPattiAziendali_AnOutcomeWithoutDuplicateMarksTheMonthInError()
        {
            WriteFlussi("PAZ_" + Practitioner + "_0_202611_DEFINITIVO_1.flussi", TableTags.K.SicurezzaSanitariaRCKey);
            frmFlussi form = OpenOnAgreements();
            var flussi = HostFixture.Field<Flussi>(form, "observationFlussi");
            var data = HostFixture.Field<MillewinPattiAziendaliDataAccess>(form, "agreementDataAccess");
            flussi.LoadData(null, Month, null);
            // The server refuses an update that names no resource.
            var refused = new Bundle { Type = Bundle.BundleType.Transaction };
            refused.Entry.Add(new Bundle.EntryComponent { Resource = new Observation(), Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = "Observation" } });

            // The outcome has no Duplicate issue, so the month and every agreement read are marked
            // in error with the server's message.
            flussi.fhirService.InviaPattiAziendali(refused, data.GetPractitioner().IdMw, Key, data);

            JsonMonthReference month = data.GetReferences(Key, null).Data[Key];
            Assert.True(month.IsInError);
            Assert.Contains("unsupported request PUT Observation", month.ErrorDescription);
            Assert.All((List<BundleEntryObservation>)data.GetData(myDataTypes.PattiAziendali), o => Assert.True(o.GetIsInError()));
            // A new search shows every row flagged InErrore, and info_err shows the server's
            // message.
            HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnConferma_Click", null, EventArgs.Empty));
            Assert.All(HostFixture.Field<DataGridView>(form, "observationsGrid").Rows.Cast<DataGridViewRow>(), r => Assert.True((bool)r.Cells["InErrore"].Value));
            Assert.Contains("unsupported request PUT Observation", ClickCell(form, "info_err"));
            form.Dispose();
        }

        [Theory]
        [InlineData(ObservationStatus.Final, "PA01", true)]
        [InlineData(ObservationStatus.Registered, "PA01", false)]
        [InlineData(ObservationStatus.Final, null, false)]
        public void IsFinalWithSameCode_MatchesAFinalObservationOfTheSameCode(ObservationStatus status, string code, bool matches)
        {
            // ClinicalItemHolder is private and nested, so it is reached by reflection; the true
            // argument allows its non-public constructor.
            Type holder = typeof(Flussi).GetNestedType("ClinicalItemHolder", BindingFlags.NonPublic);
            object item = Activator.CreateInstance(holder, true);
            holder.GetField("ClinicalItem").SetValue(item, new BundleEntryObservation { Code = new CodeableConcept { Coding = new List<Coding> { new Coding { Code = "PA01" } } } });
            // Without a code, the observation's concept holds only its text.
            var observation = new Observation { Status = status, Code = new CodeableConcept { Text = "Patto", Coding = code == null ? new List<Coding>() : new List<Coding> { new Coding { Code = code } } } };
            // Only a final Observation with coding PA01 matches; a registered status or an empty
            // coding list gives false.
            Assert.Equal(matches, (bool)HostFixture.Call(item, "IsFinalWithSameCode", new Bundle.EntryComponent { Resource = observation }));
        }

        [Fact]
        public void ProcessBundleResponse_KeepsThePractitionerTheServerCreated()
        {
            WriteFlussi("PAZ_" + Practitioner + "_0_202611_DEFINITIVO_1.flussi", TableTags.K.SicurezzaSanitariaRCKey);
            var data = new MillewinPattiAziendaliDataAccess(HostFixture.Login().User.IdMw);
            data.LoadData(new IdMwPatient(), Month, Month.AddMonths(1).AddDays(-1));
            var response = new Bundle { Type = Bundle.BundleType.TransactionResponse };
            // The locations carry version history; the stored references keep only type/id.
            foreach (string location in new[] { "MessageHeader/mh-5/_history/1", "Practitioner/77/_history/1" })
                response.Entry.Add(new Bundle.EntryComponent { Response = new Bundle.ResponseComponent { Location = location } });

            // Practitioner/77 is stored at the root of the references, and the MessageHeader is
            // stored under the month.
            data.ProcessBundleResponse(null, response, null, Key, "", null);

            Assert.Equal("Practitioner/77", data.GetReferences(Key, null).PractitionerResource);
            Assert.Equal("MessageHeader/mh-5", data.GetReferences(Key, null).Data[Key].MessageHeader);
        }

        [Fact]
        public void ProcessOperationOutcomeResponse_ADuplicateIsAccepted()
        {
            var data = new MillewinPattiAziendaliDataAccess(HostFixture.Login().User.IdMw);
            data.LoadData(new IdMwPatient(), Month, Month.AddMonths(1).AddDays(-1));
            JsonReference references = data.GetReferences(Key, null);
            // The month starts in error and is stored through SetReferences, so the outcome has to
            // clear the flag.
            references.Data[Key].IsInError = true;
            data.SetReferences(null, references);
            var duplicate = new OperationOutcome();
            // The Duplicate issue locates the Observation already stored and the MessageHeader.
            duplicate.Issue.Add(new OperationOutcome.IssueComponent { Code = OperationOutcome.IssueType.Duplicate, Location = new List<string> { "Observation/patti-PA01-202611", "MessageHeader/mh-77" } });

            // A duplicate clears the month's error flag and keeps the MessageHeader location from
            // the issue.
            data.ProcessOperationOutcomeResponse(duplicate, null, Key);

            JsonMonthReference month = data.GetReferences(Key, null).Data[Key];
            Assert.False(month.IsInError);
            Assert.Equal("MessageHeader/mh-77", month.MessageHeader);
        }
    }
}
