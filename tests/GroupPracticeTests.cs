using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Elvetia.Selrivo;
using Npgsql;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>
    /// The window opens from the host and keeps the practitioner's group practice (MGI). Each test starts and ends on the
    /// seeded database, where the practitioner has no MGI code stored.
    /// </summary>
    [Collection("Host")]
    public class GroupPracticeTests : IDisposable
    {
        private const string UnknownCode = "MGI-FUORI-CATALOGO";

        public GroupPracticeTests()
        {
            HostFixture.ResetDatabase();
        }

        public void Dispose()
        {
            HostFixture.ResetDatabase();
        }

        [Fact]
        public void WindowOpensFromTheHostAndKeepsTheGroupPractice()
        {
            MedicinaDiGruppo entry = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata[0];
            string[] listed = null;
            frmFlussi form = null;
            // No code stored: opening asks for one; the first catalogue entry is chosen and saved.
            string said = HostFixture.Dialogs("OK", () => Assert.Equal(1, AnswerMgi(dialog =>
            {
                var combo = HostFixture.Field<ComboBox>(dialog, "cboMedicineGruppo");
                listed = combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();
                combo.SelectedValue = entry.codice;
                HostFixture.Field<Button>(dialog, "btnSalva").PerformClick();
            }, () => form = OpenGUI())));
            Assert.Equal("", said);
            Assert.Equal("Gestione Flussi Informativi", form.Text);
            // The authorities are hidden strings, so none is the practitioner's ASL: only the entry with no authority is listed.
            Assert.Equal(new[] { entry.codice + " - " + entry.descrizione }, listed);
            Assert.Equal(entry.descrizione, Link(form, "mgiLink").Text);
            form.Close();

            // The next opening reads the stored code and asks nothing.
            Assert.Equal(0, AnswerMgi(dialog => dialog.Close(), () => form = OpenGUI()));
            Assert.Equal(entry.descrizione, Link(form, "mgiLink").Text);

            // "Profilo" asks again: a new code typed in is stored as it is.
            Assert.Equal(1, AnswerMgi(dialog =>
            {
                HostFixture.Field<CheckBox>(dialog, "chkNuovoCodiceEsenzione").Checked = true;
                HostFixture.Field<TextBox>(dialog, "txtCodiceEsenzione").Text = "MGI-LOCALE-7";
                HostFixture.Field<Button>(dialog, "btnSalva").PerformClick();
            }, () => Click(Link(form, "mgiLink"))));
            Assert.Equal("MGI-LOCALE-7", Link(form, "mgiLink").Text);

            // "Reparto" and "Altro complesso" show what their handlers find: no practitioner or PDS stored yet.
            var toolTip = HostFixture.Field<ToolTip>(form, "toolTip");
            Click(Link(form, "practitionerLink"));
            Assert.StartsWith("Azienda DB MMG assegnata:urn:uuid:", toolTip.GetToolTip(Link(form, "practitionerLink")));
            Click(Link(form, "linkLabel2"));
            Assert.Equal("PDS o MMG non selezionato da iti 41", toolTip.GetToolTip(Link(form, "linkLabel2")));
            form.Close();
            Assert.Equal(0, AnswerMgi(dialog => dialog.Close(), () => form = OpenGUI()));
            Assert.Equal("MGI-LOCALE-7", Link(form, "mgiLink").Text);
            form.Close();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheLinkShowsTheStoredCodesDescriptionOrTheCodeItself(bool inCatalogue)
        {
            // An entry of an authority: the dialog would not list it, the link still finds it.
            MedicinaDiGruppo entry = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata[1];
            StoreMgi(inCatalogue ? entry.codice : UnknownCode);
            frmFlussi form = null;
            Assert.Equal(0, AnswerMgi(dialog => dialog.Close(), () => form = OpenGUI()));
            Assert.Equal(inCatalogue ? entry.descrizione : UnknownCode, Link(form, "mgiLink").Text);
            form.Close();
        }

        [Fact]
        public void WithNoCodeStoredAndTheDialogClosedTheLinkSaysUnknown()
        {
            frmFlussi form = null;
            Assert.Equal(1, AnswerMgi(dialog => dialog.Close(), () => form = OpenGUI()));
            Assert.Equal("PDS o MMG sconosciuto", Link(form, "mgiLink").Text);
            form.Close();
        }

        [Fact]
        public void ACodeOutsideTheCatalogueIsTypedAndReturnedAsTyped()
        {
            using (var dialog = new frmMGI(UnknownCode, "501"))
            {
                var typed = HostFixture.Field<TextBox>(dialog, "txtCodiceEsenzione");
                Assert.True(HostFixture.Field<CheckBox>(dialog, "chkNuovoCodiceEsenzione").Checked);
                Assert.True(typed.Enabled);
                Assert.Equal(UnknownCode, typed.Text);
                typed.Text = " mgi 7 ";
                HostFixture.Call(dialog, "btnSalva_Click", null, EventArgs.Empty);
                Assert.Equal(" mgi 7 ", dialog.CodiceMGI);
            }
        }

        [Fact]
        public void ACodeOfAnotherAuthorityIsTypedAndKeptBySalva()
        {
            // An entry of an authority: the dialog does not list it for ASL 501.
            string code = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata[1].codice;
            using (var dialog = new frmMGI(code, "501"))
            {
                Assert.Equal(code, HostFixture.Field<TextBox>(dialog, "txtCodiceEsenzione").Text);
                HostFixture.Call(dialog, "btnSalva_Click", null, EventArgs.Empty);
                Assert.Equal(code, dialog.CodiceMGI);
            }
        }

        /// <summary>Opens the window as the host does.</summary>
        internal static frmFlussi OpenGUI()
        {
            FlussiGUI.OpenGUI(HostFixture.Login());
            return Application.OpenForms.OfType<frmFlussi>().Last();
        }

        /// <summary>
        /// Runs action; each frmMGI dialog that opens meanwhile is handed to answer from the dialog's own message loop.
        /// Returns how many opened.
        /// </summary>
        internal static int AnswerMgi(Action<frmMGI> answer, Action action)
        {
            var answered = new List<frmMGI>();
            Exception failure = null;
            EventHandler idle = (sender, e) =>
            {
                foreach (frmMGI dialog in Application.OpenForms.OfType<frmMGI>().Where(d => d.Visible && !answered.Contains(d)).ToList())
                {
                    answered.Add(dialog);
                    try
                    {
                        answer(dialog);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        dialog.Close();
                    }
                }
            };
            Application.Idle += idle;
            try
            {
                action();
            }
            finally
            {
                Application.Idle -= idle;
            }
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
            return answered.Count;
        }

        /// <summary>Stores the practitioner's MGI code in the host's user options.</summary>
        internal static void StoreMgi(string code)
        {
            using (var connection = new NpgsqlConnection(Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString()).ConnectionString()))
            {
                connection.Open();
                using (var command = new NpgsqlCommand("INSERT INTO utenti_opzioni (id_utente, opzione, valore) VALUES (1, @opzione, @valore)", connection))
                {
                    command.Parameters.AddWithValue("opzione", FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_PractitionerMGI);
                    command.Parameters.AddWithValue("valore", code);
                    command.ExecuteNonQuery();
                }
            }
        }

        private static LinkLabel Link(frmFlussi form, string name)
        {
            return HostFixture.Field<LinkLabel>(form, name);
        }

        /// <summary>Clicks a link as the user does: its LinkClicked handlers run.</summary>
        internal static void Click(LinkLabel link)
        {
            HostFixture.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
        }
    }
}
