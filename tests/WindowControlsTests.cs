/*
 * Tests that drive the frmFlussi window directly, reaching its private fields and methods by name
 * through HostFixture and answering its modal dialogs with HostFixture.Dialogs, whose result the
 * asserts read as the text shown (empty when nothing appeared). The constructor resets the
 * database, stores a group practice and opens a fresh window. Each test then works on that
 * window's controls and flow settings. Dispose clears the busy state before closing the window and
 * resets the database again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Elvetia.Selrivo;
using FlussiAcnVeneto.data;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>
    /// The window's own controls: settings, status menu, tabs, busy state. Each test opens the window from the host on the
    /// seeded database with a group practice stored, so that opening asks nothing.
    /// </summary>
    [Collection("Host")]
    public class WindowControlsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own window.
        /// </summary>
        private readonly frmFlussi form;

        public WindowControlsTests()
        {
            HostFixture.ResetDatabase();
            // Must run before OpenGUI, since the window reads the stored practice when it opens.
            GroupPracticeTests.StoreMgi("MGI-7");
            form = GroupPracticeTests.OpenGUI();
        }

        public void Dispose()
        {
            if (!form.IsDisposed)
            {
                // A busy window refuses to close and shows a message instead, as the busy test
                // shows, so the busy state is cleared first.
                HostFixture.Call(form, "SetBusyState", false);
                form.Close();
            }
            // Tests in the "Host" collection run one after another, so this reset leaves seeded
            // data for the next one.
            HostFixture.ResetDatabase();
        }

        [Fact]
        public void TheWindowsControlsWork()
        {
            // Shift+F10: "Impostazioni" edits the settings that the flows use.
            Form impostazioni = null;
            // The Idle handler finds the settings window while OnKeyDown has not yet returned,
            // edits it and closes it, which lets the key call return.
            EventHandler idle = (sender, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Impostazioni" && f.Visible);
                // The null check makes only the first idle pass edit the window; later idle events
                // while it closes do nothing.
                if (open != null && impostazioni == null)
                {
                    impostazioni = open;
                    object edited = open.Controls.OfType<PropertyGrid>().Single().SelectedObject;
                    TypeDescriptor.GetProperties(edited)["DisservizioSuSearch"].SetValue(edited, true);
                    open.Close();
                }
            };
            Application.Idle += idle;
            HostFixture.Call(form, "OnKeyDown", new KeyEventArgs(Keys.F10 | Keys.Shift));
            // Unhooked at once so later tests do not get a handler that edits their windows.
            Application.Idle -= idle;
            Assert.NotNull(impostazioni);
            Assert.True(FlowSettings("fhirGateway").DisservizioSuSearch);
            Assert.True(FlowSettings("observationFlussi").DisservizioSuSearch);

            // The status menu: resend everything, then the current flow by its id, then neither.
            Menu("segnaPazienteComeDaCancellare").PerformClick();
            Assert.Equal("ATTENZIONE ! RINVIO TUTTI i Flussi DS", Control<ToolStripStatusLabel>("statusLabel").Text);
            // Choosing the current flow clears the warning, shows the id filter and hides the
            // month picker; EliminaFlussoCorrente below reverses this and empties the filter.
            Menu("selFlussoCorrente").PerformClick();
            Assert.Equal("", Control<ToolStripStatusLabel>("statusLabel").Text);
            Assert.True(Control<TextBox>("filterTextBox").Visible);
            Control<TextBox>("filterTextBox").Text = "CP-1";
            Assert.False(Control<DateTimePicker>("monthPicker").Visible);
            Menu("EliminaFlussoCorrente").PerformClick();
            Assert.False(Control<TextBox>("filterTextBox").Visible);
            Assert.Equal("", Control<TextBox>("filterTextBox").Text);
            Assert.True(Control<DateTimePicker>("monthPicker").Visible);

            // Another month turns Invia off.
            Control<Button>("actionButton").Enabled = true;
            // Invia is switched on first, so the assert can only pass if the month change turned
            // it off.
            Control<DateTimePicker>("monthPicker").Value = Control<DateTimePicker>("monthPicker").Value.AddMonths(-1);
            Assert.False(Control<Button>("actionButton").Enabled);

            // With rows listed, changing tab asks first: No keeps the tab, Yes moves to the agreements, without the patients.
            ListRows();
            var tabs = Control<TabControl>("tabControl");
            // A non-empty result shows that a question was asked before the tab changed.
            Assert.NotEqual("", HostFixture.Dialogs("No", () => tabs.SelectedIndex = 1));
            Assert.Equal(0, tabs.SelectedIndex);
            Assert.NotEqual("", HostFixture.Dialogs("Yes", () => tabs.SelectedIndex = 1));
            Assert.Equal(1, tabs.SelectedIndex);
            // On the agreements tab the patients panel is collapsed and the search-by-code option
            // is hidden; going back to tab 0 restores both.
            Assert.True(Control<SplitContainer>("mainSplitter").Panel1Collapsed);
            Assert.False(Control<RadioButton>("radioSearchByCode").Visible);
            tabs.SelectedIndex = 0;
            Assert.False(Control<SplitContainer>("mainSplitter").Panel1Collapsed);
            Assert.True(Control<RadioButton>("radioSearchByCode").Visible);
        }

        [Fact]
        public void WhileBusyTheWindowStaysOpenAndAfterARicercaItIsFreeAgain()
        {
            HostFixture.Call(form, "SetBusyState", true);
            Assert.True(Control<GroupBox>("progressGroup").Visible);
            Assert.False(Control<Panel>("panelFiltri").Enabled);
            Assert.False(Control<Panel>("controlsPanel").Enabled);
            // Closing while busy shows this warning and leaves the window open.
            Assert.Contains("Proseguire l'operazione prima di chiudere", HostFixture.Dialogs("OK", () => form.Close()));
            Assert.False(form.IsDisposed);

            HostFixture.Call(form, "SetBusyState", false);
            // A Ricerca of a month without flows ends in its message and leaves the window free.
            Control<DateTimePicker>("monthPicker").Value = new DateTime(2020, 1, 15);
            Assert.Contains("Nessun utente trovato", HostFixture.Dialogs("OK", () => Control<Button>("btnConferma").PerformClick()));
            Assert.False(Control<GroupBox>("progressGroup").Visible);
            Assert.True(Control<Panel>("panelFiltri").Enabled);
            // An empty result means that, once the window is free, it closes without a question.
            Assert.Equal("", HostFixture.Dialogs("OK", () => form.Close()));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void AnnullaCancelsTheRunningLoad()
        {
            HostFixture.Call(form, "SetBusyState", true);
            // The token is taken while the load runs, and the test then checks that this same
            // token is cancelled.
            CancellationToken running = HostFixture.Field<CancellationTokenSource>(form, "cancellationSource").Token;
            var annulla = Control<LinkLabel>("Annulla");
            Assert.True(annulla.Visible && annulla.Enabled);
            // LinkLabel has no PerformClick, so the click goes through the helper.
            GroupPracticeTests.Click(annulla);
            Assert.True(running.IsCancellationRequested);
        }

        [Fact]
        public void ForcedResendTurnsOnAndOffForEveryFlow()
        {
            // Rows are listed first so the test can show that switching forced resend off empties
            // the grid.
            ListRows();
            Menu("segnaPazienteComeDaCancellare").PerformClick();
            Assert.True(FlowSettings("fhirGateway").ForzaReinvioDiTutto);
            Assert.True(FlowSettings("observationFlussi").ForzaReinvioDiTutto);
            Assert.NotNull(Control<DataGridView>("patientsGrid").DataSource);

            Menu("EliminaFlussoCorrente").PerformClick();
            Assert.False(FlowSettings("fhirGateway").ForzaReinvioDiTutto);
            Assert.False(FlowSettings("observationFlussi").ForzaReinvioDiTutto);
            Assert.Equal("", Control<ToolStripStatusLabel>("statusLabel").Text);
            // Switching it off removes the data source and leaves no rows.
            Assert.Null(Control<DataGridView>("patientsGrid").DataSource);
            Assert.Equal(0, Control<DataGridView>("patientsGrid").Rows.Count);
        }

        /// <summary>Puts a row in the patients' grid as Ricerca lists them.</summary>
        private void ListRows()
        {
            try
            {
                Control<DataGridView>("patientsGrid").DataSource = new List<PatientRow> { new PatientRow { Nome = "Paziente Anna" } };
            }
            catch (NullReferenceException)
            {
                // Selecting the first row reads a stay id that PatientRow does not have (the row actions' handler);
                // the row is listed all the same.
            }
        }

        private Settings FlowSettings(string flussi)
        {
            // Reads the private settings object of the Flussi instance held in the named field of
            // the window.
            return HostFixture.Field<Settings>(HostFixture.Field<Flussi>(form, flussi), "settings");
        }

        private ToolStripMenuItem Menu(string name)
        {
            return HostFixture.Field<ToolStripMenuItem>(form, name);
        }

        private T Control<T>(string name)
        {
            return HostFixture.Field<T>(form, name);
        }
    }
}
