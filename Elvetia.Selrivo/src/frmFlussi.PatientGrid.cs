/*
 * Handles the patient grid: clicks on action columns read the selected row's bound item by
 * reflection (IdMW, IdCasoVen, Flag_Scartato) and act on the references that dataAccess keeps for
 * that patient and the month chosen in monthPicker. Those references are keyed by the first day of
 * that month as a short date string, and each branch rebuilds the same key. Flagged rows are
 * coloured, grid data errors are silenced and every row gets the same context menu.
 * LoadSelectedPatientPlan finds the bundle holding the selected row's CarePlan, splits its
 * activities into five code groups and turns each into anonymous rows in activityBindings, which
 * then feeds observationsGrid.
 */
using Beans;
using Beans.Interface;
using DAO;
using Eu.Dedalus.MilleCommons.Utility;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using log4net;
using MilleBridge;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Elvetia.Selrivo
{
    public partial class frmFlussi : Form
    {
        /// <summary>
        /// Each action column has its own independent if, and each branch works on the row of the
        /// first selected cell rather than e.RowIndex. Any exception, such as a missing key in
        /// references.Data, a missing property or a failed cast, is logged and the click does
        /// nothing more.
        /// </summary>
        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Column names are lowercased first, so "Conferma" and "conferma" both match.
                // Invalidation runs only while confirmCheck is ticked and the user answers Yes.
                if (patientsGrid.Columns[e.ColumnIndex].Name.ToLower() == "conferma" && confirmCheck.Checked)
                {
                    if (Eu.Dedalus.MilleCommons.Utility.TopMostMessageBox.Show("Sei sicuro di voler invalidare il flusso?", "Attenzione!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        int rowIndex = patientsGrid.SelectedCells[0].RowIndex;
                        var idMwProperty = patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdMW");
                        // Any day of the selected month maps to day 1 (day 17 becomes day 1), so
                        // the key does not depend on the day shown in the picker. The text comes
                        // from the current culture's short date format, and GetReferences and
                        // SetReferences receive it in that form.
                        var data = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1).ToShortDateString();
                        var idMW = (string)idMwProperty.GetValue(patientsGrid.Rows[rowIndex].DataBoundItem, null);
                        // The patient is loaded so that its own IdMw value is used both to read
                        // and to write the references.
                        IPaziente paziente = dataAccess.GetPatient(idMW);
                        var references = dataAccess.GetReferences(data, paziente.IdMw);
                        // The stored ResourceId for this month is replaced by "invalida" followed
                        // by the clicked cell's text, or "invalida" alone when that value is null.
                        // The change is kept only when SetReferences writes the whole references
                        // object back.
                        references.Data[data].ResourceId = "invalida" + patientsGrid.SelectedCells[0].Value?.ToString();
                        dataAccess.SetReferences(paziente.IdMw, references);
                    }
                }

                if (patientsGrid.Columns[e.ColumnIndex].Name.ToLower() == "elimina")
                {
                    WithdrawSelectedSubmission(sender, e);
                }

                if (patientsGrid.Columns[e.ColumnIndex].Name.ToLower() == "mostra_messaggio")
                {
                    int rowIndex = patientsGrid.SelectedCells[0].RowIndex;
                    var idMwProperty = patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdMW");
                    var data = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1).ToShortDateString();
                    // This branch and the two below wrap the raw IdMW string in IdMwPatient, where
                    // the confirm branch used the IdMw of a loaded patient.
                    var idMW = new IdMwPatient((string)idMwProperty.GetValue(patientsGrid.Rows[rowIndex].DataBoundItem, null));
                    var references = dataAccess.GetReferences(data, idMW);
                    var ricovero = (string)patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdCasoVen").GetValue(patientsGrid.Rows[rowIndex].DataBoundItem, null);
                    // The dialog combines looked-up text, the row's IdCasoVen and the
                    // MessageHeader stored for the month.
                    TopMostMessageBox.Show(StringLookup.StringDecoder.pCjQryxVRs(17116) + ricovero + StringLookup.StringDecoder.pCjQryxVRs(17144) + references.Data[data].MessageHeader + StringLookup.StringDecoder.pCjQryxVRs(12728), "Errore nella generazione del flusso per la Regione");
                }

                if (patientsGrid.Columns[e.ColumnIndex].Name.ToLower() == "guarda_xml")
                {
                    int rowIndex = patientsGrid.SelectedCells[0].RowIndex;
                    var idMwProperty = patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdMW");
                    var idMW = new IdMwPatient((string)idMwProperty.GetValue(patientsGrid.Rows[rowIndex].DataBoundItem, null));
                    var data = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1).ToShortDateString();
                    var references = dataAccess.GetReferences(data, idMW);
                    string xml = "";
                    // If the month's entry is not in error, the XML is rebuilt from the in-memory
                    // bundle. Otherwise the stored ErrorValueBase64 text is shown as it is.
                    if (!references.Data[data].IsInError)
                    {
                        var ricovero = (string)patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdCasoVen").GetValue(patientsGrid.Rows[rowIndex].DataBoundItem, null);
                        // The bundle is the one that holds the row's CarePlan (IdCasoVen is its id).
                        var evento = bundles.Find(x => x.Entry.Exists(y => y.Resource is CarePlan && y.Resource.Id == ricovero));
                        // The bundle is serialized to FHIR XML with default serializer settings.
                        var serializer = new FhirXmlSerializer(new SerializerSettings());
                        xml = serializer.SerializeToString(evento);
                    }
                    else
                    {
                        Eu.Dedalus.MilleCommons.Utility.TopMostMessageBox.Show("ARRORE");
                        xml = references.Data[data].ErrorValueBase64;
                    }

                    Form frm = new Form();
                    var textBox1 = new TextBox();
                    textBox1.Dock = DockStyle.Fill;
                    textBox1.ScrollBars = ScrollBars.Both;
                    textBox1.Multiline = true;
                    // XDocument.Parse followed by ToString reindents the XML for reading. If the
                    // text is not well-formed XML, Parse throws, the exception is logged and no
                    // window opens.
                    textBox1.Text = XDocument.Parse(xml).ToString();
                    frm.WindowState = FormWindowState.Maximized;
                    frm.Controls.Add(textBox1);
                    // The window is modal and maximized. It is disposed explicitly because closing
                    // a form shown with ShowDialog does not dispose it.
                    frm.ShowDialog();
                    frm.Dispose();
                }

                if (patientsGrid.Columns[e.ColumnIndex].Name.ToLower() == "mostra_scartato")
                {
                    int rowIndex = patientsGrid.SelectedCells[0].RowIndex;
                    var flagScartato = patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("Flag_Scartato").GetValue(patientsGrid.Rows[rowIndex].DataBoundItem);
                    // The error description is looked up only when the bound item's Flag_Scartato
                    // is true. A non-bool value makes the cast throw, and the catch below logs it.
                    if ((bool)flagScartato)
                    {
                        var idMwProperty = patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdMW");
                        var data = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1).ToShortDateString();
                        var idMW = new IdMwPatient((string)idMwProperty.GetValue(patientsGrid.Rows[rowIndex].DataBoundItem, null));
                        var references = dataAccess.GetReferences(data, idMW);

                        Eu.Dedalus.MilleCommons.Utility.TopMostMessageBox.Show(references.Data[data].ErrorDescription, StringLookup.StringDecoder.pCjQryxVRs(17302));
                    }
                }
            }

            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void ColorFlaggedCells(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // Only body cells of column 1 are coloured; header cells have RowIndex -1. The
                // handler runs for every cell that is formatted, so this check returns early for
                // most calls.
                if (e.RowIndex < 0 || e.ColumnIndex != 1)
                    return;

                DataGridViewRow row = patientsGrid.Rows[e.RowIndex];

                // If the bound item has no Flag_Scartato property, GetProperty returns null and
                // the call throws. The empty catch then leaves the cell's style as it was.
                bool Flag_Scartato =(bool) row.DataBoundItem.GetType().GetProperty("Flag_Scartato").GetValue(row.DataBoundItem);
                if (Flag_Scartato)
                    e.CellStyle.BackColor = Color.Tomato;
            }
            catch (Exception) { }
        }

        private void SuppressDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // With ThrowException false, the grid does not throw the data error it reports,
            // whatever its cause.
            e.ThrowException = false;
        }

        private void AssignRowContextMenu(object sender, DataGridViewRowContextMenuStripNeededEventArgs e)
        {
            // Every row gets the same rowContextMenu instance, whichever row is right-clicked.
            e.ContextMenuStrip = rowContextMenu;
        }

        private void LoadSelectedPatientPlan(object sender, EventArgs e)
        {
            // The early return happens before activityBindings is cleared, so the observations
            // grid keeps its previous rows when nothing is selected.
            if (patientsGrid.SelectedCells.Count == 0)
                return;
            activityBindings.Clear();
            int rowIndex = patientsGrid.SelectedCells[0].RowIndex;
            var idCasoVen = (string)patientsGrid.Rows[rowIndex].DataBoundItem.GetType().GetProperty("IdCasoVen").GetValue(patientsGrid.Rows[rowIndex].DataBoundItem);
            // The bundle is chosen by the CarePlan whose Id equals the row's IdCasoVen. The
            // CarePlan taken next is the first CarePlan entry of that bundle.
            var evento = bundles.Find(x => x.Entry.Exists(y => y.Resource is CarePlan && y.Resource.Id == idCasoVen));
            CarePlan careplandata = evento?.Entry.Find(x => x.Resource.ResourceType == ResourceType.CarePlan)?.Resource as CarePlan;
            // A missing bundle, a missing CarePlan or a plan with no activities all log the same
            // message and leave activityBindings empty.
            if (evento == null || careplandata == null || careplandata.Activity.Count == 0)
            {
                logger.Error("entry.Resource is null");
                return;
            }
            // Activities are grouped only by the code of their first coding. An activity whose
            // code matches none of the five lists is not shown.
            var interventiBambini = careplandata.Activity.FindAll(x => x.Detail.Code.Coding[0].Code == "128357005");
            var assessmentBambini = careplandata.Activity.FindAll(x => x.Detail.Code.Coding[0].Code == "702870007");
            var dimissione = careplandata.Activity.FindAll(x => x.Detail.Code.Coding[0].Code == "225084001");
            var trasferimento = careplandata.Activity.FindAll(x => x.Detail.Code.Coding[0].Code == "386473002");
            var vaccinazione = careplandata.Activity.FindAll(x => x.Detail.Code.Coding[0].Code == "170430009");

            // Each activity has its own try, so a bad activity skips only its own row. Here that
            // means one with fewer than two codings, no reason code or a Scheduled value that is
            // not a Period.
            foreach (CarePlan.ActivityComponent item in interventiBambini)
            {
                try
                {
                    // The Period start is turned into text and parsed again with the current
                    // culture. The row shows the date only, while the Timing-based groups below
                    // show local date and time.
                    DateTime date1 = DateTime.Parse(((Period)item.Detail.Scheduled).StartElement.ToString());
                    // Scartato takes the first bool annotation on the activity, or false if there
                    // is none. Referenze is "REFERENZA" only when the activity status is OnHold.
                    activityBindings.Add(new { Image = statusIcons.Images[5], Data = date1.ToString("dd/MM/yyyy"), Tipo = StringLookup.StringDecoder.pCjQryxVRs(17370), Precisazioni = StringLookup.StringDecoder.pCjQryxVRs(17390) + item.Detail.Code.Coding[0].Display + " " + item.Detail.Code.Coding[1].Display, Motivazi = item.Detail.ReasonCode[0].Coding[0].Display, Descrizione = item.Detail.Description, Scartato = (bool)item.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault(), Referenze = item.Detail.Status == CarePlan.CarePlanActivityStatus.OnHold ? "REFERENZA" : "" });
                }
                catch (Exception ex) { logger.Error("Errore in Interventi_" + ex); }
            }
            foreach (CarePlan.ActivityComponent item in assessmentBambini)
            {
                try
                {
                    // The icon index starts at 6 and is passed by ref, so GetCodeANOSA can change
                    // which icon the row shows as well as returning its Tipo text.
                    int index = 6;
                    string tipo = GetCodeANOSA(item, ref index);
                    // Only activities scheduled as Timing produce a row. Any other Scheduled type
                    // is skipped without logging, and a null Scheduled throws here and is logged.
                    if ((item.Detail.Scheduled).GetType() == typeof(Timing))
                    {
                        // The first Timing event is turned into local time before it is formatted,
                        // so the shown hour follows the machine's time zone.
                        DateTime date1 = ((Timing)item.Detail.Scheduled).EventElement[0].ToDateTimeOffset().LocalDateTime;
                        activityBindings.Add(new { Image = statusIcons.Images[index], Data = date1.ToString("dd/MM/yyyy HH:mm"), Tipo = tipo, Precisazioni = item.Detail.Code.Coding[0].Display + (item.Detail.Code.Coding.Count > 1 ? " " + item.Detail.Code.Coding[1].Display + " " : ""), Motivazi = item.Detail.ReasonCode.Count > 0 ? item.Detail.ReasonCode[0].Coding[0].Display : "", Descrizione = item.Detail.Description, Scartato = (bool)item.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault(), Referenze = item.Detail.Status == CarePlan.CarePlanActivityStatus.OnHold ? "REFERENZA" : "" });
                    }
                }
                catch (Exception ex) { logger.Error("Errore in assessmentbambini" + ex); }
            }
            foreach (CarePlan.ActivityComponent item in dimissione)
            {
                try
                {
                    if ((item.Detail.Scheduled).GetType() == typeof(Timing))
                    {
                        DateTime date1 = ((Timing)item.Detail.Scheduled).EventElement[0].ToDateTimeOffset().LocalDateTime;
                        activityBindings.Add(new { Image = statusIcons.Images[7], Data = date1.ToString("dd/MM/yyyy HH:mm"), Tipo = StringLookup.StringDecoder.pCjQryxVRs(17690), Precisazioni = item.Detail.Code.Coding[0].Display + (item.Detail.Code.Coding.Count > 1 ? " " + item.Detail.Code.Coding[1].Display + " " : ""), Motivazi = item.Detail.ReasonCode.Count > 0 ? item.Detail.ReasonCode[0].Coding[0].Display : "", Descrizione = item.Detail.Description, Scartato = (bool)item.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault(), Referenze = item.Detail.Status == CarePlan.CarePlanActivityStatus.OnHold ? "REFERENZA" : "" });
                    }
                } catch (Exception ex) { logger.Error("Errore in dimissione" + ex); }
            }
            foreach (var item in trasferimento)
            {
                try
                {
                    string data = "";
                    try
                    {
                        // The related entry is the one whose resource Id equals the activity's
                        // Reference. If it is missing or not an Immunization, the inner catch
                        // leaves the date empty and the row is still added.
                        Bundle.EntryComponent entry = evento.Entry.Find(x => x.Resource.Id == item.Reference.Reference);
                        data = ((Immunization)entry.Resource).DateElement.ToDateTime().Value.Date.ToString("dd/MM/yyyy");
                    }
                    catch (Exception) { }
                    activityBindings.Add(new { Image = statusIcons.Images[10], Data = data, Tipo = StringLookup.StringDecoder.pCjQryxVRs(17772), Precisazioni = item.Detail.Code.Coding[0].Display + (item.Detail.Code.Coding.Count > 1 ? " " + item.Detail.Code.Coding[1].Display + " " : ""), Motivazi = item.Detail.ReasonCode.Count > 0 ? item.Detail.ReasonCode[0].Coding[0].Display : "", Descrizione = item.Detail.Description, Scartato = (bool)item.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault(), Referenze = item.Detail.Status == CarePlan.CarePlanActivityStatus.OnHold ? "REFERENZA" : "" });
                }
                catch(Exception ex) { logger.Error("Errore in vaccinazioni" + ex); }
            }
            // Unlike the other groups, this row is added even when the lookup fails; data, valore
            // and unita then stay empty strings.
            foreach (var item in vaccinazione)
            {
                string data = "";
                string valore = "";
                string unita = "";
                try
                {
                    Bundle.EntryComponent entry = evento.Entry.Find(x => x.Resource.Id == item.Reference.Reference);
                    // Effective is cast straight to FhirDateTime, so another effective type throws
                    // and leaves all three values as they stood at that point.
                    Element effective = ((Observation)entry.Resource).Effective;
                    if (effective != null)
                        data = ((FhirDateTime)effective).ToDateTime().Value.Date.ToString("dd/MM/yyyy");
                    Element risultato = ((Observation)entry.Resource).Value;
                    // SimpleQuantity gives value and unit, and FhirString gives its text. A Range
                    // gives low, a looked-up separator and high, with the unit taken from low. Any
                    // other value type is treated as a Ratio of numerator and denominator.
                    if (risultato is SimpleQuantity)
                    {
                        valore = ((SimpleQuantity)risultato).Value.ToString();
                        unita = ((SimpleQuantity)risultato).Unit;
                    }
                    else if (risultato is FhirString)
                    {
                        valore = ((FhirString)risultato).Value;
                    }
                    else if (risultato is Range)
                    {
                        valore = ((Range)risultato).Low.Value.ToString() + StringLookup.StringDecoder.pCjQryxVRs(17866) + ((Range)risultato).High.Value.ToString();
                        unita = ((Range)risultato).Low.Unit;
                    }
                    else
                    {
                        valore = ((Ratio)risultato).Numerator.Value.ToString() + StringLookup.StringDecoder.pCjQryxVRs(16656) + ((Ratio)risultato).Denominator.Value.ToString();
                    }
                }
                catch (Exception) { }
                // Descrizione joins the value, a looked-up separator and the unit, and
                // Precisazioni uses the activity description instead of its codings.
                activityBindings.Add(new { Image = statusIcons.Images[15], Data = data, Tipo = StringLookup.StringDecoder.pCjQryxVRs(17872), Precisazioni = item.Detail.Description, Motivazi = "", Descrizione = valore + StringLookup.StringDecoder.pCjQryxVRs(9042) + unita, Scartato = (bool)item.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault(), Referenze = item.Detail.Status == CarePlan.CarePlanActivityStatus.OnHold ? "REFERENZA" : "" });
            }
            // Bound again now that the list holds typed rows: Mono's grid builds no columns for the
            // empty, untyped list it was bound to.
            observationsGrid.DataSource = null;
            // Assigning null first makes the grid drop its old binding, so the reassignment is
            // applied even though activityBindings is the same list object.
            observationsGrid.DataSource = activityBindings;
            AutoFitColumns();
        }
    }
}
