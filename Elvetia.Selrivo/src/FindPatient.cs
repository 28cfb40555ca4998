/*
 * Lets the user look up patients by surname, first name and fiscal code and pick one from a list.
 * The constructor resolves the database connection parameters once; Search, run by the Search
 * button or by Enter in any of the three fields, queries through AdoQueueDao and hands the results
 * to FilloutGrid. Selecting a row rebuilds SelectedID from the id stored in the row's Tag,
 * composes Nominativo and raises OnSelectPatient. Double-clicking a row closes the form with that
 * selection kept, while the Close button clears SelectedID first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Utility;
using Beans;
using MilleBridge.Queue;
using Eu.Dedalus.MilleCommons.Beans;

namespace Elvetia.Selrivo
{
    public partial class FindPatient : Form
    {
        /// <summary>
        /// Raised with null sender and null arguments, so handlers must read SelectedID and
        /// Nominativo from the form itself.
        /// </summary>
        public event SelectedGridItemChangedEventHandler OnSelectPatient;

        private DBConnectionParams m_dbConnectionParams;

        private IdMwPatient m_Id;
        public IdMwPatient SelectedID
        {
            get { return m_Id; }
            set { m_Id = value; }
        }
        
        public string Nominativo
        {
            get { return m_sNominativo; }
            set { m_sNominativo = value; }
        }

        private string m_sNominativo;
        private bool  m_bCloseFormFromOutside;
        
        public FindPatient()
        {
            // Resolved once per form instance and reused by every search.
            m_dbConnectionParams = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            this.Search();
        }

        private void FilloutGrid(List<Paziente> pazienti)
        {
            // Clearing first makes each search replace the previous results instead of appending
            // to them.
            this.lvPazienti.Items.Clear();

            this.Cursor = Cursors.WaitCursor;
            foreach (Paziente paz in pazienti)
            {
                ListViewItem item = new ListViewItem();
                item.Text = paz.Cognome;
                // The Tag holds the patient's IdEsa, which lvPazienti_SelectedIndexChanged reads
                // back with ToString to build SelectedID.
                item.Tag = paz.IdMw.IdEsa;
                ListViewItem.ListViewSubItem itemNome = new ListViewItem.ListViewSubItem(item, paz.Nome, Color.Green, item.BackColor, item.Font);       
                ListViewItem.ListViewSubItem itemCF = new ListViewItem.ListViewSubItem(item, paz.CodiceFiscale, Color.Green, item.BackColor, item.Font);                    
                // Any value other than Sesso.Maschile is shown as "Femminile".
                string sesso = paz.Sesso == Sesso.Maschile  ? "Maschile" : "Femminile";
               
                ListViewItem.ListViewSubItem itemSesso = new ListViewItem.ListViewSubItem(item, sesso, Color.Green, item.BackColor, item.Font);                
                        
                // Order matters: the first name must land at SubItems[1], which the selection
                // handler appends to Nominativo.
                item.SubItems.Add(itemNome);
                item.SubItems.Add(itemCF);
                item.SubItems.Add(itemSesso);

                this.lvPazienti.Items.Add(item);
            }
            Application.DoEvents();
            this.Cursor = Cursors.Default;
        }

        private void Search()
        {
            // Only empty fields are rejected, so a field holding just spaces still triggers a
            // query.
            if (String.IsNullOrEmpty(this.tbCogn.Text) && String.IsNullOrEmpty(this.tbNome.Text) && String.IsNullOrEmpty(this.txtCF.Text))
            {
                MessageBox.Show("Valorizzare almeno un campo di ricerca");
                return;
            }

            List<Paziente> pazienti = new List<Paziente>();

            // The using block disposes the DAO as soon as the query returns, before the grid is
            // filled.
            using (AdoQueueDao quDao = new AdoQueueDao(m_dbConnectionParams))
            {
                string cog = this.tbCogn.Text;
                string nom = this.tbNome.Text;
                string cf = this.txtCF.Text;

                pazienti = quDao.GetPazienti(cog, nom, cf, "");
            }

            FilloutGrid(pazienti);
        }

        private void lvPazienti_SelectedIndexChanged(object sender, EventArgs e)
        {
            string idEsa = null;

            this.Cursor = Cursors.WaitCursor;

            // With MultiSelect off, at most one item is visited, and idEsa stays null when the
            // selection is being cleared.
            foreach (ListViewItem item in ((ListView)sender).SelectedItems)
            {
                idEsa = item.Tag.ToString();
                this.Nominativo = item.Text;

                // For surname "Rossi" and first name "Mario", Nominativo becomes "Rossi, Mario".
                if (item.SubItems.Count > 1)
                {
                    this.Nominativo += ", ";
                    this.Nominativo += item.SubItems[1].Text;
                }
            }

            // When the selection is cleared, SelectedID and Nominativo keep their previous values
            // and no event is raised.
            if (idEsa == null)
            {
                this.Cursor = Cursors.Default;
                return;
            }

            m_Id = new IdMwPatient(idEsa);
            if (OnSelectPatient != null)
                OnSelectPatient(null, null);

            this.Cursor = Cursors.Default;
        }

        private void KeyDownSurnameHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                this.Search();
        }

        private void KeyDownNomeHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                this.Search();
        }

        private void KeyDownCFHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                this.Search();
        }

        private void LvResultDoubleClick(object sender, EventArgs e)
        {
            Search();
        }

        private void BtnOkClick(object sender, EventArgs e)
        {
            Search();
        }

        public void CloseForm()
        {
            this.m_bCloseFormFromOutside = true;
            this.Close();
        }

        private void FindPatient_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void LvResultMouseDoubleClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // A null SelectedID after closing tells the caller that no patient was chosen;
            // Nominativo keeps its last value.
            SelectedID = null;
            Close();
        }

        private void lvPazienti_DoubleClick(object sender, EventArgs e)
        {
            // Closes with SelectedID still holding the patient picked by the selection handler.
            Close();
        }
    }
}
