/*
 * Drives the flows window through its Ricerca search on the shared host and checks what its two
 * grids show: the month's patients, with name, state, fiscal code and patient type, and the
 * activities of the selected row. Each test opens its own FlussiWindow in a using block. The later
 * tests do not use the server. Rows puts hand-built Bundles from Flow into the form's private
 * bundles field and calls RefreshPatients by reflection, so ordering, patient type and the to-send
 * rule are checked on chosen inputs. The Host collection keeps these tests from running in
 * parallel with the other classes in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hl7.Fhir.Model;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>Ricerca: the month's flows from the regional server, and a row's activities.</summary>
    [Collection("Host")]
    public class RicercaTests
    {
        [Fact]
        public void RicercaListsTheMonthsFlowsAndSelectingARowListsItsActivities()
        {
            using (var window = new FlussiWindow())
            {
                // Ricerca returns the text the search showed to the user. For November 2026 it
                // must show nothing.
                Assert.Equal("", window.Ricerca(2026, 11));

                // The columns are compared position by position, so these checks also fix the row
                // order: Da Inviare, then Pubblicato, then Annullato.
                Assert.Equal(new[] { "Paziente Bruno", "Paziente Anna", "Verdi Carla" }, window.Column(window.Patients, "Nome"));
                Assert.Equal(new[] { "Da Inviare", "Pubblicato", "Annullato" }, window.Column(window.Patients, "Stato"));
                Assert.Equal(new[] { "TSTPZB85A41L736C", "TSTPZA80A01L736B", "TSTCRL90C45L736D" }, window.Column(window.Patients, "CodiceFiscale"));
                // Every row's type is Altro, the same value as the Attivo with SSN case of
                // PatientTypeFollowsRevocationThenAgreement.
                Assert.All(window.Column(window.Patients, "TipoPaz"), t => Assert.Equal("Altro", t));
                // The progress group must be hidden again once the search has finished.
                Assert.False(HostFixture.Field<GroupBox>(window.Form, "progressGroup").Visible);

                // Moving CurrentCell selects Anna's row. DoEvents processes pending messages so
                // that work started by the selection finishes before the activities grid is read.
                window.Patients.CurrentCell = window.Patients["Nome", window.Row("Paziente Anna")];
                Application.DoEvents();
                List<string> dates = window.Column(window.Activities, "Data");
                Assert.Equal(3, dates.Count);
                // Only the date part is matched, because the text after the date in each Data cell
                // is not fixed by this test.
                Assert.Contains(dates, d => d.StartsWith("02/11/2026 "));
                Assert.Contains(dates, d => d.StartsWith("09/11/2026 "));
                // The Tipo column holds the activity's code, and Motivazi holds a reason text.
                Assert.Contains("702870007", window.Column(window.Activities, "Tipo"));
                Assert.Contains("Ipertensione essenziale", window.Column(window.Activities, "Motivazi"));
            }
        }

        [Fact]
        public void AMonthWithNoFlowSaysNoPatientFound()
        {
            using (var window = new FlussiWindow())
            {
                // December 2026 has no flow. The search says no patient was found, the binding
                // source behind the grid stays empty and the progress group is hidden.
                Assert.Contains("Nessun utente trovato", window.Ricerca(2026, 12));
                Assert.Empty(HostFixture.Field<BindingSource>(window.Form, "bindingSource"));
                Assert.False(HostFixture.Field<GroupBox>(window.Form, "progressGroup").Visible);
            }
        }

        [Fact]
        public void AnIdInTheBoxReadsThatOneCarePlan()
        {
            using (var window = new FlussiWindow())
            {
                // With confirmCheck ticked and a CarePlan id in the filter box, the search reads
                // that single plan, so only Carla's row is listed.
                HostFixture.Field<CheckBox>(window.Form, "confirmCheck").Checked = true;
                HostFixture.Field<TextBox>(window.Form, "filterTextBox").Text = "cp-carla-2026-11";
                Assert.Equal("", window.Ricerca(2026, 11));
                Assert.Equal(new[] { "Verdi Carla" }, window.Column(window.Patients, "Nome"));
            }
        }

        [Fact]
        public void AnIdTheServerDoesNotHoldEndsInAnErrorMessage()
        {
            using (var window = new FlussiWindow())
            {
                HostFixture.Field<CheckBox>(window.Form, "confirmCheck").Checked = true;
                HostFixture.Field<TextBox>(window.Form, "filterTextBox").Text = "cp-nessuno";
                // An id the server does not hold ends in the flows search error, and the progress
                // group is still hidden afterwards.
                Assert.Contains("Errore nella ricerca dei flussi", window.Ricerca(2026, 11));
                Assert.False(HostFixture.Field<GroupBox>(window.Form, "progressGroup").Visible);
            }
        }

        [Fact]
        public void APeriodLoadFillsTheGridsOnTheWindowsThread()
        {
            using (var window = new FlussiWindow())
            {
                // The current context and the cross-thread flag are saved so the finally block can
                // restore them for later tests.
                SynchronizationContext before = SynchronizationContext.Current;
                bool check = Control.CheckForIllegalCrossThreadCalls;
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // With the check on, a control touched from a thread other than its own throws.
                // The test then expects three rows and an empty console.
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    HostFixture.Field<DateTimePicker>(window.Form, "monthPicker").Value = new DateTime(2026, 11, 15);
                    // RunPeriodLoadAsync is private and takes the month's first day as a short
                    // date string plus a token.
                    var load = (System.Threading.Tasks.Task)HostFixture.Call(window.Form, "RunPeriodLoadAsync", new DateTime(2026, 11, 1).ToShortDateString(), CancellationToken.None);
                    // The returned Task is pumped with DoEvents, because continuations posted to
                    // the Windows Forms context only run while messages are processed.
                    while (!load.IsCompleted)
                    {
                        Application.DoEvents();
                    }
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = check;
                    SynchronizationContext.SetSynchronizationContext(before);
                }
                Assert.Equal("", HostFixture.Field<RichTextBox>(window.Form, "consoleRichTextBox").Text);
                Assert.Equal(3, window.Patients.Rows.Count);
            }
        }

        [Fact]
        public void RicercaLinksAPatientNotYetLinkedAndSqlReaderReadsTheLink()
        {
            using (var window = new FlussiWindow())
            {
                // Removing patient 1003's link row makes the search create it again. SqlReader
                // then reads back the id and the system code written for it.
                FlussiWindow.Sql("DELETE FROM milleware_pazienti WHERE cod_paziente = 1003");
                window.Ricerca(2026, 11);
                Assert.True(HostFixture.Field<bool>(window.Form, "dataLoaded"));

                using (var reader = window.Form.SqlReader("SELECT id_mw, cod_sistema FROM milleware_pazienti WHERE cod_paziente = 1003"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("1003", reader[0]);
                    Assert.Equal("RV050001003", reader[1]);
                }
            }
        }

        /// <summary>A flow as the program builds it: its CarePlan's subject carries the local patient id.</summary>
        private static Bundle Flow(string patientId, CarePlan.CarePlanStatus status, string id, string activityReference = "Immunization/1")
        {
            // Builds a one-entry Bundle whose CarePlan has a single activity, with the given
            // reference and a SNOMED code. A null id leaves the CarePlan without an id, which the
            // to-send rule checks.
            var carePlan = new CarePlan
            {
                Id = id,
                Status = status,
                Subject = new ResourceReference { Reference = "Patient/" + patientId },
                Activity = { new CarePlan.ActivityComponent { Reference = new ResourceReference { Reference = activityReference },
                    Detail = new CarePlan.DetailComponent { Code = new CodeableConcept("http://snomed.info/sct", "702870007") } } }
            };
            // Besides the Reference text, the subject reference also gets the plain patient id as
            // an annotation.
            carePlan.Subject.AddAnnotation(patientId);
            return new Bundle { Entry = { new Bundle.EntryComponent { FullUrl = "CarePlan/" + id, Resource = carePlan } } };
        }

        private static List<Dictionary<string, string>> Rows(FlussiWindow window, params Bundle[] flows)
        {
            // Replaces the form's private bundles list with these flows. The server is never
            // called.
            typeof(Elvetia.Selrivo.frmFlussi).GetField("bundles", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window.Form, flows.ToList());
            HostFixture.Field<DateTimePicker>(window.Form, "monthPicker").Value = new DateTime(2026, 11, 15);
            // Dialogs answers OK to any dialog, and refreshing these flows must show no text. The
            // month is set first to November 2026.
            Assert.Equal("", HostFixture.Dialogs("OK", () => HostFixture.Call(window.Form, "RefreshPatients")));
            // Each grid row becomes a map from column name to text. Convert.ToString turns a null
            // value into an empty string.
            return window.Patients.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().ToDictionary(c => c.OwningColumn.Name, c => Convert.ToString(c.Value))).ToList();
        }

        [Fact]
        public void RowsInErrorComeFirstThenThoseToSendThenByName()
        {
            using (var window = new FlussiWindow())
            {
                // Patient 1003 is in error, so Carla comes first with the error text and
                // Flag_Scartato True. Bruno's flow has no id and is Da Inviare, so he comes before
                // Anna, whose Pubblicato flow has an id and only an Immunization activity.
                window.SetReferences("1003", month => month.IsInError = true);
                var rows = Rows(window,
                    Flow("1001", CarePlan.CarePlanStatus.Active, "cp-1"),
                    Flow("1003", CarePlan.CarePlanStatus.Active, "cp-3"),
                    Flow("1002", CarePlan.CarePlanStatus.Active, null));

                Assert.Equal(new[] { "Verdi Carla", "Paziente Bruno", "Paziente Anna" }, rows.Select(r => r["Nome"]));
                Assert.Equal(new[] { "Da Inviare", "Da Inviare", "Pubblicato" }, rows.Select(r => r["Stato"]));
                Assert.Equal(new[] { "Errore nell'invio del documento", "", "" }, rows.Select(r => r["Errore"]));
                Assert.Equal(new[] { "True", "False", "False" }, rows.Select(r => r["Flag_Scartato"]));
            }
        }

        [Theory]
        [InlineData("Attivo", "SSN", "Altro")]
        [InlineData("Revocato", "SSN", "Revocato")]
        [InlineData("NonValido", "SSN", "Non Valido")]
        [InlineData("Revocato", "MMG", "MMG")]
        [InlineData("NonValido", "PLS", "PLS")]
        public void PatientTypeFollowsRevocationThenAgreement(string revoca, string convenzione, string tipo)
        {
            using (var window = new FlussiWindow())
            {
                // Patient 1002's revocation state and agreement are rewritten before Rows reads
                // the patient. An MMG or PLS agreement wins over Revocato or NonValido.
                FlussiWindow.Sql("UPDATE pazienti SET stato_revoca = '" + revoca + "', convenzione = '" + convenzione + "' WHERE id = 1002");
                Assert.Equal(tipo, Rows(window, Flow("1002", CarePlan.CarePlanStatus.Active, "cp-2")).Single()["TipoPaz"]);
            }
        }

        [Theory]
        [InlineData(CarePlan.CarePlanStatus.Active, null, "Immunization/1", "Da Inviare")]
        [InlineData(CarePlan.CarePlanStatus.Active, "cp-2", "DocumentReference/1", "Da Inviare")]
        [InlineData(CarePlan.CarePlanStatus.Active, "cp-2", "Immunization/1", "Pubblicato")]
        [InlineData(CarePlan.CarePlanStatus.Completed, null, "DocumentReference/1", "Pubblicato")]
        public void ACarePlanIsToSendWithoutIdOrWithADocumentUnlessCompleted(CarePlan.CarePlanStatus status, string id, string reference, string stato)
        {
            using (var window = new FlussiWindow())
            {
                // Traced cases: no id is Da Inviare; an id with a DocumentReference activity is
                // still Da Inviare; an id with only an Immunization is Pubblicato; Completed is
                // Pubblicato even with no id and a DocumentReference.
                Assert.Equal(stato, Rows(window, Flow("1002", status, id, reference)).Single()["Stato"]);
            }
        }
    }
}
