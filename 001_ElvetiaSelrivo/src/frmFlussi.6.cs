using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FlussiAcnVeneto.data;

namespace Elvetia.Selrivo
{
    public partial class frmFlussi : Form{

        private void SortGridByHeader(object sender, DataGridViewCellMouseEventArgs e){
            try{
                // The cast throws InvalidCastException unless the grid is bound to a
                // List<PatientRow>; a null source makes OrderBy throw ArgumentNullException.
                List<PatientRow> ws = (List<PatientRow>)bindingSource.DataSource; 
                // sortState flips on every header click, so clicks alternate ascending and
                // descending, whichever column was clicked.
                if (sortState == "ASC"){
                    ws = ws.OrderBy(PredicateCache.KeySelectors.SortKeyAscending).ToList();
                    sortState = "DESC";
                }
                else{
                    ws = ws.OrderByDescending(PredicateCache.KeySelectors.SortKeyDescending).ToList();
                    sortState = "ASC";
                }
                // Assigning a new list rebinds the grid to the sorted copy.
                bindingSource.DataSource = ws;
            }
            catch (Exception){
                throw;
            }
        }

        private void DisableActionButton(object sender, EventArgs e) {
            actionButton.Enabled = false;
        }

        protected override void Dispose(bool disposing){
            if (disposing && (components != null)){
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
