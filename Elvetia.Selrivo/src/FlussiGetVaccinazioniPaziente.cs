/*
 * Turns one stored vaccination record into a FHIR Immunization resource and builds the
 * MessageHeader for the message that carries it, as part of the Flussi class. BuildImmunization
 * looks the vaccine up by the id in the parameters and reads extra fields with scalar queries
 * through dataRepository.storage. It then fills location, codes, lot, site, route, contacts,
 * practitioner, reasons and protocol, and gathers a message for every required field it cannot
 * fill. When those messages are not empty, it flags the batch entry in the references and writes
 * them back through dataRepository. GetVaccineExt runs a similar query on its own connection from
 * CreateConnection, and EscapeSqlValue quotes the ids placed into every query text.
 */
using Beans;
using Beans.Interface;
using ComContracts;
using Hl7.Fhir.Model;
using MilleBridge;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Utility;
namespace Elvetia.Selrivo
{
	public partial class Flussi : IImmunizationGateway
	{
		/// <summary>
		/// Returns the resource even when fields are missing; the gaps are reported only through
		/// the error flag set at the end. The parameters must hold the vaccine id and the patient
		/// identifier under their looked-up keys, and references must carry the patient and
		/// practitioner resource strings.
		/// </summary>
		private Immunization BuildImmunization(Dictionary<string, object> parameters, JsonReference references)
		{
			VaccineIdFilter vaccineFilter = new VaccineIdFilter();
			// Collects one message per missing required field; it stays empty when the record is
			// complete.
			string errori = string.Empty;
			vaccineFilter.VaccineId = (string)parameters[StringLookup.StringDecoder.Decode(9401552 ^ 9373180)];
			// Find returns the first vaccine whose id matches the filter; when none matches it
			// returns null, and reading vaccino.Luogo below then throws.
			Vaccino vaccino = ((List<Vaccino>)dataRepository.GetData(myDataTypes.Vaccini)).Find(vaccineFilter.MatchesVaccineId);
			// NotGiven is true only when Luogo equals NonEseguito, so a null Luogo counts as
			// given; many later steps skip their missing-field checks when NotGiven is true.
			Immunization immunization = new Immunization
			{
				Status = Immunization.ImmunizationStatusCodes.Completed,
				NotGiven = vaccino.Luogo == LuogoEsecuzioneVaccino.NonEseguito
			};
			if (immunization.NotGiven == false)
			{
				// Reads the stored text for this vaccine id with a single scalar query; a null
				// result leaves codiceLuogo null, so the code falls through to the mapping from
				// Luogo.
				string codiceLuogo = (string)dataRepository.storage.ScalarExecute(StringLookup.StringDecoder.Decode(unchecked(-(-1841046318)) ^ 1841057836) + EscapeSqlValue(vaccineFilter.VaccineId) + StringLookup.StringDecoder.Decode(1009131803 ^ 1009144509));
				if (codiceLuogo != null && codiceLuogo.Length > 10)
				{
					// Keeps up to three characters starting at index 10, without trailing blanks;
					// for a 12-character value ending in "12", the steps give "12", then "12 ",
					// then "12 ", and finally "12". A value of ten characters or fewer is kept
					// whole.
					codiceLuogo = codiceLuogo.Substring(10).PadRight(3, ' ').Substring(0, 3).TrimEnd();
				}
				// The location code is derived from Luogo only when the stored text gave nothing;
				// a Luogo outside the three cases leaves it empty.
				if (string.IsNullOrEmpty(codiceLuogo))
				{
					LuogoEsecuzioneVaccino? luogo = vaccino.Luogo;
					if (luogo != null)
					{
						switch (luogo.GetValueOrDefault())
						{
						case LuogoEsecuzioneVaccino.Ambulatorio:
							codiceLuogo = StringLookup.StringDecoder.Decode(-1143687037 ^ -1143682205);
							break;
						case LuogoEsecuzioneVaccino.Domicilio:
							codiceLuogo = StringLookup.StringDecoder.Decode(unchecked(-(-1841046318)) ^ 1841041064);
							break;
						case LuogoEsecuzioneVaccino.AltraSede:
							codiceLuogo = StringLookup.StringDecoder.Decode(1411513333 >> 6 ^ 22082575);
							break;
						}
					}
				}
				// The identifier value joins the location code, a fixed looked-up text and
				// CodiceIstatLuogoVaccinazione.
				immunization.Location = new ResourceReference
				{
					Identifier = new Identifier
					{
						System = StringLookup.StringDecoder.Decode(758608215 ^ 758579889),
						Value = codiceLuogo + StringLookup.StringDecoder.Decode(-982375986 >> 5 ^ -30677712) + vaccino.CodiceIstatLuogoVaccinazione
					}
				};
			}
			// DataEsecuzione must have a value: .Value throws on null, and nothing here catches
			// it.
			immunization.Date = vaccino.DataEsecuzione.Value.ToString(StringLookup.StringDecoder.Decode(153993771 ^ 153990767));
			List<Coding> vaccineCodings = new List<Coding>();
			// Without CodiceCodifa, no product coding is added, and the recorded message includes
			// the execution date.
			if (!string.IsNullOrEmpty(vaccino.CodiceCodifa))
			{
				vaccineCodings.Add(new Coding
				{
					System = StringLookup.StringDecoder.Decode(188808394 ^ 977624143 ^ 822465771),
					Version = StringLookup.StringDecoder.Decode(182169955 ^ -1075173913 ^ -1255032574),
					Code = vaccino.CodiceCodifa,
					Display = vaccino.Descrizione
				});
			}
			else
			{
				errori = errori + string.Empty + StringLookup.StringDecoder.Decode(1566121916 ^ 1566141188) + vaccino.DataEsecuzione.Value.ToString(StringLookup.StringDecoder.Decode(-1705999329 ^ -1705982715)) + StringLookup.StringDecoder.Decode(unchecked(-(-145239573)) ^ 145251131);
			}
			// Each pair holds an antigen code in Item1 and its display text in Item2.
			List<Tuple<string, string>> antigeni = dataRepository.GetAntigeni(vaccino);
			foreach (Tuple<string, string> tuple in antigeni)
			{
				vaccineCodings.Add(new Coding
				{
					System = StringLookup.StringDecoder.Decode(738247734 ^ 738242912),
					Version = StringLookup.StringDecoder.Decode(1512169757 ^ 1512164507),
					Code = tuple.Item1,
					Display = tuple.Item2
				});
				// The break stops after the first pair, so VaccineCode holds at most one antigen
				// coding; the full list is still used below for the campaign check.
				break;
			}
			immunization.VaccineCode = new CodeableConcept
			{
				Coding = vaccineCodings
			};
			immunization.Patient = new ResourceReference
			{
				Reference = references.PatientResource
			};
			immunization.PrimarySource = new bool?(true);
			try
			{
				if (!string.IsNullOrEmpty(vaccino.Lotto))
				{
					// A lot of more than 14 characters holds the lot number in its first 14 and
					// the expiry text after them; for a 22-character value, the lot is characters
					// 0 to 13, trimmed, and the expiry text is characters 14 to 21.
					if (vaccino.Lotto.Length > 14)
					{
						immunization.LotNumber = vaccino.Lotto?.Substring(0, 14).Trim();
					}
					else
					{
						// A value of fourteen characters or fewer is taken whole, without
						// trimming.
						immunization.LotNumber = vaccino.Lotto;
					}
				}
			}
			catch (Exception)
			{
			}
			// A lot number is required only for a vaccination that was given.
			if (string.IsNullOrEmpty(immunization.LotNumber) && immunization.NotGiven == false)
			{
				errori += StringLookup.StringDecoder.Decode(274333811 ^ 274363869);
			}
			try
			{
				// Substring(14) throws when Lotto is shorter than 14 characters, and the catch
				// then leaves ExpirationDate unset. Exactly 14 characters gives an empty string,
				// which is skipped, and text that does not match the parse format is dropped the
				// same way.
				string scadenza = vaccino.Lotto?.Substring(14).Trim();
				if (!string.IsNullOrEmpty(scadenza))
				{
					DateTime dateTime = DateTime.ParseExact(scadenza, StringLookup.StringDecoder.Decode(~148344583 ^ -148371740), CultureInfo.InvariantCulture);
					immunization.ExpirationDate = dateTime.ToString(StringLookup.StringDecoder.Decode(-982375986 >> 5 ^ -30679606));
				}
			}
			catch (Exception)
			{
			}
			if (!string.IsNullOrEmpty(vaccino.SitoInoculo) && Transcode.SitoDiInoculo.ContainsKey(vaccino.SitoInoculo))
			{
				// A site code missing from the transcode table counts as a missing site below.
				try
				{
					// The display text comes from the same Transcode table whose key was checked
					// above, so the indexer finds the entry.
					immunization.Site = new CodeableConcept
					{
						Coding = new List<Coding>
						{
							new Coding
							{
								System = StringLookup.StringDecoder.Decode(-486754915 ^ -486751311),
								Code = vaccino.SitoInoculo,
								Display = Transcode.SitoDiInoculo[vaccino.SitoInoculo]
							}
						}
					};
				}
				catch (Exception)
				{
				}
			}
			else if (immunization.NotGiven == false)
			{
				errori += StringLookup.StringDecoder.Decode(-486754915 ^ -486751463);
			}
			if (!string.IsNullOrEmpty(vaccino.ViaDiSomministrazione) && Transcode.ViaDiSomministrazione.ContainsKey(vaccino.ViaDiSomministrazione))
			{
				// Like the site, a route code missing from the table counts as a missing route below.
				immunization.Route = new CodeableConcept
				{
					Coding = new List<Coding>
					{
						new Coding
						{
							System = StringLookup.StringDecoder.Decode(~1538013986 ^ -1538018347),
							Code = vaccino.ViaDiSomministrazione,
							Display = Transcode.ViaDiSomministrazione[vaccino.ViaDiSomministrazione]
						}
					}
				};
			}
			else if (immunization.NotGiven == false)
			{
				errori += StringLookup.StringDecoder.Decode(1566121916 ^ 1566140636);
			}
			string email = string.Empty;
			string cellulare = string.Empty;
			IPaziente paziente = null;
			try
			{
				// A failed patient lookup is swallowed and leaves cellulare and email empty, so
				// only the vaccine's own contacts can then produce notes.
				paziente = dataRepository.GetPatient((IIdentifier)parameters[StringLookup.StringDecoder.Decode(-1432857695 ^ -1432863285)]);
				cellulare = paziente.Cellulare;
				email = paziente.Email;
			}
			catch (Exception)
			{
			}
			// The phone on the vaccine record takes precedence over the patient's, and at most one
			// phone note is added.
			if (vaccino.RecapitoCellulare?.Length > 0)
			{
				immunization.Note.Add(new Annotation
				{
					Text = StringLookup.StringDecoder.Decode(-358063556 ^ -358083130) + vaccino.RecapitoCellulare
				});
			}
			else if (cellulare?.Length > 0)
			{
				immunization.Note.Add(new Annotation
				{
					Text = StringLookup.StringDecoder.Decode(459045476 ^ 459017630) + cellulare
				});
			}
			// The vaccine's own email is taken as it is, while the patient's email is used only
			// when it contains a fixed looked-up text.
			if (vaccino.RecapitoEmail?.Length > 0)
			{
				immunization.Note.Add(new Annotation
				{
					Text = StringLookup.StringDecoder.Decode(814860163 ^ -551539739 ^ -273574816) + vaccino.RecapitoEmail
				});
			}
			else if (email?.Length > 0 && email.Contains(StringLookup.StringDecoder.Decode(unchecked(-(-1510137025)) ^ 1510122709)))
			{
				immunization.Note.Add(new Annotation
				{
					Text = StringLookup.StringDecoder.Decode(-1671091117 >> 4 ^ -104453437) + email
				});
			}
			// With no phone and no email at all, a missing-contact message is added, even for a
			// vaccination that was not given.
			if (immunization.Note.Count == 0)
			{
				errori = errori + StringLookup.StringDecoder.Decode(~1012589789 ^ -1012571336);
			}
			// Sends exactly one practitioner entry, with a fixed role coding and the practitioner
			// reference from references.
			immunization.Practitioner = new List<Immunization.PractitionerComponent>
			{
				new Immunization.PractitionerComponent
				{
					Actor = new ResourceReference
					{
						Reference = references.PractitionerResource
					},
					Role = new CodeableConcept
					{
						Coding = new List<Coding>
						{
							new Coding
							{
								System = StringLookup.StringDecoder.Decode(unchecked(-(-1459838844)) ^ 1459824382),
								Code = StringLookup.StringDecoder.Decode(595786591 ^ 309568848 ^ 837887967),
								Display = StringLookup.StringDecoder.Decode(-217551666 ^ -217574122)
							}
						}
					}
				}
			};
			// CampagnaVaccinale on the vaccine object is overwritten here: it becomes false unless
			// any antigen code exactly equals one of the eight listed codes.
			vaccino.CampagnaVaccinale = new bool?(false);
			if (antigeni.Count > 0)
			{
				List<string> antigeniCampagna = new List<string>
				{
					StringLookup.StringDecoder.Decode(1216699176 ^ 1216684758),
					StringLookup.StringDecoder.Decode(222555289 ^ 222533267),
					StringLookup.StringDecoder.Decode(-209435657 ^ -209438239),
					StringLookup.StringDecoder.Decode(~-1846809639 ^ 1846832644),
					StringLookup.StringDecoder.Decode(152836476 ^ 152855378),
					StringLookup.StringDecoder.Decode(-209435657 ^ -209438259),
					StringLookup.StringDecoder.Decode(274333811 ^ 274364981),
					StringLookup.StringDecoder.Decode(-1091421818 ^ -1091419180)
				};
				foreach (Tuple<string, string> tuple2 in antigeni)
				{
					if (antigeniCampagna.Contains(tuple2.Item1))
					{
						vaccino.CampagnaVaccinale = new bool?(true);
						break;
					}
				}
			}
			// For a given vaccination, the reason coding is picked from two fixed code and display
			// pairs according to CampagnaVaccinale.
			if (immunization.NotGiven == false)
			{
				immunization.Explanation = new Immunization.ExplanationComponent
				{
					Reason = new List<CodeableConcept>
					{
						new CodeableConcept(StringLookup.StringDecoder.Decode(1203764996 ^ 1203733850), (vaccino.CampagnaVaccinale == true) ? StringLookup.StringDecoder.Decode(-1548342018 ^ -1548331454) : StringLookup.StringDecoder.Decode(823031034 ^ 823004750), (vaccino.CampagnaVaccinale == true) ? StringLookup.StringDecoder.Decode(unchecked(-781497138 - -1549185147) ^ 767657907) : StringLookup.StringDecoder.Decode(unchecked(-(1376615733)) ^ -1376585719), null)
					}
				};
			}
			else
			{
				// With no stored reason, the reason is empty and is sent like an unrecognised one.
				string motivoNonEseguita = (string)dataRepository.storage.ScalarExecute(StringLookup.StringDecoder.Decode(~148344583 ^ -148370470) + EscapeSqlValue(vaccineFilter.VaccineId) + StringLookup.StringDecoder.Decode(-1336212506 ^ -1336184768)) ?? string.Empty;
				// The reason text is cut at the first colon and trimmed, so for "A1: description"
				// the part compared is "A1". When that part starts with the looked-up prefix, it
				// becomes the code after a fixed looked-up text is removed from it.
				if (motivoNonEseguita.Split(new char[]{':'})[0].Trim().StartsWith(StringLookup.StringDecoder.Decode(1735714043 ^ 1735696177)))
				{
					immunization.Explanation = new Immunization.ExplanationComponent
					{
						ReasonNotGiven = new List<CodeableConcept>
						{
							new CodeableConcept(StringLookup.StringDecoder.Decode(-1700876047 ^ -1745962856 ^ 225473465), motivoNonEseguita.Split(new char[]{':'})[0].Trim().Replace(StringLookup.StringDecoder.Decode(-163172087 ^ -20723158 ^ 142967017), ""), null)
						}
					};
				}
				else
				{
					// An unrecognised reason leaves reasonNotGivenCode empty, and the coding is then sent with
					// an empty code.
					string reasonNotGivenCode = string.Empty;
					// Each recognised code maps to one output code, and several input codes share
					// the same output.
					string codiceMotivo = motivoNonEseguita.Split(new char[]{':'})[0].Trim();
					if (codiceMotivo == StringLookup.StringDecoder.Decode(unchecked(-(-145239573)) ^ 145228565) || codiceMotivo == StringLookup.StringDecoder.Decode(-1472653523 ^ -1472632059) || codiceMotivo == StringLookup.StringDecoder.Decode(1735714043 ^ 1735694539))
					{
						reasonNotGivenCode = StringLookup.StringDecoder.Decode(941505831 ^ 941506887);
					}
					else if (codiceMotivo == StringLookup.StringDecoder.Decode(~-1583063468 ^ 1583078803))
					{
						reasonNotGivenCode = StringLookup.StringDecoder.Decode(16246752 << 6 ^ 1039783302);
					}
					else if (codiceMotivo == StringLookup.StringDecoder.Decode(unchecked(1403992630 + -793734780) ^ 610252794))
					{
						reasonNotGivenCode = StringLookup.StringDecoder.Decode(-56901310 ^ -56905054);
					}
					else if (codiceMotivo == StringLookup.StringDecoder.Decode(unchecked(862386346 + 229597404) ^ 1091970510))
					{
						reasonNotGivenCode = StringLookup.StringDecoder.Decode(-1364799600 ^ -1364806666);
					}
					else if (codiceMotivo == StringLookup.StringDecoder.Decode(unchecked(-1282639470 - -267817989) ^ -1014816609) || codiceMotivo == StringLookup.StringDecoder.Decode(-591018054 ^ -591021078))
					{
						reasonNotGivenCode = StringLookup.StringDecoder.Decode(2132805387 ^ 2132835175);
					}
					else if (codiceMotivo == StringLookup.StringDecoder.Decode(459045476 ^ 459015740))
					{
						reasonNotGivenCode = StringLookup.StringDecoder.Decode(-1763924786 ^ -1763911494);
					}
					immunization.Explanation = new Immunization.ExplanationComponent
					{
						ReasonNotGiven = new List<CodeableConcept>
						{
							new CodeableConcept(StringLookup.StringDecoder.Decode(2077447129 ^ 2077435913), reasonNotGivenCode, null)
						}
					};
				}
			}
			List<Coding> targetDiseaseCodings = new List<Coding>();
			foreach (string motivo in vaccino.MotivoVaccinazione)
			{
				// An entry equal to one fixed looked-up value is skipped.
				if (motivo != StringLookup.StringDecoder.Decode(442303039 ^ 442331177))
				{
					// Each entry must contain '|', with the code before it and the display after
					// it. An entry without one makes array[1] throw, and nothing here catches it;
					// text after a second '|' is ignored.
					string[] array = motivo.Split(new char[]{'|'});
					targetDiseaseCodings.Add(new Coding
					{
						System = StringLookup.StringDecoder.Decode(unchecked(-1842243621 - -2017407946) ^ 175159257),
						Version = StringLookup.StringDecoder.Decode(-358063556 ^ -358068294),
						Code = array[0],
						Display = array[1]
					});
				}
			}
			// With no usable entries, a single fixed coding is sent, so TargetDisease is never
			// empty.
			if (targetDiseaseCodings.Count == 0)
			{
				targetDiseaseCodings.Add(new Coding
				{
					System = StringLookup.StringDecoder.Decode(~1485578294 ^ -1485593675),
					Version = StringLookup.StringDecoder.Decode(494382904 ^ 494371518),
					Code = StringLookup.StringDecoder.Decode(2013402382 ^ 2013411708),
					Display = StringLookup.StringDecoder.Decode(1718053690 ^ 1718032260)
				});
			}
			// The protocol has one entry; its DoseStatus pair is chosen by PercorsoVaccinale,
			// where null counts as false.
			immunization.VaccinationProtocol = new List<Immunization.VaccinationProtocolComponent>
			{
				new Immunization.VaccinationProtocolComponent
				{
					TargetDisease = new List<CodeableConcept>
					{
						new CodeableConcept
						{
							Coding = targetDiseaseCodings
						}
					},
					DoseStatus = new CodeableConcept(StringLookup.StringDecoder.Decode(1019589850 ^ 1019595262), (vaccino.PercorsoVaccinale == true) ? StringLookup.StringDecoder.Decode(1866720864 ^ 1866701796) : StringLookup.StringDecoder.Decode(~-1846809639 ^ 1846831444), (vaccino.PercorsoVaccinale == true) ? StringLookup.StringDecoder.Decode(-591018054 ^ -591021560) : StringLookup.StringDecoder.Decode(-486754915 ^ -486750193), null)
				}
			};
			// All missing-field messages are gathered into one string and flag the batch entry for
			// BatchDate's short date string; that entry must already exist in references.Data.
			if (!string.IsNullOrEmpty(errori))
			{
				// ToShortDateString uses the current culture's short date pattern, so the key
				// matches only an entry stored under that same format.
				string key = this.BatchDate.ToShortDateString();
				references.Data[key].IsInError = true;
				references.Data[key].ErrorDescription = errori;
				// The patient id is taken from the parameters, since the lookup above may have failed.
				dataRepository.SetReferences((IIdentifier)parameters[StringLookup.StringDecoder.Decode(-1432857695 ^ -1432863285)], references);
			}
			return immunization;
		}
		public string GetVaccineExt(Vaccino vac)
		{
			// Opens a storage object and a connection of its own, each disposed by its using
			// block, instead of going through dataRepository.storage.
			using (MilleDbStorage milleDbStorage = new MilleDbStorage(dataRepository.ConnectionParams))
			{
				DbProviderFactory providerFactory = milleDbStorage.ProviderFactory;
				using (DbConnection dbConnection = this.CreateConnection(providerFactory, dataRepository.ConnectionParams))
				{
					using (DbCommand dbCommand = dbConnection.CreateCommand())
					{
						// The query begins with the same looked-up text as the location query in
						// BuildImmunization but ends differently; the id is quoted by
						// EscapeSqlValue.
						dbCommand.CommandText = StringLookup.StringDecoder.Decode(unchecked(-(-1841046318)) ^ 1841057836) + EscapeSqlValue(vac.Id) + StringLookup.StringDecoder.Decode(-1329244086 ^ -1329255444);
						using (DbDataReader dbDataReader = dbCommand.ExecuteReader())
						{
							while (dbDataReader.Read())
							{
								// Returns the first column of the first row as text; a DBNull
								// value gives an empty string.
								return dbDataReader[0].ToString();
							}
						}
					}
				}
			}
			// Reached only when the query yields no rows.
			return "";
		}
		private static string EscapeSqlValue(object value)
		{
			// Doubling each single quote keeps the value inside a quoted literal, so a'b becomes
			// a''b; a null value becomes an empty string through Convert.ToString.
			return Convert.ToString(value).Replace("'", "''");
		}
		/// <summary>
		/// Returns an opened connection that the caller owns and must dispose, as GetVaccineExt
		/// does with using.
		/// </summary>
		protected internal DbConnection CreateConnection(DbProviderFactory _providerFactory, DBConnectionParams _connectionParams)
		{
			DbConnection dbConnection = _providerFactory.CreateConnection();
			dbConnection.ConnectionString = _connectionParams.ConnectionString();
			dbConnection.Open();
			return dbConnection;
		}
		private MessageHeader BuildMessageHeader(Dictionary<string, object> parameters)
		{
			MessageHeader messageHeader = new MessageHeader();
			messageHeader.Event = new Coding();
			// A missing key in parameters throws KeyNotFoundException, and a value that is not a
			// string makes the cast throw.
			messageHeader.Event.Code = (string)parameters[StringLookup.StringDecoder.Decode(-1909248106 >> 1 ^ -954603565)];
			messageHeader.Event.System = StringLookup.StringDecoder.Decode(-1271115479 ^ -1271124757);
			messageHeader.Sender = new ResourceReference
			{
				Reference = (string)parameters[StringLookup.StringDecoder.Decode(-567551729 ^ -567560303)]
			};
			// The timestamp uses the local clock with the machine's current offset.
			messageHeader.Timestamp = new DateTimeOffset?(new DateTimeOffset(System.DateTime.Now));
			messageHeader.Source = new MessageHeader.MessageSourceComponent
			{
				Endpoint = (string)parameters[StringLookup.StringDecoder.Decode(604889061 ^ 604876715)]
			};
			messageHeader.Focus = new List<ResourceReference>();
			string focus = (string)parameters[StringLookup.StringDecoder.Decode(unchecked(-(-1043785823)) ^ 1043761069)];
			// Each '|'-separated part becomes one focus reference, in order: "a|b" gives two
			// references, and an empty string gives one empty reference.
			foreach (string reference in focus.Split(new char[]{'|'}))
			{
				messageHeader.Focus.Add(new ResourceReference
				{
					Reference = reference
				});
			}
			return messageHeader;
		}
	}
}
