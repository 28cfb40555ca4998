/*
 * Lists and sends one month's FHIR flows for the logged-in practitioner: care plans per patient on
 * the first tab and company-agreement Observations on the second. The constructor finds the
 * regional server for the practitioner's region, obtains a SAML assertion and gives its Base64
 * form to two Flussi instances that differ only in their data access. Estrai runs the dated load
 * for the chosen tab and then RefreshPatients or the parameterless LoadObservations, which turn
 * the bundles list into grid rows. btnInvio_Click builds and sends the month's bundles, then calls
 * Estrai again. Each month's stored state is looked up under the first day of the chosen month as
 * a short date string.
 */
namespace Elvetia.Selrivo {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Diagnostics;
	using System.Drawing;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml.Linq;
	
	using Eu.Dedalus.MilleCommons.Utility;
	
	using Hl7.Fhir;
	using Hl7.Fhir.Model;
	using Hl7.Fhir.Rest;
	using Hl7.Fhir.Serialization;
	
	using log4net;
	
	using MilleBridge.Adapter.Interface;
	
	using Newtonsoft.Json;
	
	using Beans;
	
	using FlussiAcnVeneto.data;
	
	using Millennium.Millewin.Contract;
	
	using MilleBridge.Adapter;
	
	using Utility;
	
	
	public partial class frmFlussi : Form {
		
		private static readonly ILog logger = LogManager.GetLogger(typeof(frmFlussi));
		
		private readonly IPdsUser currentUser;
		private readonly DBConnectionParams connectionParams;
		private System.Data.Common.DbProviderFactory providerFactory;
		private readonly IPatientAdapter<IPaziente> patientAdapter;
		private readonly Settings appSettings = new Settings();
		private readonly MillewinFlussiDataAccess dataAccess;
		private readonly MillewinPattiAziendaliDataAccess agreementDataAccess;
		/// <summary>The care flows: CarePlans read, built and sent.</summary>
		private readonly Flussi fhirGateway;
		/// <summary>The company agreements: Observations read, built and sent.</summary>
		private readonly Flussi observationFlussi;
		/// <summary>
		/// The bundles the grids are built from, read by RefreshPatients, LoadObservations and the
		/// XML view of the observation grid, which shows the first one.
		/// </summary>
		private List<Bundle> bundles = new List<Bundle>();
		/// <summary>
		/// FHIR Patients read from the server, keyed by the CarePlan subject reference; Estrai
		/// clears it before each care-plan Ricerca, so each reference is read at most once per
		/// search.
		/// </summary>
		private readonly Dictionary<string, Patient> patientCache = new Dictionary<string, Patient>();
		/// <summary>The patient Ricerca is limited to; null for all patients.</summary>
		private IdMwPatient patientId;
		/// <summary>
		/// Replaced at the start of every Invia, so a cancellation from an earlier send cannot stop
		/// the next one.
		/// </summary>
		private CancellationTokenSource cancellationSource = new CancellationTokenSource();
		private readonly BindingSource bindingSource = new BindingSource();
		private readonly BindingSource activityBindings = new BindingSource();
		private readonly ToolTip toolTip = new ToolTip();
		private readonly RichTextBox consoleRichTextBox = new RichTextBox();
		private FormWindowState previousWindowState;
		private string sortState = "ASC";
		private string sortColumn;
		private bool forceResendAll;
		private bool isBusy;
		/// <summary>
		/// True after RefreshPatients when at least one care-plan row is marked to send.
		/// </summary>
		private bool hasPendingRows;
		/// <summary>Set once the practitioner's patients have been imported from the regional server.</summary>
		private bool dataLoaded;
		
		public frmFlussi(IMillewin millewin) {
			InitializeComponent();
			currentUser = millewin.User;
			// The connection parameters come from the host database's connection string and are
			// used here only by the patient adapter.
			connectionParams = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());
			patientAdapter = new PatientAdapter(connectionParams);
			dataAccess = new MillewinFlussiDataAccess(currentUser.IdMw);
			agreementDataAccess = new MillewinPattiAziendaliDataAccess(currentUser.IdMw);
			// The regional server's address is kept in the host's settings under the practitioner's region.
			string baseUrl = DAO.Millewin.ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("FhirManager", "Regions", currentUser.CodiceRegione);
			// The practitioner's CodiceFiscale is passed in both identity positions; only the
			// Assertion text of the result is kept.
			var assertion = VenetoCommon.VenetoCommon.GetSamlAssertionByCF_VENETO(baseUrl, currentUser.CodiceFiscale, currentUser.CodiceFiscale, millewin, null, null, null).Assertion;
			// The token is the Base64 of the assertion's UTF-8 bytes; both Flussi instances share
			// it and the same base URL.
			string tokenSaml = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(assertion));
			fhirGateway = new Flussi(currentUser.IdMw, baseUrl, appSettings, dataAccess, tokenSaml, logger);
			observationFlussi = new Flussi(currentUser.IdMw, baseUrl, appSettings, agreementDataAccess, tokenSaml, logger);
		}
		
		/// <summary>
		/// Builds one PatientRow per bundle and binds the sorted list to patientsGrid. A failure on
		/// one bundle is logged and only that row is lost. carePlan and entry live outside the
		/// loop, so after it they hold the last bundle's CarePlan, whose authors set the two links.
		/// </summary>
		private void RefreshPatients() {
			var inviaEnabled = false;
			CarePlan carePlan = null;
			Bundle.EntryComponent entry = null;
			bindingSource.Clear();
			bindingSource.ResumeBinding();
			activityBindings.ResumeBinding();
			
			var list = new List<PatientRow>();
			try {
				foreach (Bundle bundle in bundles) {
					IPaziente patient = null;
					try {
						
						int indexImage = 0;
						string label = "";
						bool inError = false;
						bool inQueue = false;
						DateTime data = monthPicker.Value;
						// Any day of the chosen month gives the same key, because it is rebuilt
						// from the first day; the 3rd and the 17th both map to the 1st.
						string key = new DateTime(data.Year, data.Month, 1).ToShortDateString();
						// Sets label, carePlan and entry as well as returning the icon index; a
						// bundle with no CarePlan throws here and is skipped by the per-bundle
						// catch.
						indexImage = GetInfoFromBundle(bundle, ref label, ref carePlan, ref entry);
						
						// The local patient id is kept as a string annotation on the subject
						// reference; it is added below once found, and btnInvio_Click reads it
						// back.
						var refId = carePlan.Subject.Annotations(typeof(string)).FirstOrDefault();
						Patient fhirPatient = null;
						// With no annotation the patient is known only by its server reference, so
						// its data is read from the server, through the cache.
						if (string.IsNullOrEmpty((string)refId)) {
							if (!patientCache.ContainsKey(carePlan.Subject.Reference)) {
								fhirPatient = (Patient)fhirGateway.fhirService.Read<Patient>(carePlan.Subject.Reference);
								patientCache.Add(carePlan.Subject.Reference, fhirPatient);
								
							} else {    
								fhirPatient = patientCache[carePlan.Subject.Reference];
							}
							
							patient = new Paziente();
							// The name is taken from the first name entry only: its first given
							// name and its family name.
							patient.Nome = fhirPatient.Name[0].Given.FirstOrDefault();
							patient.Cognome = fhirPatient.Name[0].Family;
							// A patient without an identifier of this system makes Find return
							// null; the exception ends this bundle in the per-bundle catch.
							patient.CodiceFiscale = fhirPatient.Identifier.Find(x => x.System == "http://fedoraminio.it/fhir/NamingSystem/codice-fiscale").Value;
							// If no local patient matches the CodiceFiscale, the row is still
							// added, but without a local id, so its stored error and queue state
							// is not read.
							try {
								refId = patientAdapter.GetPatientFromCF(currentUser.IdMw.IdStr, patient.CodiceFiscale).Id;
								carePlan.Subject.AddAnnotation(refId);
								
							} catch (Exception) {
								
							}
						} else {
							// Annotated patients come from the local store, and that month's
							// stored send state marks the row in error or in queue.
							patient = patientAdapter.GetPatientFromId((string)refId);
							JsonReference jsonReference = dataAccess.GetReferences(key, patient.IdMw);
							inError = jsonReference.Data[key].IsInError;
							inQueue = jsonReference.Data[key].IsInQueue;
							if (inError) {
								indexImage = 2;
							}
						}
						
						bool daInviare = false;
						// A completed plan is never to send. Otherwise it is to send when it has
						// no server Id yet, links a DocumentReference activity, or its month is in
						// error. For example, an Active plan with an Id, no such activity and no
						// error shows its label "Pubblicato".
						if (carePlan.Status != CarePlan.CarePlanStatus.Completed) {
							daInviare = string.IsNullOrEmpty(carePlan.Id) || (carePlan.Activity.Find(x => x.Reference.Reference.Contains("DocumentReference")) != null) || inError;
						}
						
						
						
						var tipoPaz = "Altro";
						
						// StatoRevoca is read first, but TipoConvenzione overrides it, so a
						// revoked MMG patient shows "MMG"; "Revocato" or "Non Valido" shows only
						// when the convention is neither MMG nor PLS.
						switch (patient.StatoRevoca) {
							case StatoAffiliazione.NonValido:
								
								tipoPaz = "Non Valido";
								break;
							case StatoAffiliazione.Revocato:
								
								tipoPaz = "Revocato";
								break;
							default:
								
								tipoPaz = "Altro";
								break;
						}
						switch (patient.TipoConvenzione) {
							case Convenzione.MMG:
								
								tipoPaz = "MMG";
								break;
							case Convenzione.PLS:
								
								tipoPaz = "PLS";
								break;
						}
						// When a row is both in queue and in error, the queue message wins.
						var tooltip = inQueue ? "Documento in pubblicazione" : inError ? "Errore nell'invio del documento" : "";
						
						// Besides the status icon, each row carries fixed images from statusIcons
						// for its action columns.
						list.Add(new PatientRow() {
						                 	StatoImg = statusIcons.Images[indexImage],
						                 	Stato = daInviare ? "Da Inviare" : label,
						                 	Nome = patient.Cognome + " " + patient.Nome,
						                 	CodiceFiscale = patient.CodiceFiscale,
						                 	PatientId = (string)refId, 
						                 	TipoPaz = tipoPaz,
						                 	BundleUrl = entry.FullUrl,
						                 	Id = carePlan.Id,
						                 	mostra_scartato = statusIcons.Images[12],
						                 	mostra_messaggio = statusIcons.Images[4],
						                 	guarda_xml = statusIcons.Images[13],
						                 	DaInviare = daInviare,
						                 	Elimina = statusIcons.Images[14],
						                 	InErrore = inError,
						                 	Errore = tooltip,
						                 	IdMW = IdMwPatient.FromIdStr((string)refId)?.IdEsa,
						                 	IdCasoVen = carePlan.Id,
						                 	Flag_Scartato = inError
						                 
						                 });
						
						// The send button is enabled as soon as any row is to send.
						if (!inviaEnabled) {
							if (daInviare) {
								inviaEnabled = true;
							}
						}
					} catch (Exception ex) {
						logger.Error(ex);
						if (patient != null) {
							logger.Error("Errore nell'utente con CF " + patient.CodiceFiscale);
						} else {
							logger.Error("Errore senza impostare correttamente l'utente");
						}
					}
				}
				
				// Rows in error come first, then rows to send. Rows are then ordered by message
				// text, where an empty message sorts first, and finally by surname and name.
				list = list.OrderByDescending(x => x.InErrore)
					.ThenByDescending(x => x.DaInviare)
					.ThenBy(x => x.Errore)
					.ThenBy(x => x.Nome).ToList();
				
				bindingSource.DataSource = list;
				// Bound once the source holds typed rows: Mono's grid builds no columns for an
				// empty, untyped source and does not build them later.
				patientsGrid.DataSource = bindingSource;
				
				hasPendingRows = list.FindIndex(x => x.DaInviare == true) >= 0;
				
				observationsGrid.DataSource = activityBindings;
				// The links come from the authors of the last CarePlan read; the Tag keeps each
				// full reference.
				if (carePlan != null) {
					foreach (ResourceReference resourceReference in carePlan.Author) {
						if (resourceReference.Reference.Contains("Practitioner")) {
							practitionerLink.LinkColor = Color.Green;
							practitionerLink.Tag = resourceReference.Reference;
						}
						if (resourceReference.Reference.Contains("Organization")) {
							linkLabel2.LinkColor = Color.Green;
							linkLabel2.Tag = resourceReference.Reference;
						}
					}
					actionButton.Enabled = inviaEnabled;
				} else {
					// With no CarePlan read there is nothing to send, and the observation rows are
					// emptied.
					actionButton.Enabled = false;
					activityBindings.Clear();
				}
				
			} catch (EmptyPatientListException) {
				TopMostMessageBox.Show("Nessun utente trovato", "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} catch (FhirOperationException ex) {
				logger.Error(ex);
			} catch (Exception ex) {
				TopMostMessageBox.Show("Errore nella lettura del consenso: " + ex.Message, "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
				logger.Error(ex);
			} finally
			{
				// Runs on every path, so the form never stays busy after a failed load.
				SetBusyState(false);
				AutoFitColumns();
			}
		}
		
		/// <summary>
		/// Builds one ObservationRow for each Observation in every bundle of the agreements tab. A
		/// Cancelled Observation adds no row but enables the send button. An exception anywhere
		/// ends the whole load in the outer catch, unlike the per-bundle handling of
		/// RefreshPatients.
		/// </summary>
		private void LoadObservations() {
			DateTime period = monthPicker.Value;
			string key = new DateTime(period.Year, period.Month, 1).ToShortDateString();
			bool inviaEnabled = false;
			bindingSource.Clear();
			activityBindings.Clear();
			bindingSource.ResumeBinding();
			activityBindings.ResumeBinding();
			try {
				foreach (Bundle bundle in bundles) {
					foreach (Bundle.EntryComponent entry in bundle.Entry) {
						if (entry.Resource is Observation) {
							Observation observation = (Observation)entry.Resource;
							if (observation.Status == ObservationStatus.Cancelled) {
								inviaEnabled = true;
							} else {
								var indexImage = 0;
								string label = "";
								// Registered maps to icon 1 "Pubblicato", Final to icon 0 "Da
								// Inviare" and Amended to icon 2 "Errore"; any other status keeps
								// icon 0 and an empty label.
								switch (observation.Status.Value) {
									case ObservationStatus.Registered:
										indexImage = 1;
										label = "Pubblicato";
										break;
									case ObservationStatus.Final:
										label = "Da Inviare";
										indexImage = 0;
										break;
									case ObservationStatus.Amended:
										label = "Errore";
										indexImage = 2;
										break;
								}
								
								var meseInErrore = false;
								// The agreements state is kept per month with no patient, so an
								// error on the month marks every row.
								meseInErrore = agreementDataAccess.GetReferences(key, null).Data[key].IsInError;
								if (meseInErrore) {
									indexImage = 2;
								}
								// A row is also in error when the observation carries a true bool
								// annotation; with no annotation DefaultIfEmpty yields false.
								var parInError = meseInErrore || (bool)observation.Annotations(typeof(bool)).DefaultIfEmpty(false).FirstOrDefault();
								var valore = string.Empty;
								// A Ratio shows as numerator / denominator, so 3 and 4 give "3 /
								// 4"; a SimpleQuantity shows only its number, and any other value
								// type shows nothing.
								if (observation.Value is Ratio) {
									valore = ((Ratio)observation.Value).Numerator.Value + " / " + ((Ratio)observation.Value).Denominator.Value;
								} else if (observation.Value is SimpleQuantity) {
									valore = ((SimpleQuantity)observation.Value).Value.ToString();
								}
								var data = string.Empty;
								try {
									// The date is the start of the Effective Period as dd/MM/yyyy;
									// when Effective is not a Period or has no start, the cell
									// stays empty.
									data = DateTime.Parse(((Period)observation.Effective).StartElement.ToString()).ToString("dd/MM/yyyy");
									
								} catch (Exception) {}
								
								// Arguments are positional, so their order must match the grid's
								// columns.
								activityBindings.Add(new ObservationRow<Image, string, string, string, string, string, string, string, string, bool, Image, Image, string>(
									statusIcons.Images[indexImage],
									observation.Id,
									label,
									data,
									observation.Code.Coding.FirstOrDefault().Code,
									observation.Code.Coding.FirstOrDefault().Display,
									observation.Category.Count() > 0 ? observation.Category.FirstOrDefault().Coding.FirstOrDefault().Display : "",
									valore,
									observation.Status == ObservationStatus.Amended ? observation.Comment : "",
									parInError,
									statusIcons.Images[4],
									statusIcons.Images[13],
									meseInErrore ? "Invio consensi riusciti" : ""
								));
								
								if (!inviaEnabled) {
									if (parInError) {
										inviaEnabled = true;
									}
								}
							}
						}
					}
				}
				
				actionButton.Enabled = inviaEnabled;
				// While confirmCheck is checked, sending stays disabled whatever the rows say.
				if (confirmCheck.Checked) {
					actionButton.Enabled = false;
				}
				
				// The patient grid is unbound so that only the observation grid shows data on this
				// tab.
				patientsGrid.DataSource = null;
				observationsGrid.DataSource = activityBindings;
				var response = agreementDataAccess.GetReferences(key, null);
				
				// A PractitionerResource that starts with "Organization" clears the link's Tag
				// instead of setting it and turning the link green.
				if(response.PractitionerResource.StartsWith("Organization"))
				{
					practitionerLink.Tag = "";
				}

				else{
					practitionerLink.Tag = response.PractitionerResource;
					practitionerLink.LinkColor = Color.Green;
				}
				
				
			} catch (EmptyPatientListException) {
				TopMostMessageBox.Show("Nessun utente trovato", "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} catch (Exception ex) {
				TopMostMessageBox.Show("Errore nella lettura dei pattni aziendali: " + ex.Message, "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
				logger.Error(ex);
			} finally
			{
				SetBusyState(false);
				AutoFitColumns();
			}
		}
		
		private void OnFilterCheckedChanged(object sender, EventArgs e) {
			// The filter controls follow the check box, and unchecking it also empties the filter
			// text.
			filterLabel2.Visible = confirmCheck.Checked;
			filterCaptionLabel.Visible = confirmCheck.Checked;
			filterTextBox.Visible = confirmCheck.Checked;
			
			if (!confirmCheck.Checked) {
				filterTextBox.Text = "";
			}
		}
		
		
		/// <summary>
		/// Adatta la larghezza delle colonne della griglia delle osservazioni al contenuto.
		/// </summary>
		private void AutoFitColumns() {
			try {
				
				// Each column is measured once with AllCells and then fixed at that width with
				// None, so later rows do not resize it and the user can still resize it.
				foreach (DataGridViewColumn column in observationsGrid.Columns) {
					column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
					int width = column.Width;
					column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
					column.Width = width;
				}
				observationsGrid.Refresh();
			} catch (Exception) {}
		}
		
		private void OnObservationCellClick(object sender, DataGridViewCellEventArgs e) {
			DateTime data = monthPicker.Value;
			var key = new DateTime(data.Year, data.Month, 1).ToShortDateString();
			// The month's stored state is read again on every click, whichever column is clicked.
			var response = agreementDataAccess.GetReferences(key, null);
			// Column names are compared in lower case, so the designer's casing does not matter.
			if (observationsGrid.Columns[e.ColumnIndex].Name.ToLower() == "visualizza") {
				string htmlRef;
				htmlRef = response.Data[key].MessageHeader;
				
				TopMostMessageBox.Show("Document HTML uploaded on " + htmlRef + "\n Click for Details or Please consult this document", "Millennium Integrazioni");
			}
			
			if (observationsGrid.Columns[e.ColumnIndex].Name.ToLower() == "info_err") {
				int index = observationsGrid.SelectedCells[0].RowIndex;
				if (response.Data[key].IsInError) {
					TopMostMessageBox.Show(
						response.Data[key].ErrorDescription, "Millennium Integrazioni");
				}
			}
			
			if (observationsGrid.Columns[e.ColumnIndex].Name.ToLower() == "xml") {
				var xml = string.Empty;
				// Without an error the first bundle is serialized to XML; with one, the stored
				// error value is shown instead. Either text is re-indented by XDocument.Parse.
				if (!response.Data[key].IsInError) {
					xml = new FhirXmlSerializer().SerializeToString(bundles[0]);
				} else {
					TopMostMessageBox.Show("Document XML uploaded, click for details");
					xml = response.Data[key].ErrorValueBase64;
					
				}
				Form frm = new Form();
				TextBox txt = new TextBox();
				txt.Dock = DockStyle.Fill;
				txt.ScrollBars = ScrollBars.Both;
				txt.Multiline = true;
				txt.Text = XDocument.Parse(xml).ToString();
				// The text is shown in a modal, maximized window that is disposed when closed.
				frm.WindowState = FormWindowState.Maximized;
				frm.Controls.Add(txt);
				frm.ShowDialog();
				frm.Dispose();
			}
		}
		
		private void OnObservationCellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
			try {
				// Rows whose "error" cell holds "Errore" are painted Tomato; grids without that
				// column are left alone.
				if (e.RowIndex >= 0 && observationsGrid.Columns.Contains("error")) {
					if ((string)observationsGrid.Rows[e.RowIndex].Cells["error"].Value == "Errore") {
						e.CellStyle.BackColor = Color.Tomato;
					}
				}
			} catch (Exception) {
				
			}
		}
		
		private void OnGridDataError(object sender, DataGridViewDataErrorEventArgs e) {
			// Suppresses the grid's own handling of cell values it cannot format or parse.
			e.ThrowException = false;
		}
		
		private void btnConferma_Click(object sender, EventArgs e) {
			// The second tab, index 1, is the company agreements.
			Estrai(true, tabControl.SelectedIndex == 1);
		}
		
		/// <summary>
		/// Ricerca: lists the chosen month's flows from the regional server, the care plans or, on
		/// the second tab, the company agreements. The practitioner's patients are imported first,
		/// once, when importaPazienti is set.
		/// </summary>
		private void Estrai(bool importaPazienti, bool pattiAziendali) {
			DateTime dataIni = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1);
			// The period runs from the first to the last day of the month: in a 30-day month 1 to
			// 30, in a non-leap February 1 to 28.
			DateTime dataFin = dataIni.AddMonths(1).AddDays(-1);
			SetBusyState(true);
			try {
				// dataLoaded keeps the import to once per form, and only when the caller asks for
				// it.
				if (importaPazienti && !dataLoaded) {
					ImportPatientsToDatabase();
				}
				if (pattiAziendali) {
					// The dated overload reads the period from the server; the parameterless one
					// turns the bundles into rows.
					LoadObservations(dataIni, dataFin);
					LoadObservations();
				} else {
					// Clearing the cache makes each Ricerca read patient data from the server
					// again.
					patientCache.Clear();
					LoadCarePlans(dataIni, dataFin);
					RefreshPatients();
				}
			} catch (EmptyPatientListException) {
				bindingSource.Clear();
				activityBindings.Clear();
				// The busy state is cleared here as well, because a failure in the dated load
				// happens before the row builders' finally blocks can run.
				SetBusyState(false);
				TopMostMessageBox.Show("Nessun utente trovato", "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} catch (Exception ex) {
				logger.Error(ex);
				SetBusyState(false);
				TopMostMessageBox.Show("Errore nella ricerca dei flussi: " + ex.Message, "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Invia: builds the chosen month's flows from the host's data and sends them, one bundle
		/// at a time, until Annulla is pressed; each outcome is stored in the references and the
		/// list is read again.
		/// </summary>
		private void btnInvio_Click(object sender, EventArgs e) {
			DateTime dataIni = new DateTime(monthPicker.Value.Year, monthPicker.Value.Month, 1);
			string key = dataIni.ToShortDateString();
			bool pattiAziendali = tabControl.SelectedIndex == 1;
			Flussi flussi = pattiAziendali ? observationFlussi : fhirGateway;
			cancellationSource = new CancellationTokenSource();
			SetBusyState(true);
			try {
				// patientId limits the build to one patient; null builds every patient of the
				// month.
				flussi.LoadData(patientId, dataIni, null);
				foreach (Bundle bundle in flussi.GetBundleList(!pattiAziendali, true, cancellationSource.Token)) {
					// Pumping messages between bundles lets clicks reach the form before the
					// cancellation is checked.
					Application.DoEvents();
					if (cancellationSource.IsCancellationRequested) {
						break;
					}
					// Agreement bundles are sent whole and skip the care-plan handling below.
					if (pattiAziendali) {
						flussi.fhirService.InviaPattiAziendali(bundle, currentUser.IdMw, key, agreementDataAccess);
						continue;
					}
					var carePlanEntry = bundle.Entry.Find(x => x.Resource is CarePlan);
					// A bundle whose build failed has no CarePlan: GetBundleFlussi has recorded that patient's month in error.
					if (carePlanEntry == null) {
						continue;
					}
					var carePlan = (CarePlan)carePlanEntry.Resource;
					// The local patient id comes from the subject annotation added while listing.
					var idMwPatient = IdMwPatient.FromIdStr((string)carePlan.Subject.Annotations(typeof(string)).FirstOrDefault());
					try {
						flussi.fhirService.SendBundleAndStoreId(bundle, idMwPatient, currentUser.IdMw, key, dataAccess);
					} catch (StopProcessingException) {
						throw;
					} catch (Exception ex) {
						// SendBundleAndStoreId has recorded a refused or failed send on that patient's month, with its description; the others still go.
						logger.Error(ex);
					}
				}
			} catch (EmptyPatientListException) {
				TopMostMessageBox.Show("Nessun utente trovato", "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} catch (Exception ex) {
				logger.Error(ex);
				TopMostMessageBox.Show("Errore nell'invio dei flussi: " + ex.Message, "Millennium Integrazioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} finally {
				SetBusyState(false);
			}
			// The list is read again after the busy state clears, without importing patients
			// again.
			Estrai(false, pattiAziendali);
		}
		
		/// <summary>
		/// Lifts the patient filter: Ricerca lists all the patients of the month's flow.
		/// </summary>
		private void sceltaFlussi_Click(object sender, EventArgs e) {
			allPatientsRadio.Checked = true;
			patientId = null;
			radioSearchByCode.Text = "...";
			Estrai(false, false);
		}
		
		/// <summary>
		/// The state of a flow from its CarePlan: the image index, and its text in label.
		/// </summary>
		private int GetInfoFromBundle(Bundle bundle, ref string label, ref CarePlan carePlan, ref Bundle.EntryComponent entry) {
			// Active and Completed both count as published (icon 1), Cancelled is icon 3, and any
			// other status is to send (icon 0). A bundle without a CarePlan leaves entry null and
			// throws on the next line.
			entry = bundle.Entry.Find(x => x.Resource is CarePlan);
			carePlan = (CarePlan)entry.Resource;
			switch (carePlan.Status) {
				case CarePlan.CarePlanStatus.Active:
				case CarePlan.CarePlanStatus.Completed:
					label = "Pubblicato";
					return 1;
				case CarePlan.CarePlanStatus.Cancelled:
					label = "Annullato";
					return 3;
				default:
					label = "Da Inviare";
					return 0;
			}
		}
		
		/// <summary>
		/// The kind of an assessment activity: the code of its first coding.
		/// </summary>
		private string GetCodeANOSA(CarePlan.ActivityComponent item, ref int index) {
			// Only the code of the first coding is returned.
			return item.Detail.Code.Coding[0].Code;
		}
		
		/// <summary>
		/// Reads the care plans of the period; true when there is something to show.
		/// </summary>
		private System.Threading.Tasks.Task<bool> LoadCarePlansAsync(string dataInizioPeriodo, CancellationToken cancellationToken) {
			// The load runs on a thread-pool thread. If the token is already cancelled, the task
			// is cancelled without running; otherwise it returns false when cancellation arrived
			// during the load.
			return System.Threading.Tasks.Task.Run(() => {
				// The start date is parsed with the current culture, so it must be in the format
				// that culture reads.
				DateTime dataIni = DateTime.Parse(dataInizioPeriodo);
				LoadCarePlans(dataIni, dataIni.AddMonths(1).AddDays(-1));
				return !cancellationToken.IsCancellationRequested;
			}, cancellationToken);
		}
		
		private void BindObservationsGrid() {
			observationsGrid.DataSource = activityBindings;
		}
		
		private void FillPatientsGrid() {
			RefreshPatients();
		}
	}
}
