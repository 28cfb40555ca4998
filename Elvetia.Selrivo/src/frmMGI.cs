/*
 * Lets the user choose an integrated group medicine code for one health authority, or type an
 * exemption code instead. The constructor fills the list and preselects the given code, and
 * CodiceMGI carries the result back after Salva closes the form.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Elvetia.Selrivo
{
    public partial class frmMGI : Form
    {
        public frmMGI(string codiceMGI, string codiceAsl)
        {
            InitializeComponent();

            // Keeps entries whose authority is "AULSS" plus codiceAsl, such as "AULSS6" for "6",
            // or is empty. Sorting puts empty-authority entries first, and Distinct drops repeated
            // code and description pairs.
            cboMedicineGruppo.DataSource = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata.Where(m => m.HealthAuthority == "AULSS" + codiceAsl || m.HealthAuthority == "").OrderBy(m => m.HealthAuthority).Select(m => new { Key = m.codice, Value = m.codice + " - " + m.descrizione }).Distinct().ToList();
            cboMedicineGruppo.ValueMember = "Key";
            cboMedicineGruppo.DisplayMember = "Value";
            CodiceMGI = codiceMGI;
            if (!String.IsNullOrEmpty(CodiceMGI))
            {
                MedicinaDiGruppo mgi = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata.Find(m => m.codice == CodiceMGI && (m.HealthAuthority == "AULSS" + codiceAsl || m.HealthAuthority == ""));
                if (mgi != null && !string.IsNullOrEmpty(mgi.codice))
                {
                    cboMedicineGruppo.SelectedValue = CodiceMGI;
                }
                else
                { 
                    // A code missing from the listed entries is shown as a typed exemption code, so Salva
                    // returns it unchanged.
                    chkNuovoCodiceEsenzione.Checked = true;
                    txtCodiceEsenzione.Text = codiceMGI;
                }
            }
        }

        public string CodiceMGI { get; private set; }

        private void chkNuovoCodiceEsenzione_CheckedChanged(object sender, EventArgs e)
        {
            // Also runs when the constructor checks the box, so the text box becomes editable.
            txtCodiceEsenzione.Enabled = chkNuovoCodiceEsenzione.Checked;
        }

        private void btnSalva_Click(object sender, EventArgs e)
        {
            if (chkNuovoCodiceEsenzione.Checked)
            {
                CodiceMGI = txtCodiceEsenzione.Text;
            }
            else
            {
                // Stays null when nothing is selected. Closing without Salva keeps the
                // constructor's value.
                CodiceMGI = cboMedicineGruppo.SelectedValue as string;
            }
            Close();
        }
    }
}
