using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>The icon columns of a patient's row, after Ricerca has listed the seeded month.</summary>
    [Collection("Host")]
    public class RowActionsTests
    {
        private readonly HostFixture host;

        public RowActionsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void EliminaAsksThenEndsInTheLoggedErrorWhenTheListedFlowHoldsNoImmunization()
        {
            using (var window = new FlussiWindow())
            {
                window.Ricerca(2026, 11);
                window.SetReferences("1001", month => month.ResourceId = "CarePlan/cp-anna-2026-11");

                string said = window.Click("Elimina", window.Row("Paziente Anna"), "Yes");

                Assert.Contains("Vuoi cancellare l'invio del paziente Paziente Anna?", said);
                Assert.True(window.Logged("NullReferenceException"));
                Assert.Equal("active", (string)host.Server.Get("CarePlan", "cp-anna-2026-11")["status"]);
                Assert.Equal("CarePlan/cp-anna-2026-11", window.References("1001").ResourceId);
            }
        }

        /// <summary>Clicks the XML column and returns the text of the window it opens, closed again once read.</summary>
        private static string ShownXml(FlussiWindow window, int row)
        {
            string text = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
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

                Assert.Equal(XDocument.Parse(stored).ToString(), ShownXml(window, window.Row("Paziente Anna")));
                Assert.Contains("<id value=\"cp-bruno-2026-11\"", ShownXml(window, window.Row("Paziente Bruno")));
            }
        }

        [Fact]
        public void TheMessageColumnShowsTheStoredMessageHeader()
        {
            using (var window = new FlussiWindow())
            {
                window.SetReferences("1002", month => month.MessageHeader = "MessageHeader/77");
                window.Ricerca(2026, 11);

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

                Assert.Equal("", window.Click("conferma", carla, "Yes"));
                Assert.Equal("CarePlan/cp-carla-2026-11", window.References("1003").ResourceId);

                HostFixture.Field<CheckBox>(window.Form, "confirmCheck").Checked = true;
                Assert.Contains("Sei sicuro di voler invalidare il flusso?", window.Click("conferma", carla, "Yes"));
                Assert.Equal("invalida", window.References("1003").ResourceId);
            }
        }
    }
}
