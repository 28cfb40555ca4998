using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Elvetia.Selrivo;
using FlussiAcnVeneto.data;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>
    /// Esporta (frmFlussi.btnExportList_Click) on the month Ricerca listed: October 2026 of stubs/FhirServer/seed/esporta.json,
    /// a care plan for each category of frmReport.
    /// </summary>
    [Collection("Host")]
    public class EsportaTests
    {
        private static readonly string[] Categories = { "ricovero", "accessi", "domiciliari", "adi", "adp", "ppip", "vaccini" };

        /// <summary>The window after Ricerca on the month of day, or on the one plan whose id is typed in the filter.</summary>
        private static frmFlussi Ricerca(DateTime day, string planId = "")
        {
            frmFlussi form = null;
            HostFixture.Dialogs("OK", () => form = new frmFlussi(HostFixture.Login()));
            HostFixture.Field<DateTimePicker>(form, "monthPicker").Value = day;
            HostFixture.Field<TextBox>(form, "filterTextBox").Text = planId;
            HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnConferma_Click", null, EventArgs.Empty));
            return form;
        }

        /// <summary>
        /// Presses Esporta; frmReport is answered from its own message loop with the categories ticked. Returns what the
        /// dialogs said and what btnExportList_Click logged.
        /// </summary>
        private static (string said, List<LoggingEvent> logged) Esporta(frmFlussi form, Func<string, bool> ticked)
        {
            bool answered = false;
            EventHandler idle = (sender, e) =>
            {
                frmReport report = Application.OpenForms.OfType<frmReport>().FirstOrDefault(f => f.Visible);
                if (report != null && !answered)
                {
                    answered = true;
                    foreach (string category in Categories)
                    {
                        HostFixture.Field<CheckBox>(report, "chk_" + category).Checked = ticked(category);
                    }
                    HostFixture.Field<Button>(report, "okButton").PerformClick();
                }
            };
            var memory = new MemoryAppender();
            var repository = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository(typeof(frmFlussi).Assembly);
            BasicConfigurator.Configure(repository, memory);
            Application.Idle += idle;
            try
            {
                string said = HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnExportList_Click", null, EventArgs.Empty));
                Assert.True(answered);
                return (said, memory.GetEvents().Where(e => e.LoggerName == typeof(frmFlussi).FullName).ToList());
            }
            finally
            {
                Application.Idle -= idle;
                repository.Root.RemoveAppender(memory);
            }
        }

        /// <summary>
        /// The one error the export logs and shows when it got past both empty checks: the save dialog's filter is a
        /// hidden resource, a placeholder without '|', which FileDialog.Filter refuses.
        /// </summary>
        private static void AssertStopsAtTheSaveDialogsFilter(string said, List<LoggingEvent> logged)
        {
            Assert.Contains("Errore nell'esportazione", said);
            var stop = Assert.IsType<ArgumentException>(Assert.Single(logged).MessageObject);
            Assert.Contains("set_Filter", stop.StackTrace);
        }

        [Fact]
        public void Esporta_SeededMonth_ListsEveryPlanAndStopsAtTheSaveDialogsHiddenFilter()
        {
            frmFlussi form = Ricerca(new DateTime(2026, 10, 20));
            Assert.True(HostFixture.Field<Button>(form, "btnStampa").Enabled);
            var rows = (List<PatientRow>)HostFixture.Field<BindingSource>(form, "bindingSource").DataSource;
            // The month also holds Anna's completed plan of the Ricerca seed, which has none of these kinds.
            Assert.Equal(Categories.Select(c => "exp-" + c).Concat(new[] { "cp-anna-2026-10" }).OrderBy(x => x), rows.Select(r => r.Id).OrderBy(x => x));

            var (said, logged) = Esporta(form, category => true);

            // Every plan found its host patient and every category its extension; the rows went as far as the save dialog.
            AssertStopsAtTheSaveDialogsFilter(said, logged);
            form.Dispose();
        }

        [Theory]
        [InlineData("ricovero")]
        [InlineData("accessi")]
        [InlineData("domiciliari")]
        [InlineData("adi")]
        [InlineData("adp")]
        [InlineData("ppip")]
        [InlineData("vaccini")]
        public void Esporta_CategoryLeftUnticked_IsLeftOut(string category)
        {
            frmFlussi form = Ricerca(new DateTime(2026, 10, 20), "exp-" + category);

            // Only its own category ticked, the plan's activities are listed.
            var (said, logged) = Esporta(form, c => c == category);
            AssertStopsAtTheSaveDialogsFilter(said, logged);

            // Every other category ticked, there is nothing to list: the warning, and no save dialog.
            (said, logged) = Esporta(form, c => c != category);
            Assert.Contains(Resources.AcnSelrivo.a9188166DE2AD4FEF9AFFB19C97AF4152, said);
            Assert.Contains(Resources.AcnSelrivo.c8E2E9EC44C2F46A2B768EE9006EEB4F9, said);
            Assert.Empty(logged);
            form.Dispose();
        }

        [Fact]
        public void Esporta_MonthWithoutFlows_WarnsAndGoesNoFurther()
        {
            frmFlussi form = Ricerca(new DateTime(2026, 9, 20));

            var (said, logged) = Esporta(form, category => true);

            Assert.Contains(Resources.Generale.cc94DC972F1FE427388148F1221DB03C5, said);
            Assert.Contains(Resources.AcnSelrivo.c447D97C6E9F947B6807D867AFA5C15B3, said);
            Assert.Empty(logged);
            form.Dispose();
        }
    }
}
