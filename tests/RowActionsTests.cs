/*
 * Exercises the actions behind the icon columns of a patient's row (Elimina, guarda_xml,
 * mostra_messaggio and conferma) plus header sorting, on the month that Ricerca lists from the
 * shared FHIR server. Each test sets a patient's stored month references with SetReferences and
 * clicks a cell through FlussiWindow.Click with scripted dialog answers. It then checks the dialog
 * text, the references read back and the resources on the server. Tests that change server
 * resources save them first with host.Server.Get and restore them with Put in a finally block, so
 * later tests in the Host collection see the seeded state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>The icon columns of a patient's row, after Ricerca has listed the seeded month.</summary>
    [Collection("Host")]
    public class RowActionsTests
    {
        /// <summary>
        /// The shared fixture that xUnit injects for the Host collection. It gives access to the
        /// server and its base URL.
        /// </summary>
        private readonly HostFixture host;

        public RowActionsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void EliminaCancelsTheFlowOnTheServerAndResetsTheMonth()
        {
            // Both resources are saved before the cancel so the finally block can restore them.
            var plan = host.Server.Get("CarePlan", "cp-anna-2026-11");
            var immunization = host.Server.Get("Immunization", "imm-anna-1");
            try
            {
                using (var window = new FlussiWindow())
                {
                    // The month points at Anna's real CarePlan and is in the queue. This state is
                    // what a successful cancel is expected to clear.
                    window.SetReferences("1001", month => { month.ResourceId = "CarePlan/cp-anna-2026-11"; month.IsInQueue = true; });
                    window.Ricerca(2026, 11);

                    // Click returns the text of the dialogs it answered. Yes confirms the cancel
                    // question.
                    string said = window.Click("Elimina", window.Row("Paziente Anna"), "Yes");

                    Assert.Contains("Vuoi cancellare l'invio del paziente Paziente Anna?", said);
                    Assert.DoesNotContain("Impossibile cancellare", said);
                    Assert.Equal("cancelled", (string)host.Server.Get("CarePlan", "cp-anna-2026-11")["status"]);
                    Assert.Equal("entered-in-error", (string)host.Server.Get("Immunization", "imm-anna-1")["status"]);
                    Assert.StartsWith("urn:uuid:", window.References("1001").ResourceId);
                    Assert.False(window.References("1001").IsInQueue);
                    Assert.Equal("Annullato", window.Column(window.Patients, "Stato")[window.Row("Paziente Anna")]);
                }
            }
            finally
            {
                Put(plan);
                Put(immunization);
            }
        }

        [Fact]
        public void AFailedEliminaAsksAndOnlyYesClearsTheMonth()
        {
            using (var window = new FlussiWindow())
            {
                // The month points at a CarePlan the server does not hold, so the cancel fails and
                // a second question follows.
                window.SetReferences("1001", month => month.ResourceId = "CarePlan/cp-sconosciuto");
                window.Ricerca(2026, 11);
                int anna = window.Row("Paziente Anna");

                // The Yes confirms the cancel, and the No declines the follow-up question after
                // the failure, which leaves ResourceId unchanged.
                Assert.Contains("Impossibile cancellare l'invio del paziente", window.Click("Elimina", anna, "Yes,No"));
                Assert.Equal("CarePlan/cp-sconosciuto", window.References("1001").ResourceId);

                // The failed attempt has changed the listed flow: the list is read again first.
                window.Ricerca(2026, 11);
                // After the list is read again, a single Yes clears the month's reference to a
                // urn:uuid value. Anna's real CarePlan was never targeted and stays active.
                Assert.Contains("Impossibile cancellare l'invio del paziente", window.Click("Elimina", anna, "Yes"));
                Assert.StartsWith("urn:uuid:", window.References("1001").ResourceId);
                Assert.Equal("active", (string)host.Server.Get("CarePlan", "cp-anna-2026-11")["status"]);
            }
        }

        [Fact]
        public void EliminaStopsWhenALinkedImmunizationCannotBeRead()
        {
            JObject plan = host.Server.Get("CarePlan", "cp-anna-2026-11");
            // The change is made on a deep copy, so the saved plan can be put back unchanged in
            // the finally block.
            JObject changed = (JObject)plan.DeepClone();
            // The first activity's outcome now points at an Immunization that does not exist,
            // which makes the cancel stop before it changes anything.
            changed["activity"][0]["outcomeReference"][0]["reference"] = "Immunization/imm-nessuno";
            Put(changed);
            try
            {
                using (var window = new FlussiWindow())
                {
                    window.SetReferences("1001", month => month.ResourceId = "CarePlan/cp-anna-2026-11");
                    window.Ricerca(2026, 11);

                    Assert.Contains("Impossibile cancellare l'invio del paziente", window.Click("Elimina", window.Row("Paziente Anna"), "Yes,No"));
                    Assert.Equal("active", (string)host.Server.Get("CarePlan", "cp-anna-2026-11")["status"]);
                    Assert.Equal("CarePlan/cp-anna-2026-11", window.References("1001").ResourceId);
                }
            }
            finally
            {
                Put(plan);
            }
        }

        [Fact]
        public void EliminaAgainAfterAFailedOneAsksAgain()
        {
            using (var window = new FlussiWindow())
            {
                window.SetReferences("1001", month => month.ResourceId = "CarePlan/cp-sconosciuto");
                window.Ricerca(2026, 11);
                int anna = window.Row("Paziente Anna");

                Assert.Contains("Impossibile cancellare l'invio del paziente", window.Click("Elimina", anna, "Yes,No"));
                // A second Elimina on the same row asks again, and Yes to both questions clears
                // the reference.
                Assert.Contains("Impossibile cancellare l'invio del paziente", window.Click("Elimina", anna, "Yes,Yes"));
                Assert.StartsWith("urn:uuid:", window.References("1001").ResourceId);
            }
        }

        /// <summary>Puts a resource back on the shared server as it was.</summary>
        private void Put(JObject resource)
        {
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/fhir+json";
                // A PUT to the type/id address updates the resource at that id. UploadString
                // throws a WebException on an error status, which fails the test.
                web.UploadString(host.BaseUrl + resource["resourceType"] + "/" + resource["id"], "PUT", resource.ToString());
            }
        }

        /// <summary>Clicks the XML column and returns the text of the window it opens, closed again once read.</summary>
        private static string ShownXml(FlussiWindow window, int row)
        {
            string text = null;
            // The Windows Forms timer ticks on the UI thread's message loop. This lets the XML
            // window be read and closed even while Click waits for it.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The XML window is taken to be any open form, other than the main one, that holds
                // a TextBox. Single throws if that form has more than one TextBox.
                Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != window.Form && f.Controls.OfType<TextBox>().Any());
                if (shown != null)
                {
                    timer.Stop();
                    text = shown.Controls.OfType<TextBox>().Single().Text;
                    shown.Close();
                }
            };
            timer.Start();
            window.Click("guarda_xml", row, "OK");
            // If no such window ever appeared, the returned text stays null.
            timer.Dispose();
            return text;
        }

        [Fact]
        public void TheXmlOfARowInErrorIsTheStoredValueOtherwiseItsFlow()
        {
            using (var window = new FlussiWindow())
            {
                const string stored = "<esito><errore codice=\"E01\">Dato mancante</errore></esito>";
                window.SetReferences("1001", month => { month.IsInError = true; month.ErrorValueBase64 = stored; });
                window.Ricerca(2026, 11);

                // Anna's stored error value is shown as XDocument formats it. Bruno has no stored
                // error, so his flow is shown with its CarePlan id.
                Assert.Equal(XDocument.Parse(stored).ToString(), ShownXml(window, window.Row("Paziente Anna")));
                Assert.Contains("<id value=\"cp-bruno-2026-11\"", ShownXml(window, window.Row("Paziente Bruno")));
            }
        }

        [Fact]
        public void AHeaderClickSortsByItsColumnAscendingThenDescending()
        {
            using (var window = new FlussiWindow())
            {
                window.Ricerca(2026, 11);
                List<string> codes = window.Column(window.Patients, "CodiceFiscale"), names = window.Column(window.Patients, "Nome");

                // The expected orders come from values read before sorting. The first header click
                // sorts ascending, and a second click on the same column sorts descending.
                Assert.Equal(codes.OrderBy(c => c), SortBy(window, "CodiceFiscale"));
                Assert.Equal(names.OrderBy(n => n), SortBy(window, "Nome"));
                Assert.Equal(names.OrderByDescending(n => n), SortBy(window, "Nome"));
            }
        }

        /// <summary>Clicks the column's header and returns the column as sorted.</summary>
        private static List<string> SortBy(FlussiWindow window, string column)
        {
            // The header click is simulated by calling SortGridByHeader by reflection, with row
            // index -1 and a single left click.
            HostFixture.Call(window.Form, "SortGridByHeader", window.Patients,
                new DataGridViewCellMouseEventArgs(window.Patients.Columns[column].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            Application.DoEvents();
            return window.Column(window.Patients, column);
        }

        [Fact]
        public void TheMessageColumnShowsTheStoredMessageHeader()
        {
            using (var window = new FlussiWindow())
            {
                window.SetReferences("1002", month => month.MessageHeader = "MessageHeader/77");
                window.Ricerca(2026, 11);

                // Bruno's month has a MessageHeader set, so the message column's dialog names both
                // his CarePlan id and that header.
                string said = window.Click("mostra_messaggio", window.Row("Paziente Bruno"), "OK");

                Assert.Contains("cp-bruno-2026-11", said);
                Assert.Contains("MessageHeader/77", said);
            }
        }

        [Fact]
        public void TheInvalidateColumnAsksAndMarksTheResourceIdOnlyWithTheConfirmBoxTicked()
        {
            using (var window = new FlussiWindow())
            {
                window.SetReferences("1003", month => month.ResourceId = "CarePlan/cp-carla-2026-11");
                window.Ricerca(2026, 11);
                int carla = window.Row("Verdi Carla");

                // While confirmCheck is unticked, the click says nothing and leaves ResourceId as
                // it was.
                Assert.Equal("", window.Click("conferma", carla, "Yes"));
                Assert.Equal("CarePlan/cp-carla-2026-11", window.References("1003").ResourceId);

                HostFixture.Field<CheckBox>(window.Form, "confirmCheck").Checked = true;
                // Once the box is ticked, the click asks for confirmation, and Yes sets ResourceId
                // to invalida.
                Assert.Contains("Sei sicuro di voler invalidare il flusso?", window.Click("conferma", carla, "Yes"));
                Assert.Equal("invalida", window.References("1003").ResourceId);
            }
        }
    }
}
