/*
 * Handlers for a monthly submissions window. They withdraw a patient's submitted CarePlan bundle
 * from the FHIR server, start an external exporter, import the practitioner's FHIR patients into
 * the local database, and fill a practitioner label. To withdraw, the handler takes the bundle
 * held in `bundles` for the selected row and removes its Observations. AddActivityResources then
 * appends PUT entries that mark the linked resources invalid, and the local CarePlan is swapped
 * for the server copy before DeleteCarePlan runs. CreateConnection depends on `providerFactory`,
 * which ImportPatientsToDatabase sets from its storage before it opens any connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Beans;
using Eu.Dedalus.MilleCommons.Utility;
using Hl7.Fhir.Model;
using MilleBridge;
using MilleBridge.Adapter;
using MilleBridge.Adapter.Interface;
using Bundle = Hl7.Fhir.Model.Bundle;

namespace Elvetia.Selrivo
{
    public partial class frmFlussi : Form
    {
        private void WithdrawSelectedSubmission(object sender, EventArgs e)
        {
            // With no selected cell the handler returns before any prompt, so nothing is read or
            // changed.
            if (patientsGrid.SelectedCells.Count == 0)
            {
                return;
            }
            // Only the first selected cell's row is used, even when cells of several rows are
            // selected.
            var dataGridRowIndex = patientsGrid.SelectedCells[0].RowIndex;
            // The prompt shows column 1 of the row; answering No ends the handler with nothing
            // touched.
            if (TopMostMessageBox.Show(
                    string.Format("Vuoi cancellare l'invio del paziente {0}?", patientsGrid.Rows[dataGridRowIndex].Cells[1].Value), "Attenzione",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                // IdMW and IdCasoVen are read from the row's bound object by reflection, so that
                // object must expose both as string properties; a missing one throws here, outside
                // the try, and the exception leaves the handler.
                var idMwPatient = new IdMwPatient((String)patientsGrid.Rows[dataGridRowIndex].DataBoundItem.GetType().GetProperty("IdMW")
                    .GetValue(patientsGrid.Rows[dataGridRowIndex].DataBoundItem));

                var idCasoVen = (String)patientsGrid.Rows[dataGridRowIndex].DataBoundItem.GetType().GetProperty("IdCasoVen")
                    .GetValue(patientsGrid.Rows[dataGridRowIndex].DataBoundItem);

                // The bundle is the one that holds the row's CarePlan (IdCasoVen is its id).
                var filtro = new Predicate<Bundle>(x =>
                    x.Entry.Exists(y => y.Resource is CarePlan && y.Resource.Id == idCasoVen)
                );

                // Find returns the first bundle whose entries hold this CarePlan id, or null when
                // none does.
                var bundle = bundles.Find(filtro);

                var dataSelezionata = monthPicker.Value;
                // Any day picked maps to day 1 of its month, so every day of one month reads the
                // same references entry; the key text follows the current culture's short date
                // format.
                var dataRiferimento = new DateTime(dataSelezionata.Year, dataSelezionata.Month, 1).ToShortDateString();
                // References are loaded before the try so that the catch can reset and save them.
                var references = dataAccess.GetReferences(dataRiferimento, idMwPatient);

                //Prelevo la risorsa CarePlan
                try
                {
                    //Rimuovo le entry con risorsa Observation (a bundle no longer listed is null
                    // here and takes the failure path below)
                    bundle.Entry = bundle.Entry.FindAll(x => !(x.Resource is Observation));

                    // The local CarePlan is taken before it is replaced, because
                    // AddActivityResources needs its activities and their outcome references.
                    var carePlan = (CarePlan)bundle.Entry.Find(x => x.Resource is CarePlan).Resource;

                    AddActivityResources(carePlan, bundle, idMwPatient);

                    // The server copy is read by the ResourceId stored for the month; a month with
                    // no entry in Data throws KeyNotFoundException into the catch.
                    bundle.Entry.Find(x => x.Resource is CarePlan).Resource =
                        fhirGateway.fhirService.Read<CarePlan>(references.Data[dataRiferimento].ResourceId);

                    // Only a Bundle result counts as success; any other result goes through the
                    // throw below into the same failure prompt.
                    var deletedElement = fhirGateway.fhirService.DeleteCarePlan(bundle);

                    if (deletedElement is Bundle)
                    {
                        // On success the month's entry is cleared: not queued, not in error, no
                        // resource id.
                        references.Data[dataRiferimento].IsInQueue = false;
                        references.Data[dataRiferimento].IsInError = false;
                        references.Data[dataRiferimento].ResourceId = "";

                        // Each Observation in the returned bundle gives the code in its first
                        // Coding, and that code is removed from PattiAziendali; codes not present
                        // are skipped.
                        foreach (var entry in ((Bundle)deletedElement).Entry.FindAll(x => x.Resource is Observation))
                        {
                            var codice = ((Observation)entry.Resource).Code.Coding[0].Code;
                            if (references.Data[dataRiferimento].PattiAziendali != null && references.Data[dataRiferimento].PattiAziendali.ContainsKey(codice))
                            {
                                references.Data[dataRiferimento].PattiAziendali.Remove(codice);
                            }
                        }

                        // The cleared references are saved before Estrai(false, false) runs.
                        dataAccess.SetReferences(idMwPatient, references);
                        Estrai(false, false);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch (Exception err)
                {
                    logger.Error(err);
                    // On any failure the user can answer Yes to clear the month's flags locally
                    // without a server confirmation; No leaves the stored references as they were.
                    if (TopMostMessageBox.Show("Impossibile cancellare l'invio del paziente",
                            "Errore durante l'invio vaccinazioni del paziente",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        references.Data[dataRiferimento].IsInQueue = false;
                        references.Data[dataRiferimento].IsInError = false;
                        references.Data[dataRiferimento].ResourceId = "";
                        dataAccess.SetReferences(idMwPatient, references);
                    }
                }
            }
        }

        /// <summary>
        /// Marks each linked Immunization as entered-in-error and each linked Observation as
        /// cancelled, adding them to the bundle as PUT entries. A linked resource that cannot be read
        /// or marked throws, so the withdraw is not sent; only a failed local vaccine update is passed over.
        /// </summary>
        private void AddActivityResources(CarePlan carePlan, Bundle bundle, IdMwPatient idMwPatient)
        {
            // Only ServiceRequest activities are handled in this loop, and only the first outcome
            // reference of each; references starting with "Observation" are skipped here.
            foreach (var act in carePlan.Activity.Where(x => x.Detail.Kind == CarePlan.CarePlanActivityKind.ServiceRequest))
            {
                try
                {
                    if(!act.OutcomeReference.FirstOrDefault().Reference.StartsWith("Observation"))
                    {
                        // The reference is relative, for example "Immunization/123", so the PUT
                        // URL becomes BaseUrl + "/Immunization/123" and FullUrl keeps the relative
                        // form.
                        var immunization = (Immunization)fhirGateway.fhirService.Read<Immunization>(act.OutcomeReference.FirstOrDefault().Reference);
                        immunization.Status = Immunization.ImmunizationStatusCodes.EnteredInError;
                        bundle.Entry.Add(new Bundle.EntryComponent()
                        {
                            FullUrl = act.OutcomeReference.FirstOrDefault().Reference,
                            Resource = immunization,
                            Request = new Bundle.RequestComponent()
                            {
                                Method = Bundle.HTTPVerb.PUT,
                                Url = fhirGateway.fhirService.BaseUrl + "/" + act.OutcomeReference.FirstOrDefault().Reference
                            }
                        });

                        // A new adapter is created for every activity, on the same connection
                        // parameters.
                        IVaccinoAdapter<Vaccino> vaccinoAdapter = new VaccinoAdapter(connectionParams);


                        // The vaccine id is the first string annotation of this activity.
                        var idVaccino = (String)act.Detail.Annotations((typeof(String))).FirstOrDefault();
                        // The local vaccine record is rewritten with its own stored values.
                        // CampagnaVaccinale true passes "3" and PercorsoVaccinale true passes "4",
                        // otherwise "". The anamnesis is the text before the first '|' of the
                        // first MotivoVaccinazione, or "" when the list is empty. A null Oscurato
                        // passes false.
                        var vaccinoDb = vaccinoAdapter.GetVaccinoByID(idVaccino, idMwPatient.IdStr);
                        var anamnesiFarmacologica = vaccinoDb.MotivoVaccinazione.Count > 0 ? vaccinoDb.MotivoVaccinazione[0].Split('|')[0] : "";
                        vaccinoAdapter.SetInformazioniAggiuntiveVaccino(idMwPatient.IdStr, idVaccino, vaccinoDb.SitoInoculo,
                            vaccinoDb.ViaDiSomministrazione, vaccinoDb.CampagnaVaccinale == true ? "3" : "", vaccinoDb.PercorsoVaccinale == true ? "4" : "", "",
                            anamnesiFarmacologica, vaccinoDb.CodicePip, vaccinoDb.CodiceIstatLuogoVaccinazione, vaccinoDb.CodiceDistrettoLuogoVaccinazione,
                            vaccinoDb.Oscurato??false);
                    }
                 
                }
                catch (Exception err)
                {
                    // Passed over only once the Immunization's entry is in the bundle.
                    if (!bundle.Entry.Exists(x => x.Resource is Immunization && x.FullUrl == act.OutcomeReference.FirstOrDefault().Reference))
                    {
                        // The rethrow keeps the original exception and reaches the withdraw
                        // handler's catch, so the delete is never sent.
                        throw;
                    }
                }
            }

            // Every Observation-kind activity is handled, again by its first outcome reference
            // only; one unreadable Observation rethrows at the catch below and aborts the whole
            // withdraw.
            foreach (var act in carePlan.Activity.Where(x => x.Detail.Kind == CarePlan.CarePlanActivityKind.Observation))
            {
                try
                {
                    var observation = (Observation)fhirGateway.fhirService.Read<Observation>(act.OutcomeReference.FirstOrDefault().Reference);
                    // The Observation gets a PUT entry in the same shape as the Immunization
                    // entries above.
                    observation.Status = ObservationStatus.Cancelled;
                    bundle.Entry.Add(new Bundle.EntryComponent()
                    {
                        FullUrl = act.OutcomeReference.FirstOrDefault().Reference,
                        Resource = observation,
                        Request = new Bundle.RequestComponent()
                        {
                            Method = Bundle.HTTPVerb.PUT,
                            Url = fhirGateway.fhirService.BaseUrl + "/" + act.OutcomeReference.FirstOrDefault().Reference
                        }
                    });

                }
                catch (Exception err)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs a late-bound exporter for the month picked, under the current user's credentials.
        /// </summary>
        private void InvokeExternalExporter()
        {
            var opzioni = dataAccess.storage.GetGenericUserOpzioni(currentUser.IdMw.IdStr, "EXPORT_ASL_OPTION");
            // Only the first stored option value is used; when there is none, or it is empty, the
            // user's own CodiceAsl is used instead.
            var codiceAsl = opzioni != null && opzioni.Count > 0 ? opzioni[0].valore : "";
            if (string.IsNullOrEmpty(codiceAsl))
            {
                codiceAsl = currentUser.CodiceAsl;
            }

            var progId = "EXPORTER_PROG_ID";
            var exportMethod = "EXPORTER_METHOD";
            var primoParametro = "EXPORTER_ARG_1";
            var secondoParametro = "EXPORTER_ARG_2";
            // The username is passed in upper case and the password in lower case.
            var username = currentUser.Username.ToUpper();
            var password = currentUser.Password.ToLower();
            // Year and month are appended as plain integers without padding, so month 3
            // contributes "3", not "03".
            var percorso = "EXPORT_PATH_PREFIX" + codiceAsl + "EXPORT_PATH_YEAR" + monthPicker.Value.Year.ToString() +
                           "EXPORT_PATH_MONTH" + monthPicker.Value.Month.ToString() + "EXPORT_PATH_SUFFIX";
            try
            {
                // Both directories are created before the exporter runs if they do not exist yet.
                if (!Directory.Exists("EXPORT_DIR_1"))
                {
                    Directory.CreateDirectory("EXPORT_DIR_1");
                }
                if (!Directory.Exists("EXPORT_DIR_2"))
                {
                    Directory.CreateDirectory("EXPORT_DIR_2");
                }

                // The exporter is a late-bound COM object created from its ProgID; a failure to
                // create or invoke it is logged and shown.
                var exporter = Activator.CreateInstance(Type.GetTypeFromProgID(progId));
                // The five arguments are passed by position, so their order must match the
                // exporter method's signature.
                exporter.GetType().InvokeMember(exportMethod, BindingFlags.InvokeMethod, null, exporter,
                    new object[] { primoParametro, secondoParametro, username, password, percorso });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // A failure is both logged and shown with its message; the method does not
                // rethrow.
                TopMostMessageBox.Show("Errore nell'esportazione: " + ex.Message, "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fetches the practitioner's patients from FHIR, then upserts a MILLEWARE_PAZIENTI row for
        /// each local PAZIENTI row with a matching fiscal code; FHIR time and database time are
        /// timed separately.
        /// </summary>
        private void ImportPatientsToDatabase()
        {
            var timer = Stopwatch.StartNew();
            try
            {
                var region = DAO.Millewin.ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("veneto", "asl", currentUser.CodiceRegione);
                var fhirBundle = fhirGateway.fhirService.GetMyPatients(currentUser.CodiceFiscale, region);
                timer.Stop();
                var fhirTime = timer.Elapsed;
                timer.Restart();

                using (var storage = new MilleDbStorage(connectionParams))
                {
                    // `providerFactory` must be set before the loop, because CreateConnection
                    // builds each connection from it.
                    providerFactory = storage.ProviderFactory;

                    foreach (var entryComponent in fhirBundle.Entry)
                    {
                        // A missing identifier, or an entry that is not a Patient, throws here
                        // into the outer catch, which stops the remaining entries; rows already
                        // written stay and `dataLoaded` stays false.
                        var codiceFiscale = ((Patient)entryComponent.Resource).Identifier.Find(x => x.System == "https://sanita.regione.veneto.it/idsan-open/codiceFiscale").Value;
                        var codiceRegionale = ((Patient)entryComponent.Resource).Identifier.Find(x => x.System == "https://sanita.regione.veneto.it/idsan-open/codiceRegionale").Value;
                        using (var connection = CreateConnection())
                        using (var cmd = connection.CreateCommand())
                        {
                            // Each FHIR patient opens its own connection, and the fiscal code is
                            // quoted through EscapeSqlLiteral.
                            cmd.CommandText = @"SELECT PAZIENTI.ID FROM PAZIENTI WHERE PAZIENTI.CFISCALE=" + EscapeSqlLiteral(codiceFiscale) + "";

                            // Several local patients sharing one fiscal code are each upserted.
                            using (var dr = cmd.ExecuteReader())

                                while (dr.Read())
                            {

                                    var idPaziente = dr[0].ToString();
                                    if (idPaziente != null)
                                    {
                                        // A null result means no row exists for this patient, so
                                        // one is inserted; otherwise the existing row is updated.
                                        var codPaziente = storage.ScalarExecute("SELECT MILLEWARE_PAZIENTI.COD_PAZIENTE FROM MILLEWARE_PAZIENTI WHERE MILLEWARE_PAZIENTI.COD_PAZIENTE=" + idPaziente + "");

                                        if (codPaziente == null)

                                        {

                                            // A new row uses the local patient id as both
                                            // COD_PAZIENTE and ID_MW, a new Uid6, the current
                                            // user's id as operator and the regional code as
                                            // COD_SISTEMA.
                                            storage.SqlExecute(

                                                "INSERT INTO MILLEWARE_PAZIENTI (COD_PAZIENTE, ID_MW, UID6, USERNAME_OPERATORE, DATAORAOP, COD_SISTEMA, LAST_UPDATE) VALUES (" +
                                                            idPaziente + "," + idPaziente + "," +
                                                        MilleBridgeUtility.getUid6() + "," +

                                                            currentUser.IdMw.IdStr + ",now()," +
                                                            EscapeSqlLiteral(codiceRegionale) + ",now())");
                                        }
                                        else
                                        {
                                            // An existing row only gets a new COD_SISTEMA and
                                            // LAST_UPDATE.
                                            storage.SqlExecute(
                                                "UPDATE MILLEWARE_PAZIENTI SET COD_SISTEMA = " + EscapeSqlLiteral(codiceRegionale) + ", LAST_UPDATE = now() WHERE COD_PAZIENTE = " +
                                                idPaziente + "");
                                        }
                                    }      
                                } 
                        }
                    }

                    // The database time covers everything since the restart after the FHIR call.
                    var dbTime = timer.Elapsed;
                    logger.Debug(string.Format("Tempo richiesta FHIR: {0}, pazienti: {1}, tempo database: {2}",
                        fhirTime.ToString(@"hh\:mm\:ss"), fhirBundle.Entry.Count, dbTime.ToString(@"hh\:mm\:ss")));
                    timer.Reset();
                }
                // Set only when the fetch and every row succeed.
                dataLoaded = true;
            }
            catch (Exception err)
            {
                logger.Error(err);
            }
        }

        /// <summary>
        /// Null becomes the bare keyword NULL; any other value is wrapped in single quotes with
        /// inner quotes doubled, so l'asl becomes 'l''asl'.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// The caller owns the returned reader; closing it also closes the connection, because of
        /// CommandBehavior.CloseConnection.
        /// </summary>
        public DbDataReader SqlReader(string sql)
        {
            DbDataReader result = null;
            DbConnection connection = null;

            try
            {
                connection = CreateConnection();
                using (var cmd = connection.CreateCommand())
                {

                    cmd.CommandText = sql;
                    // The connection stays open for the reader and closes when the caller closes it.
                    result = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

                }
            }
            catch (Exception ex)
            {
                // On failure only the connection opened here is disposed before the exception is
                // rethrown.
                connection?.Dispose();
                throw ex;
            }

            return result;

        }
        /// <summary>
        /// Every call returns a new, already opened connection that the caller must dispose.
        /// </summary>
        protected internal DbConnection CreateConnection()
        {
            var connection = providerFactory.CreateConnection();
            connection.ConnectionString = connectionParams.ConnectionString();
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Shift+F10 opens a modal grid bound directly to `appSettings`, so edits change the live
        /// settings object; the form is disposed once it closes.
        /// </summary>
        private void ShowSettingsOnShiftF10(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F10 && e.Modifiers == Keys.Shift)
            {
                var frm = new Form { Text = "Impostazioni" };

                var pg = new PropertyGrid();
                pg.SelectedObject = appSettings;

                pg.Dock = DockStyle.Fill;
                frm.Controls.Add(pg);
                frm.ShowDialog();
                frm.Dispose();
            }
        }

        private void OnFormKeyUp(object sender, KeyEventArgs e)
        {
        }


        /// <summary>
        /// Shows the practitioner's group-medicine code, using its catalog description when a
        /// catalog entry with a non-empty code matches, otherwise the raw code. When no code is
        /// stored it calls SelectMgiCode, and any error is only logged.
        /// </summary>
        private void LoadPractitionerLabel(object sender, EventArgs e)

        {
            try
            {
                var references = observationFlussi.dataRepository.GetReferences("", null);
                logger.Debug("References.PractitionerMGI:" + references.PractitionerMGI);
                if (!string.IsNullOrEmpty(references.PractitionerMGI))
                {
                    var medicinadigruppoSel = IntegratedGroupMedicineCatalog.MedicineDiGruppoIntegrata.Find(x => x.codice.Equals(references.PractitionerMGI));
                    if(medicinadigruppoSel != null && medicinadigruppoSel.codice != null && !string.IsNullOrEmpty(medicinadigruppoSel.codice))
                    {
                        mgiLink.Text = medicinadigruppoSel.descrizione;
                    }
                    else
                    {
                        mgiLink.Text = references.PractitionerMGI;
                    }

                  
                }
                else
                {
                    SelectMgiCode();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            
        }
    }
}
