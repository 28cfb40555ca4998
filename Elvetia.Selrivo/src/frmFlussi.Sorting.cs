/*
 * Sorts the patient grid by a clicked column header, keeping the column and direction in the
 * shared sortColumn and sortState fields between clicks; it also disables the action button on an
 * event and disposes form components.
 */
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
                // The cast needs the binding source to hold a List<PatientRow>; any other data
                // source throws InvalidCastException.
                List<PatientRow> rows = (List<PatientRow>)bindingSource.DataSource; 
                // Rows sort by the clicked column; a new column starts ascending, and further
                // clicks on the same column alternate ascending and descending.
                string column = patientsGrid.Columns[e.ColumnIndex].DataPropertyName;
                if (sortState == "ASC" || column != sortColumn){
                    rows = rows.OrderBy(row => PredicateCache.KeySelectors.SortKey(row, column)).ToList();
                    // sortState holds the direction the next click on this column will use, not
                    // the current order.
                    sortState = "DESC";
                }
                else{
                    rows = rows.OrderByDescending(row => PredicateCache.KeySelectors.SortKey(row, column)).ToList();
                    sortState = "ASC";
                }
                sortColumn = column;
                // Assigning the newly sorted list rebinds the grid so it shows the new order.
                bindingSource.DataSource = rows;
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
