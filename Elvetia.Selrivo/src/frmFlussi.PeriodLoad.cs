/*
 * Loads FHIR care plans or observations into the form's shared `bundles` list and handles the
 * form's UI events around that load. Text in the filter box switches each loader from a date-range
 * search to a direct read by resource ID. When the box is empty, the search uses the fiscal code
 * of the logged-in user or of the patient in `patientId`. An empty result throws
 * EmptyPatientListException. `SetBusyState` sets `isBusy`, which the closing handler checks, and
 * the resend handlers keep `forceResendAll` and `appSettings.ForzaReinvioDiTutto` in step.
 */
using Beans;
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using Millennium.Common;
using Elvetia.Selrivo;
using Eu.Dedalus.MilleCommons.Beans;
using Eu.Dedalus.MilleCommons.Utility;
using log4net;
using MilleBridge.Adapter.Interface;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Elvetia.Selrivo
{
    public partial class frmFlussi : Form
    {
        /// <summary>
        /// Runs one of three queries: a read by the ID in the filter box, a search by the current
        /// user's fiscal code when `patientId` is null, or a search by the selected patient's
        /// fiscal code. It then stores one single-entry Bundle per result in `bundles`.
        /// </summary>
        private void LoadCarePlans(DateTime dataIni, DateTime dataFin)
        {
            // Only the two Search calls fill this through `ref`. After a read by ID it stays null,
            // so the outcome check further down is skipped.
            OperationOutcome outcome = null;

            Bundle responseBundle = new Bundle();

            
            // Filter text takes precedence over `patientId`, so a typed ID is read even when a
            // patient is selected.
            if (!string.IsNullOrEmpty(filterTextBox.Text))
            {
                //Ricerca puntuale su IdMSg
                Resource res = fhirGateway.fhirService.Read<CarePlan>("CarePlan/" + filterTextBox.Text);
                if (res != null)
                {
                    if (res is CarePlan)
                    {
                        // `Total` is set to 1 by hand so the `Total > 0` check below accepts this
                        // single read result.
                        responseBundle = new Bundle()
                        {
                            Total = 1,
                            Entry = new List<Bundle.EntryComponent>()
                            {
                                new Bundle.EntryComponent()
                                {
                                    Resource = res
                                }
                            }
                        };
                    }

                    if (res is OperationOutcome)
                    {
                        // Any OperationOutcome from the read ends in an Exception with the matched
                        // issue's diagnostics, or the fixed message about an invalid ID.
                        OperationOutcome.IssueComponent issueComponent = ((OperationOutcome)res).Issue.Find(x => x.Expression.Contains("_id"));

                        throw new Exception(issueComponent?.Diagnostics ?? "Valore inserito nel campo ID non valido");
                    }
                }
                else
                {
                    // A null read returns before `bundles` is reassigned, so the list from the
                    // previous load stays in place and no exception is raised.
                    return;
                }
            }
            else if (patientId == null)
            {
                // Both period bounds are inclusive (`ge` and `le`) and carry only the day in
                // yyyy-MM-dd form, so the time part of the dates is dropped. The subject is
                // matched as system|value on the fiscal-code naming system.
                string[] searchParameters = new string[]
                            {
                                "subject.identifier=http://arsenal.it/fhir/NamingSystem/codicefiscale" + "|" + currentUser.CodiceFiscale,
                                "periodo=ge" + dataIni.ToString("yyyy-MM-dd"),
                                "periodo=le" + dataFin.ToString("yyyy-MM-dd")
                            };

                responseBundle = fhirGateway.fhirService.Search<CarePlan>(searchParameters, ref outcome);
            }
            else
            {
                // The fiscal code comes from the patient record found by `patientId.IdStr`, not
                // from `currentUser`.
                Beans.Interface.IPazienteBase paziente = patientAdapter.GetPatientFromId(patientId.IdStr);

                string[] searchParameters = new string[]
                            {
                                "subject.identifier=http://arsenal.it/fhir/NamingSystem/codicefiscale" + "|" + paziente.CodiceFiscale,
                                "periodo=ge" + dataIni.ToString("yyyy-MM-dd"),
                                "periodo=le" + dataFin.ToString("yyyy-MM-dd")
                            };

                responseBundle = fhirGateway.fhirService.Search<CarePlan>(searchParameters, ref outcome);
            }

            if (outcome != null)
            {
                // Any outcome the search reported is passed on before the bundle's count is
                // examined.
                Flussi.GenerateErrorFromOperationOutcome(outcome);
            }

            // `bundles` is replaced before the count check, so a failed load leaves it as an empty
            // list when the exception below is thrown.
            bundles = new List<Bundle>();

            if (responseBundle.Total > 0)
            {
                foreach (Bundle.EntryComponent entry in responseBundle.Entry)
                {
                    // Each entry gets its own Bundle, so three care plans give three bundles of
                    // one entry each. LoadObservations instead gathers all entries into one
                    // bundle.
                    bundles.Add(new Bundle() { Entry = new List<Bundle.EntryComponent>() { entry } });
                }
            }
            else 
            {
                // Reached for an empty search, and for a read that returned neither a CarePlan nor
                // an OperationOutcome. In that case `responseBundle` is still the new Bundle whose
                // `Total` was never set, so the comparison above is false.
                throw new EmptyPatientListException();
            }
        }

        /// <summary>
        /// Follows the same read-or-search pattern as LoadCarePlans, but goes through
        /// `observationFlussi` and never looks at `patientId`.
        /// </summary>
        private void LoadObservations(DateTime dataIni, DateTime dataFin)
        {
            Bundle bundle = new Bundle();
            if (!string.IsNullOrEmpty(filterTextBox.Text))
            {
                Resource res = observationFlussi.fhirService.Read<Observation>("Observation/" + filterTextBox.Text);
                if (res != null)
                {
                    if (res is Observation)
                    {
                        bundle = new Bundle()
                        {
                            Total = 1,
                            Entry = new List<Bundle.EntryComponent>()
                            {
                                new Bundle.EntryComponent()
                                {
                                    Resource = res
                                }
                            }
                        };
                    }


                    if (res is OperationOutcome)
                    {
                        // Find returns null when no issue mentions "_id", which leaves both texts
                        // empty.
                        OperationOutcome.IssueComponent issueComponent = ((OperationOutcome)res).Issue.Find(x => x.Expression.Contains("_id"));
                        string diagnostic = issueComponent?.Diagnostics;
                        string details = issueComponent?.Details?.Coding?.FirstOrDefault()?.Display;

                        // The diagnostics text wins over the display of the first detail coding.
                        // The fixed message is used only when both are empty.
                        if (string.IsNullOrEmpty(diagnostic) && string.IsNullOrEmpty(details))
                        {
                            throw new Exception("Valore inserito nel campo ID non valido");
                        }
                        else
                        {
                            throw new Exception(!string.IsNullOrEmpty(diagnostic) ? diagnostic : details);
                        }

                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                OperationOutcome outcome = null;

                // With `DisservizioSuSearch` on, the identifier value is the literal "MW" instead
                // of the user's fiscal code.
                string nomeSistema  = appSettings.DisservizioSuSearch ? "MW" : currentUser.CodiceFiscale;

                string[] searchParameters = new string[]
                {
                                "subject.identifier=http://arsenal.it/fhir/NamingSystem/codicefiscale" + "|" + nomeSistema,
                                "periodo=ge" + dataIni.ToString("yyyy-MM-dd"),
                                "periodo=le" + dataFin.ToString("yyyy-MM-dd")
                };


                bundle = observationFlussi.fhirService.Search<Observation>(searchParameters, ref outcome);

                if (outcome != null)
                {
                    Flussi.GenerateErrorFromOperationOutcome(outcome);
                }
            }


            bundles = new List<Bundle>();
            // One Bundle is added first so that every entry goes into `bundles[0]`. For example,
            // five observations give a list holding one bundle with five entries.
            bundles.Add(new Bundle());


            if (bundle.Total > 0)
            {
                foreach (Bundle.EntryComponent entry in bundle.Entry)
                {
                    bundles[0].Entry.Add(entry);
                }
            }
            else
            {
                throw new EmptyPatientListException();
            }
        }

        /// <summary>
        /// The grids are refilled only when LoadCarePlansAsync returns true; a false result leaves
        /// them as they were. Exceptions from the load or the refill are written to the console box
        /// and the logger and are not rethrown.
        /// </summary>
        private async System.Threading.Tasks.Task RunPeriodLoadAsync(string dataInizioPeriodo, CancellationToken cancellationToken)
		{
            bool result = false;
            try
            {
                // The continuation comes back to the UI thread, where the grid and text box calls
                // below must run.
                result = await this.LoadCarePlansAsync(dataInizioPeriodo, cancellationToken).ConfigureAwait(continueOnCapturedContext: true);

                if (result)
                {
                    // Rows are cleared before each bind so the refilled grids do not keep rows
                    // from the previous period.
                    observationsGrid.Rows.Clear();
                    BindObservationsGrid();
                    patientsGrid.Rows.Clear();
                    FillPatientsGrid();

                    try
                    {
                        // The empty catch covers a patients grid with no rows, where indexing row
                        // 0 throws.
                        patientsGrid.Rows[0].Selected = false;
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // The message, then the inner message if present, are appended after the
                // call-stack text, and the same items go to the log below.
                consoleRichTextBox.AppendText(CommonManager.GetCallStackInfo());
                consoleRichTextBox.AppendText(Environment.NewLine);
                consoleRichTextBox.AppendText(ex.Message);
                if (ex.InnerException != null)
                {
                     consoleRichTextBox.AppendText(Environment.NewLine);
                     consoleRichTextBox.AppendText(ex.InnerException.Message);
                }
                 consoleRichTextBox.AppendText(Environment.NewLine);

                 consoleRichTextBox.ScrollToCaret();
                 frmFlussi.logger.Error(ex.Message);
                if (ex.InnerException != null)
                {
                     frmFlussi.logger.Error(ex.InnerException.Message);
                }

                 frmFlussi.logger.Error(CommonManager.GetCallStackInfo());
            }
        }


        private void LinkLabelMGI_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SelectMgiCode();
        }

        private void ShowPdsSelectionToolTip(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The tooltip is chosen from `mgiLink.Tag`: blank gives "not selected", the
            // unknown-marker prefix gives "unknown", and any other value is shown as the selection
            // date.
            if (string.IsNullOrWhiteSpace((string)mgiLink.Tag)) { toolTip.SetToolTip(sender as Control, "PDS o MMG non selezionato da iti 41"); return; }
            if (((string)mgiLink.Tag).StartsWith("PDS o MMG sconosciuto")) { toolTip.SetToolTip(sender as Control, "PDS o MMG sconosciuto"); return; }

            toolTip.SetToolTip(sender as Control, "PDS o MMG selezionato da iti 41 in data : " + mgiLink.Tag);
        }

        private void OnPractitionerLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The period is the first day of the month picked in `monthPicker`, rendered as a
            // short date in the current culture.
            string periodo = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1).ToShortDateString();

            JsonReference aziendaDaCodiceMGi = observationFlussi.dataRepository.GetReferences(periodo, null);
            // Three tooltips are possible: company missing, the unknown marker, or the assigned
            // value. The extra braces below are plain blocks and change no flow.
            if (string.IsNullOrWhiteSpace(aziendaDaCodiceMGi.PractitionerResource))
            {
                toolTip.SetToolTip(sender as Control, "Azienda non trovata nel DB MMG");
                return;
            }
            {
                if (aziendaDaCodiceMGi.PractitionerResource.StartsWith("Azienda DB MMG sconosciuto"))
                {
                    toolTip.SetToolTip(sender as Control, "Azienda DB MMG sconosciuto");
                    return;
                }
            }
            {
                toolTip.SetToolTip(sender as Control, "Azienda DB MMG assegnata:" + aziendaDaCodiceMGi.PractitionerResource);
            }
        }

        private void OnRowContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Lets the user pick an MGI code in a modal dialog seeded with the stored code and the
        /// user's ASL code. The choice is saved back through `agreementDataAccess`, and the link
        /// text is then updated.
        /// </summary>
        private void SelectMgiCode()
        {
            void SetLabel()
            {

				JsonReference res = agreementDataAccess.GetReferences("", null);

				frmMGI frmMgi = new frmMGI(res.PractitionerMGI, currentUser.CodiceAsl);
                frmMgi.ShowDialog();

                // The code is read before Dispose. The return value of ShowDialog is ignored, so
                // whatever `CodiceMGI` holds after closing is stored, even if it is empty.
                res.PractitionerMGI = frmMgi.CodiceMGI;
                frmMgi.Dispose();

                agreementDataAccess.SetReferences(null, res);

                if (!string.IsNullOrEmpty(res.PractitionerMGI))
                {
                    // The link shows the catalog description when the code is found with a
                    // non-empty `codice`; otherwise it falls through to the raw code.
                    MedicinaDiGruppo searchResult = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata.Find(med => med.codice == res.PractitionerMGI);

                    if (searchResult != null)
                    {
                        if (!string.IsNullOrEmpty(searchResult.codice))
                        {
                            mgiLink.Text = searchResult.descrizione;
                            return;
                        }
                    }
                    mgiLink.Text = res.PractitionerMGI;
                }
                else
                {
                    // With no code chosen the link shows the same marker text that ShowPdsSelectionToolTip
                    // checks for.
                    mgiLink.Text = "PDS o MMG sconosciuto";
                }

            }
            SetLabel();
        }



        private void OnTabSelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab 0 shows the left panel and all filter controls. Any other tab collapses that
            // panel and leaves only `allPatientsRadio` visible. Both branches unbind the two
            // grids.
            if (tabControl.SelectedIndex == 0)
            {
                observationsGrid.DataSource = null;
                patientsGrid.DataSource = null;
                mainSplitter.Panel1Collapsed = false;
                mainSplitter.Panel1.Show();
				radioSearchByCode.Visible = true;
				allPatientsRadio.Visible = true;
				noFilterRadio.Visible = true;
				filterLabel.Visible = true;

            }
            else
            {
                observationsGrid.DataSource = null;
                patientsGrid.DataSource = null;
                mainSplitter.Panel1Collapsed = true;
                mainSplitter.Panel1.Hide();
                radioSearchByCode.Visible = false;
				allPatientsRadio.Visible = true;
				noFilterRadio.Visible = false;
				filterLabel.Visible = false;
            }
        }

        private void OnTabIndexChanged(object sender, EventArgs e)
        {
         
        }

        private void OnNoOpSecond(object sender, EventArgs e)
        {

        }

        private void OnIdTextChanged(object sender, EventArgs e)
        {
            // Typing an ID hides the month picker and clears `patientId`. Once the box is emptied
            // again, a search uses the logged-in user's fiscal code rather than the earlier
            // patient's.
            if (!string.IsNullOrEmpty(filterTextBox.Text))
            {
                monthPicker.Visible = false;
                patientId = null;
            }
            else
            {
                monthPicker.Visible = true;
            }
        }

        /// <summary>
        /// `Lock` is inverted partway through, so after that it means "controls enabled". A call
        /// with true shows the progress group, runs the marquee at 20, sets `isBusy` and disables
        /// the panels and grid scrollbars. A call with false reverses all of this and restores the
        /// window state saved by the last call with true.
        /// </summary>
        private void SetBusyState(bool Lock)
        {
            try
            {
                if (Lock)
                {
                    // The window state is saved only when locking, so an unlock without a prior
                    // lock restores whatever value the field already held.
                    previousWindowState = this.WindowState;
                }

                this.progressGroup.Visible = Lock;
                Lock = !Lock;
                this.progressBar.Style = ProgressBarStyle.Marquee;
                this.progressBar.MarqueeAnimationSpeed = Lock ? 0 : 20;
                this.isBusy = !Lock;

                this.controlsPanel.Enabled = Lock;
                this.panelFiltri.Enabled = Lock;
                this.observationsGrid.ScrollBars = Lock ? ScrollBars.Both : ScrollBars.None;
                this.patientsGrid.ScrollBars = Lock ? ScrollBars.Both : ScrollBars.None;
                if (Lock)
                {
                    this.WindowState = previousWindowState;
                    this.Activate();
                    this.BringToFront();
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void OnFormClosingWhileBusy(object sender, FormClosingEventArgs e)
        {
            // While `isBusy` is set by SetBusyState, closing is cancelled and a message is shown
            // instead.
            if (isBusy)
            {
                TopMostMessageBox.Show("Proseguire l'operazione prima di chiudere");
                e.Cancel = true;
            }
        }



        private void OnCancelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Signals the shared cancellation source; any token taken from it sees the request.
            cancellationSource.Cancel();
        }

        private void OnMenuButtonClick(object sender, EventArgs e)
        {

        }

        private void selFlussoCorrente_Click(object sender, EventArgs e)
        {
            // The only difference from OnUncheckResendAll is that this handler checks
            // `confirmCheck`. Both clear the grids and reset both resend flags.
            forceResendAll = false;
            this.observationsGrid.DataSource = null;
            this.patientsGrid.DataSource = null;
            confirmCheck.Checked = true;
            appSettings.ForzaReinvioDiTutto = false;
            statusLabel.Text = "";
        }

        private void OnUncheckResendAll(object sender, EventArgs e)
        {
            forceResendAll = false;
            this.observationsGrid.DataSource = null;
            this.patientsGrid.DataSource = null;
            confirmCheck.Checked = false;
            appSettings.ForzaReinvioDiTutto = false;
            statusLabel.Text = "";
        }

        private void OnForceResendChecked(object sender, EventArgs e)
        {
            // The local field and the app setting are set together, and the grids are left bound.
            forceResendAll = true;
            appSettings.ForzaReinvioDiTutto = true;
            statusLabel.Text = "ATTENZIONE ! RINVIO TUTTI i Flussi DS";
        }
    }
}
