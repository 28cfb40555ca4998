/*
 * Turns the loaded care-plan bundles into a PDF list of activities and handles the patient-filter
 * and tab controls of the same form. The export reads the shared bundles, the grid's data source
 * and the patient adapter. It keeps only the activity groups the user ticked in a report dialog,
 * builds one HTML row per patient and group, and passes the HTML to GenericUtils.HtmlToPdf. The
 * filter handlers share the patientId field: picking a patient sets it, and choosing either of the
 * other filter buttons clears it.
 */
using Beans;
using Beans.Interface;
using Eu.Dedalus.MilleCommons.Utility;
using Hl7.Fhir.Model;
using log4net;
using MilleBridge.Adapter.Interface;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FlussiAcnVeneto.data;
using Utility;

namespace Elvetia.Selrivo
{
    public partial class frmFlussi : Form
    {
        /// <summary>
        /// Builds an HTML table of care activities from every loaded bundle, converts it to PDF at
        /// a user-chosen path and opens it. Any exception is logged and shown in an error dialog.
        /// </summary>
        private void btnExportList_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block resets the cursor, so every early return and every error path
                // restores it.
                Cursor.Current = Cursors.WaitCursor;
                string htmlForPdf = string.Empty;
                var frmReport = new frmReport();
                frmReport.ShowDialog();
                // Only the form's flags are read below; they outlive it.
                frmReport.Dispose();
                // Checked after the report dialog, so the user picks the groups before learning
                // that nothing is loaded.
                if (bundles.Count == 0)
                {
                    TopMostMessageBox.Show(Resources.Generale.cc94DC972F1FE427388148F1221DB03C5, Resources.AcnSelrivo.c447D97C6E9F947B6807D867AFA5C15B3, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                try
                {
                    // Per-group running totals across all bundles. They feed the dash-separated
                    // summary line, not the table.
                    int risultatoRicoveri = 0;
                    int risultatoReimpPrest = 0;
                    int risultatoAdpPrest = 0;
                    int risultatoAdiPrest = 0;
                    int risultatoPrelievi = 0;
                    int risultatoAodIadi = 0;
                    int risultatoVaccini = 0;
                    string numeroLotto = "Lotto n°";
                    List<string> risultati = new List<string>();
                    string tabella = string.Empty;
                    // The chosen month is always written as dd/MM/yyyy in Italian culture, while
                    // the extraction date uses the machine's short date format.
                    string header = " Utente:" + currentUser.Cognome + " " + currentUser.Nome + "  Data: " + monthPicker.Value.ToString("dd/MM/yyyy", CultureInfo.CreateSpecificCulture("it-IT")) + " Data Estrazione: " + DateTime.Now.ToShortDateString() + " ";
                    foreach (var item in bundles)
                    {
                        // A bundle with no CarePlan entry makes Find return null, so reading
                        // Resource throws; the outer catch then logs it and shows the error
                        // dialog.
                        var carePlan = (CarePlan)item.Entry.Find(x => x.Resource is CarePlan).Resource;
                        var ricoveri = carePlan.Activity.FindAll(x => x.Kind == CarePlan.CarePlanActivityKind.PatientTransferActivity);
                        var reimpegniPrestazioni = carePlan.Activity.FindAll(x => x.Kind == CarePlan.CarePlanActivityKind.ProcedureRequest);
                        var prelievi = carePlan.Activity.FindAll(x => x.Kind == CarePlan.CarePlanActivityKind.DiagnosticRequest);
                        var vaccini = carePlan.Activity.FindAll(x => x.Kind == CarePlan.CarePlanActivityKind.ImmunizationRecommendation);
                        // The patient id comes from the first string annotation on the care plan's
                        // Subject, not from the reference itself.
                        var idPaziente = (string)carePlan.Subject.Annotations(typeof(string)).FirstOrDefault();
                        var pz = patientAdapter.GetPatientFromId(idPaziente);
                        // This requires the binding source to hold a List<PatientRow> with a row
                        // whose Id equals the care plan id.
                        var daInviare = ((List<PatientRow>)bindingSource.DataSource).Find(x => x.Id == carePlan.Id).DaInviare;
                        if (ricoveri.Count > 0 && frmReport.ricovero)
                        {
                            // Each transfer activity must carry the admission-code extension. A
                            // missing one makes Find return null and the export fails.
                            var listToString = ricoveri.Select(x => x.Extension.Find(ext => ext.Url == @"Missioni" + "/" +  "Ricoveri/CodiceRicovero").Value.ToString()).ToList();
                            risultati.Add(string.Concat("<tr><td>", carePlan.Id, "</td><td>", pz.Cognome, "</td><td>", pz.Nome, "</td><td>", pz.CodiceFiscale, "</td><td>", string.Join(" ",listToString), "</td></tr>"));
                            risultatoRicoveri += ricoveri.Count;
                        }

                        if (reimpegniPrestazioni.Count > 0)
                        {
                            // Filtering with Exists before Find means activities without the
                            // extension are skipped instead of throwing. Only those that have it
                            // are counted.
                            var listToString = reimpegniPrestazioni.Where(x=> x.Extension.Exists(ext=> ext.Url == @"Codice Impegnativa")).Select(x => x.Extension.Find(ext => ext.Url == @"Codice Impegnativa").Value.ToString()).ToList();
                            if (listToString.Count > 0 && frmReport.accessi)
                            {
                                risultati.Add(@"<tr><td>" + ((daInviare)? "Numero Prenotazione" : carePlan.Id) + @"</td><td>" + pz.Cognome + @"</td><td>" + pz.Nome + @"</td><td>" + pz.CodiceFiscale + @"</td><td>" + string.Join(Environment.NewLine + " ", listToString) + @"</td></tr>");
                                risultatoReimpPrest += listToString.Count;
                            }

                            // Selects activities whose monitoring-code extension equals "AOD", so
                            // the cell repeats that code once per activity. Two such activities
                            // give "AOD AOD" and add 2 to risultatoAodIadi.
                            var listToStringAOD = reimpegniPrestazioni.Where(x => x.Extension.Exists(ext => ext.Url == @"Missioni" + "/" + @"Prestazioni" + "/" + @"Codice Monitoraggio" && ext.Value.ToString() == "AOD")).Select(x => x.Extension.Find(ext=> ext.Url == @"Missioni" + "/" +  @"Prestazioni" + "/" + @"Codice Monitoraggio").Value.ToString()).ToList();
                            if (listToStringAOD.Count > 0 && frmReport.domiciliari)
                            {
                                risultati.Add(@"<tr><td>"+ ((daInviare) ? "Numero Prenotazione" : carePlan.Id) +@"</td><td>" + pz.Cognome + @"</td><td>" + pz.Nome + @"</td><td>" + pz.CodiceFiscale + @"</td><td>"+ string.Join(" ",listToStringAOD)+ @"</td></tr>");
                                risultatoAodIadi += listToStringAOD.Count;
                            }

                            // Same selection for "IAD". These counts go into risultatoAdiPrest,
                            // not risultatoAodIadi.
                            var listToStringIADI = reimpegniPrestazioni.Where(x => x.Extension.Exists(ext => ext.Url == @"Missioni" + "/" + @"Prestazioni" + "/" + @"Codice Monitoraggio" && ext.Value.ToString() == "IAD")).Select(x => x.Extension.Find(ext=> ext.Url == @"Missioni" + "/" +  @"Prestazioni" + "/" + @"Codice Monitoraggio").Value.ToString()).ToList();
                            if (listToStringIADI.Count > 0 && frmReport.adi)
                            {
                                risultati.Add(@"<tr><td>"+((daInviare) ? "Numero Prenotazione" : carePlan.Id) + "</td><td>" + pz.Cognome + "</td><td>" + pz.Nome + "</td><td>" + pz.CodiceFiscale + "</td><td>" + string.Join( Environment.NewLine + " ",listToStringIADI)+ @"</td></tr>");
                                risultatoAdiPrest += listToStringIADI.Count;
                            }

                            var listToStringADP = reimpegniPrestazioni.Where(x => x.Extension.Exists(ext => ext.Url == @"Missioni" + "/" + @"Prestazioni" + "/" + @"Codice Monitoraggio" && ext.Value.ToString() == "ADP")).Select(x => x.Extension.Find(ext=> ext.Url ==  @"Missioni" + "/" + @"Prestazioni" + "/" + @"Codice Monitoraggio").Value.ToString()).ToList();

                            if (listToStringADP.Count > 0 && frmReport.adp)
                            {
                                risultati.Add(@"<tr><td>" + ((daInviare) ? "Numero Prenotazione" : carePlan.Id) + @"</td><td>" + pz.Cognome + @"</td><td>" + pz.Nome + @"</td><td>" + pz.CodiceFiscale + @"</td><td>" + string.Join(" ", listToStringADP) + @"</td></tr>");
                                risultatoAdpPrest += listToStringADP.Count;
                            }
                        }

                        // The sample-tube extension is read from every draw activity without an
                        // Exists check. The total counts all draw activities.
                        if (prelievi.Count > 0 && frmReport.ppip)
                        {
                            var listToString = prelievi.Select(x => x.Extension.Find(ext=> ext.Url == @"Missioni" + "/" +  @"Prelievi"+ "/" + "TipoProvetta").Value.ToString()).ToList();
                            risultati.Add(@"<tr><td>"+ ((daInviare)? "Numero Prenotazione" : carePlan.Id) + @"</td><td>" + pz.Cognome + @"</td><td>" + pz.Nome + @"</td><td>" + pz.CodiceFiscale + @"</td><td>" + string.Join(" ",listToString) + @"</td></tr>");
                            risultatoPrelievi += prelievi.Count;
                        }

                        if (vaccini.Count > 0 && frmReport.vaccini)
                        {
                            var listToString = vaccini.Select(x => x.Extension.Find(ext=> ext.Url == @"Missioni"+ "/" + @"Vaccinazioni" + "/" + "Malattia").Value.ToString()).ToList();
                            risultati.Add(@"<tr><td>"+((daInviare) ? "Numero Prenotazione" : carePlan.Id) + @"</td><td>" + pz.Cognome + @"</td><td>" + pz.Nome + @"</td><td>" + pz.CodiceFiscale + @"</td><td>"+ string.Join(" ", listToString)+ @"</td></tr>");
                            risultatoVaccini += vaccini.Count;
                        }
                    }

                    // Also reached when bundles exist but every ticked group is empty for all of
                    // them.
                    if (risultati.Count == 0)
                    {
                        TopMostMessageBox.Show(Resources.AcnSelrivo.a9188166DE2AD4FEF9AFFB19C97AF4152, Resources.AcnSelrivo.c8E2E9EC44C2F46A2B768EE9006EEB4F9, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Fixed order: commitments, AOD, admissions, vaccines, IAD, ADP, draws. For
                    // example, 3 commitments and 4 draws with nothing else give "3-0-0-0-0-0-4".
                    string riepilogo = risultatoReimpPrest + "-" + risultatoAodIadi + "-" + risultatoRicoveri + "-" + risultatoVaccini + "-" + risultatoAdiPrest + "-" + risultatoAdpPrest + "-" + risultatoPrelievi;
                    // Rows are sorted as whole HTML strings. Every row starts with the same
                    // "<tr><td>", so the first cell's text decides the order, then the surname.
                    tabella = @"<table>" + @"<tr>" + @"<th>Num. Prenotazione</th>" + @"<th>Cognome</th>" + @"<th>Nome</th>" + @"<th>CF</th>" + @"<th>Prestazioni</th>" + @"</tr>" + string.Join("", risultati.OrderBy(x => x)) + @"</table>";
                    htmlForPdf = "<p align=\"center\"> " + numeroLotto + " </p>" + "<p align=\"center\"> " + header + " </p>" + tabella + "<p align=\"center\"> " + riepilogo + " </p>";
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = Resources.AcnSelrivo.c68ED942137C74140AA85F97DC7B07272;
                // The default name ends with today's day, month and four-digit year, with no
                // separators.
                saveFileDialog.FileName = "ElencoLotto" + DateTime.Now.ToString("ddMMyyyy");
                saveFileDialog.Filter = Resources.AcnSelrivo.c55A8204256BC34E6DA8DAB48AB68752D;
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Cancelling the dialog skips the PDF entirely. The HTML built above is then
                // discarded.
                if (saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    var filename = saveFileDialog.FileName;
                    GenericUtils.HtmlToPdf(htmlForPdf, filename);
                    // Opens the new PDF once the conversion returns.
                    System.Diagnostics.Process.Start(filename);
                }
                return;
            }
            catch (Exception ex)
            {
                // Errors from the inner block, the PDF conversion or the file opening all end up
                // here as one logged error and a dialog.
                logger.Error(ex);
                TopMostMessageBox.Show("Errore nell'esportazione: " + ex.Message, "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Only asks for confirmation when the grid holds rows. Answering No sets Cancel, so the
        /// tab stays selected and the loaded rows are kept.
        /// </summary>
        private void ConfirmTabChange(object sender, TabControlCancelEventArgs e)
        {
            if (patientsGrid.Rows.Count > 0)
            {
                if (TopMostMessageBox.Show(Resources.Generale.c699FF576A0604A3A8B13B1F63BE1A869, Resources.AcnSelrivo.ca48Ca65546014E75BE898A72FC23624C, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs only while the by-code option is checked. It opens the patient finder and either
        /// applies the chosen patient or falls back to the all-patients filter.
        /// </summary>
        private void SelectPatient(object sender, EventArgs e)
        {
            if (radioSearchByCode.Checked)
            {
                FindPatient patient = new FindPatient();
                patient.ShowDialog();
                // SelectedID is read after Dispose, which works because it is a plain property of
                // the dialog object.
                patient.Dispose();
                if(patient.SelectedID != null)
                {
                    // patientId keeps the finder's identifier object. The adapter lookup uses its
                    // IdStr.
                    patientId = patient.SelectedID;
                    var pz = patientAdapter.GetPatientFromId(patientId.IdStr);
                    // The radio button's label shows the chosen patient's surname and name, so the
                    // active filter is visible.
                    radioSearchByCode.Text = pz.Cognome + " " + pz.Nome;
                    radioSearchByCode.Checked = true;
                    return;
                }
                else
                {
                    // With no selection, the filter is reset to "..." and all patients, so the
                    // by-code option never stays checked without a patientId.
                    patientId = null;
                    radioSearchByCode.Text = "...";
                    allPatientsRadio.Checked = true;
                }
                
            }
        }

        private void OnAllPatientsChecked(object sender, EventArgs e)
        {
            // The guard means only the button being checked clears the filter, not the same button
            // being unchecked.
            if (allPatientsRadio.Checked)
            {
                patientId = null;
            }
        }

        private void OnNoFilterChecked(object sender, EventArgs e)
        {
            // Same guard as the all-patients handler: with no filter, no single patient is
            // targeted.
            if (noFilterRadio.Checked)
            {
                patientId = null;
            }
        }
    }
}
