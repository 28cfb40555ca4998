/*
 * Turns one patient's source records into CarePlan activities, with one method for each data set:
 * home-care (ADI/ADP) visits, vaccinations and company agreement observations. Each method reads
 * its list from dataRepository and filters it to the patient's identifier string. For each record
 * it builds an ActivityComponent, calls SetActivityProgress, fills a Completed Detail whose
 * Performer is the care plan's Author, and appends the activity to carePlan.Activity. A failure
 * while building a record is caught and logged with a short tag and the patient id, so the other
 * records still go through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Beans;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using log4net;

namespace Elvetia.Selrivo
{
	public partial class Flussi : ComContracts.IImmunizationGateway
	{
		private void AddAdiAdpActivities(Beans.Interface.IIdentifier patientId, Hl7.Fhir.Model.CarePlan carePlan, JsonReference references)
		{
			List<PPIP> ADIADP = (List<PPIP>)dataRepository.GetData(myDataTypes.AdiAdp);
			// The filter is an exact string match between IdPersona and the patient's IdStr.
			List<PPIP> lstVis = ADIADP.FindAll(item => item.IdPersona == patientId.IdStr);
			foreach (PPIP visita in lstVis)
			{
				try
				{
					// A visit whose service code has no ADIADP transcode entry adds no activity
					// and logs nothing.
					Ppip transc = Transcode.ADIADP.Find(item => item.code == visita.IdPrestazione);
					if (transc != null)
					{
						CarePlan.ActivityComponent act = new CarePlan.ActivityComponent();
						SetActivityProgress(carePlan, act, visita.Esecutore, references.PractitionerResource);
						Coding code = null;
						if (!string.IsNullOrEmpty(visita.Nota) && visita.Nota.Contains("[") && visita.Nota.Contains("]"))
						{
							// Splitting on both bracket characters leaves the bracketed text at
							// index 1; for "x [K01] Ear pain" the code is "K01" and the display is
							// "Ear pain", the trimmed text after the first ']'.
							string icpc = visita.Nota.Split(new char[2] { '[', ']' })[1];
							code = new Coding()
							{
								System = "ICPC-2-UK:2008 TAG3 (version UK 2011 release 001)",
								Version = "http://hl7.org/fhir/sid/icpc2uk",
								Code = icpc,
								Display = visita.Nota.Substring(visita.Nota.IndexOf("]") + 1).Trim(),
							};
						}
						else
						{
							// Without a bracketed note, the code comes from the transcode entry.
							// If icpc2Dict has no key for it, the lookup throws, and the catch
							// then drops this visit alone.
							code = new Coding()
							{
								System = "ICD-9-CM",
								Version = "http://hl7.org/fhir/sid/icd-9-cm",
								Code = transc.icpc2,
								Display = Transcode.icpc2Dict[transc.icpc2],
							};
						}
						act.Detail = new CarePlan.DetailComponent()
						{
							Performer = carePlan.Author,
							Scheduled = new Timing()
							{
								EventElement = new List<Hl7.Fhir.Model.FhirDateTime>()
								{
									new Hl7.Fhir.Model.FhirDateTime(visita.DataEffettuazione.ToUniversalTime()),
								}
							},
							Status = CarePlan.CarePlanActivityStatus.Completed,
							Category = new Hl7.Fhir.Model.CodeableConcept()
							{
								Text = "PPIP"
							},
							Code = new Hl7.Fhir.Model.CodeableConcept()
							{
								Coding = new List<Hl7.Fhir.Model.Coding>
								{
									new Hl7.Fhir.Model.Coding()
									{
										// The first coding carries the transcoded code and
										// display; the second is a constant tag marking the
										// activity as PPIP work.
										System = "LOINC",
										Version = "version 2.66",
										Code = transc.code,
										Display = transc.display,
									},
									new Hl7.Fhir.Model.Coding()
									{
										System = "TBD by Dedalus 3",
										Version = "TBD",
										Code = "Attività lavorativa",
										Display = "PPIP"
									}
								}
							},
							ReasonCode = new List<Hl7.Fhir.Model.CodeableConcept>()
							{
								new Hl7.Fhir.Model.CodeableConcept()
								{
									Coding = new List<Hl7.Fhir.Model.Coding>()
									{
										code,
									}
								}
							}
						};
						carePlan.Activity.Add(act);
					}
				}
				catch (Exception ex)
				{
					// An exception drops this visit alone; the other visits still get their activities.
					Logger.Error("AzPreg " + patientId.IdStr, ex);
				}
			}
		}

		private void AddVaccineActivities(Beans.Interface.IIdentifier patientId, Hl7.Fhir.Model.CarePlan carePlan, JsonReference references)
		{
			// Each vaccination is matched on IdPaziente against the patient's IdStr.
			List<Vaccino> lstVis = ((List<Vaccino>)dataRepository.GetData(myDataTypes.Vaccini)).FindAll(item => item.IdPaziente == patientId.IdStr);
			foreach (Vaccino vaccino in lstVis)
			{
				try
				{
					CarePlan.ActivityComponent act = new CarePlan.ActivityComponent();
					SetActivityProgress(carePlan, act, vaccino.IdMedicoResponsabile?.IdStr, references.PractitionerResource);
					// The repository receives this default pair and its result replaces it; it
					// ends up as the first coding of Detail.Code.
					Tuple<string, string> categoria = new Tuple<string, string>("TBD TBD for TBD by Dedalus 4", "Esenzione per:");
					categoria = dataRepository.GetCategoriaRischio(vaccino, categoria);
					// A CodiceInvio that already starts with "Task/" is reused, trimmed, as the
					// outcome reference. Otherwise a new random Task id is made, so that reference
					// differs on every run.
					if (vaccino.CodiceInvio != null && vaccino.CodiceInvio.StartsWith("Task/"))
					{
						act.OutcomeReference.Add(new ResourceReference()
						{
							Reference = vaccino.CodiceInvio.Trim()
						});
					}
					else
						act.OutcomeReference.Add(new ResourceReference()
						{
							Reference = "Task/" + Guid.NewGuid().ToString()
						});
					// Nine colon-separated fields, with only the day of the month from the date.
					// FornitoDaAsl true gives "G", false or null gives "P", and an empty
					// MotivoVaccinazione leaves the last field blank. A null DataEsecuzione throws
					// here, and the catch drops that vaccine.
					string description = vaccino.Descrizione + ":" +
						vaccino.CodiceCodifa + ":" +
						vaccino.SitoInoculo + ":" +
						vaccino.ViaDiSomministrazione + ":" +
						vaccino.Lotto + ":" +
						vaccino.CodiceCatRischio + ":" +
						vaccino.DataEsecuzione.Value.Day + ":" +
						(vaccino.FornitoDaAsl == true ? "G" : "P") + ":" +
						(vaccino.MotivoVaccinazione.Count > 0 ? vaccino.MotivoVaccinazione[0] : "");
					// Vaccines given at a vaccination centre get a "CV:" prefix in front of the
					// nine fields.
					description = vaccino.Luogo == LuogoEsecuzioneVaccino.Centro_Vaccinale ? "CV:" + description : description;
					act.Detail = new CarePlan.DetailComponent()
					{
						Performer = carePlan.Author,
						Category = new Hl7.Fhir.Model.CodeableConcept() { Text = "TBD Others narrative only (no codes)" },
						Status = CarePlan.CarePlanActivityStatus.Completed,
						Description = description,
						Code = new Hl7.Fhir.Model.CodeableConcept()
						{
							Coding = new List<Coding>
							{
								new Hl7.Fhir.Model.Coding()
								{
									System = "TBD by Dedalus 5",
									Version = "TBD narrative",
									Code = categoria.Item1,
									Display = categoria.Item2,
								},
								new Hl7.Fhir.Model.Coding()
								{
									System = "http://hl7.org/fhir/ValueSet/event-code",
									Version = "http://terminology.hl7.org/ValueSet/v3-ActCode",
									Code = vaccino.FornitoDaAsl == true ? "IMMUNIZE" : "IMMUNIZEBILL",
									Display= vaccino.FornitoDaAsl == true ? "Immunization" : "Immunization, billable"
								}
							},
						}
					};
					// Only female patients get the third coding. The patient is fetched again for
					// each vaccine.
					if (dataRepository.GetPatient(patientId).Sesso == Eu.Dedalus.MilleCommons.Beans.Sesso.Femmina)
					{
						// A null result throws at Length and drops the vaccine. Otherwise only the
						// first character is kept, and a blank value defaults to "T".
						string femmStat = GetVaccineExt(vaccino);
						if (femmStat.Length >= 1)
						{
							femmStat = femmStat.Substring(0, 1).Trim();
						}
						if (string.IsNullOrEmpty(femmStat.Trim()))
						{
							femmStat = "T";
						}
						// Display maps "T" to Transnazionale and "R" to Regionale; any other code,
						// such as "X", gets "Nazionale".
						act.Detail.Code.Coding.Add(new Coding()
						{
							System = "http://mille.it/fhir/codesystem-veneto-vaccini",
							Code = femmStat,
							Display = femmStat == "T" ? "Transnazionale" : femmStat == "R" ? "Regionale" : "Nazionale"
						});
					}
					act.Detail.AddAnnotation(vaccino.Id);
					carePlan.Activity.Add(act);
				}
				catch (Exception ex)
				{
					Logger.Error("Vacc " + patientId.IdStr, ex);
				}
			}
		}

		private void AddCompanyAgreementActivities(Beans.Interface.IIdentifier patientId, Hl7.Fhir.Model.CarePlan carePlan, JsonReference references)
		{
			// A null or empty list, or one whose first item is null, ends the method before any
			// filtering.
			List<Clinical.BundleEntryObservation> patti = (List<Clinical.BundleEntryObservation>)dataRepository.GetData(myDataTypes.PattiAziendali);
			if (patti?.FirstOrDefault() == null)
			{
				return;
			}
			// Observations are kept only when Subject.Reference equals the patient's IdStr
			// exactly.
			patti = patti.FindAll(item => item.Subject.Reference == patientId.IdStr);
			if (patti.FirstOrDefault() == null)
			{
				return;
			}
			foreach (Clinical.BundleEntryObservation patto in patti)
			{
				// A new Observation id is made unless the references for the batch day already map
				// this observation's first code to an id. The day key is
				// BatchDate.ToShortDateString(), so it follows the current culture's date format.
				string id = "Observation/" + Guid.NewGuid().ToString();
				CarePlan.ActivityComponent act = new CarePlan.ActivityComponent();
				if (references.Data[BatchDate.ToShortDateString()].PattiAziendali != null && references.Data[BatchDate.ToShortDateString()].PattiAziendali.ContainsKey(patto.Code.Coding[0].Code))
				{
					id = references.Data[BatchDate.ToShortDateString()].PattiAziendali[patto.Code.Coding[0].Code];
				}
				// The id is written back onto the repository's observation object, so any later
				// reader of that list sees it.
				patto.Id = id;
				act.OutcomeReference.Add(new ResourceReference() { Reference = id });
				string value = string.Empty,
					unit = string.Empty;
				try
				{
					// The value becomes text by type: a Quantity gives its value and unit, a
					// string gives its text with no unit, and a Range gives "low-high" with the
					// low bound's unit, such as "5-10" with "mg".
					if (patto.Value is Hl7.Fhir.Model.Quantity)
					{
						value = ((Hl7.Fhir.Model.Quantity)patto.Value).Value.ToString();
						unit = ((Hl7.Fhir.Model.Quantity)patto.Value).Unit;

					}
					else if (patto.Value is Hl7.Fhir.Model.FhirString)
					{
						value = ((Hl7.Fhir.Model.FhirString)patto.Value).Value;
					}
					else if (patto.Value is Hl7.Fhir.Model.Range)
					{
						value = ((Hl7.Fhir.Model.Range)patto.Value).Low.Value.ToString() + '-' + ((Hl7.Fhir.Model.Range)patto.Value).High.Value.ToString();
						unit = ((Hl7.Fhir.Model.Range)patto.Value).Low.Unit;
					}
					else
					{
						// Any other value type is cast as a Ratio, giving "num:den" with no unit.
						// A type that is not a Ratio throws here and skips the observation.
						value = ((Hl7.Fhir.Model.Ratio)patto.Value).Numerator.Value.ToString() + ':' + ((Hl7.Fhir.Model.Ratio)patto.Value).Denominator.Value.ToString();
					}
					// The description joins display, value and unit with colons, such as
					// "Glucose:5-10:mg", and keeps the trailing colon when there is no unit.
					act.Detail = new CarePlan.DetailComponent()
					{
						Performer = carePlan.Author,
						Category = new Hl7.Fhir.Model.CodeableConcept() { Text = "Others narrative only (no codes)" },
						Status = CarePlan.CarePlanActivityStatus.Completed,
						Description = patto.Code.Coding[0].Display + ':' + value + ":" + unit,
					};

					// An empty performer id is passed here, where the other two methods pass a
					// practitioner id from the record.
					SetActivityProgress(carePlan, act, "", references.PractitionerResource);
					if (patto.Effective != null)
					{
						// Only a FhirDateTime effective is scheduled. A Period, or a value with no
						// parsable date, leaves Scheduled unset.
						System.DateTimeOffset? effective = (patto.Effective as Hl7.Fhir.Model.FhirDateTime)?.ToDateTimeOffset(null);
						if (effective != null)
						{
							act.Detail.Scheduled = new Timing()
							{
								EventElement = new List<FhirDateTime>()
								{
									new FhirDateTime((DateTimeOffset)effective),
								}
							};
						}
					}
					// The annotation pairs the observation id set above with the care plan's
					// authors.
					act.Detail.AddAnnotation(new Tuple<string, List<ResourceReference>>(patto.Id, carePlan.Author));
					carePlan.Activity.Add(act);
				}
				catch (Exception ex)
				{
					Logger.Error("Patti " + patientId.IdStr, ex);
				}
			}
		}
	}
}
