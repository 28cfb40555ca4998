/*
 * Reads from the host database the visits, home visits, ADI/ADP and PPIP services, hospital stays,
 * health checks and vaccinations of a practitioner's patients for one period. It also keeps, per
 * patient and per month, the references to what the regional server holds. LoadData replaces the
 * per-type lists that GetData hands out, while the stay, risk-category and antigen lookups query
 * on demand. GetReferences reads the stored JSON, fills what is missing and saves it. Each
 * response handler goes through GetReferences, updates the month's entry and calls SetReferences.
 * All SQL runs through Query, one connection per call, with values passed as parameters.
 */
using Beans;
using Beans.Interface;
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// The host's data of the care and vaccination flows (visits, home visits, ADI/ADP and PPIP
    /// services, vaccinations, hospital stays, health checks) of one practitioner's patients, and
    /// the references of each patient to what the regional server holds.
    /// The practitioner-level references are kept in the same user options as
    /// MillewinPattiAziendaliDataAccess (TableTags.K); the rest of a patient's references is kept
    /// as JSON in a user option of the practitioner named after the patient.
    /// </summary>
    public class MillewinFlussiDataAccess : IDataRepository
    {
        /// <summary>
        /// Name of the practitioner's option that holds a patient's references: this prefix and the
        /// patient's id.
        /// </summary>
        private const string PatientOptionPrefix = FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR + "_PAZIENTE_";

        /// <summary>
        /// Marks a reference not yet assigned by the server; the same text as the practitioner and
        /// organisation prefixes in TableTags.K.
        /// </summary>
        private const string NewResourcePrefix = "urn:uuid:";

        /// <summary>
        /// Data of the last LoadData call, each list in the date-then-id order of its query.
        /// </summary>
        private List<Visita> accessi = new List<Visita>();
        private List<Visita> visiteDomiciliari = new List<Visita>();
        private List<PPIP> adiAdp = new List<PPIP>();
        private List<PPIP> ppip = new List<PPIP>();
        private List<Vaccino> vaccini = new List<Vaccino>();
        private List<Accertamento> ricoveri = new List<Accertamento>();
        private List<Accertamento> bilanciSalute = new List<Accertamento>();
        private List<Clinical.BundleEntryObservation> pattiAziendali = new List<Clinical.BundleEntryObservation>();

        /// <summary>
        /// Risk categories by trimmed code, kept for the instance's life; a code with no row is
        /// cached as null, so it is not queried again and falls back to the caller's categoria.
        /// </summary>
        private readonly Dictionary<string, Tuple<string, string>> categorieRischio = new Dictionary<string, Tuple<string, string>>();

        public MillewinFlussiDataAccess(IIdentifier practitionerId) : base(practitionerId)
        {
        }

        #region Data

        /// <summary>
        /// Returns the list object itself, not a copy, so a caller sees exactly what LoadData
        /// stored.
        /// </summary>
        public override object GetData(myDataTypes dataType)
        {
            switch (dataType)
            {
                case myDataTypes.Accessi:
                    return accessi;
                case myDataTypes.VisiteDomiciliari:
                    return visiteDomiciliari;
                case myDataTypes.AdiAdp:
                    return adiAdp;
                case myDataTypes.Ppip:
                    return ppip;
                case myDataTypes.Vaccini:
                    return vaccini;
                case myDataTypes.Ricoveri:
                    return ricoveri;
                case myDataTypes.BilanciSalute:
                    return bilanciSalute;
                case myDataTypes.PattiAziendali:
                    return pattiAziendali;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Loads the data of the period for the practitioner's patients, or for patientId alone when
        /// it carries an id. The period runs from the day of dataInizio through the whole day of
        /// dataFine. Returns each patient that has data in the period once, by id.
        /// </summary>
        public override List<IIdentifier> LoadData(IIdentifier patientId, DateTime dataInizio, DateTime dataFine)
        {
            // New lists rather than Clear, so lists obtained through GetData before this call keep
            // the earlier data.
            accessi = new List<Visita>();
            visiteDomiciliari = new List<Visita>();
            adiAdp = new List<PPIP>();
            ppip = new List<PPIP>();
            vaccini = new List<Vaccino>();
            ricoveri = new List<Accertamento>();
            bilanciSalute = new List<Accertamento>();
            // The care flow has no company agreements of its own: they are MillewinPattiAziendaliDataAccess's.
            pattiAziendali = new List<Clinical.BundleEntryObservation>();

            // Half-open period from midnight of dataInizio to midnight after dataFine: dataFine on
            // some day at 08:00 gives al at the next midnight, so every query's < @al counts the
            // whole of that day and nothing of the next.
            DateTime dal = dataInizio.Date;
            DateTime al = dataFine.Date.AddDays(1);

            // A given patient is loaded whoever holds him; without one, the patients held by the practitioner.
            bool singlePatient = IsPatient(patientId);
            // Host ids are integers; a non-numeric patient or practitioner id returns an empty
            // list, leaving the freshly reset lists empty too.
            int filterValue;
            if (!TryParseId(singlePatient ? patientId.IdStr : Practitioner.IdMw.IdStr, out filterValue))
            {
                return new List<IIdentifier>();
            }
            // The parameter name and the filter text come from the same flag, so @paziente or
            // @titolare in the SQL always matches the parameter passed.
            string filterName = singlePatient ? "paziente" : "titolare";
            string patientFilter = singlePatient ? "x.id_paziente = @paziente" : "p.id_titolare = @titolare";

            // Each query aliases its table x and joins pazienti p, so the practitioner filter can
            // read p.id_titolare; callers append the period and ORDER BY after this WHERE.
            Func<string, string> periodQuery = (string select) =>
                select + " JOIN pazienti p ON p.id = x.id_paziente WHERE " + patientFilter;

            accessi = Query(periodQuery("SELECT x.id, x.id_paziente, x.id_medico, x.data_effettuazione, x.tipo, x.icd9_diagnosi, x.nota FROM visite x") +
                    " AND x.data_effettuazione >= @dal AND x.data_effettuazione < @al ORDER BY x.data_effettuazione, x.id",
                    MapVisita, Param(filterName, DbType.Int32, filterValue), Param("dal", DbType.DateTime, dal), Param("al", DbType.DateTime, al));

            visiteDomiciliari = Query(periodQuery("SELECT x.id, x.id_paziente, x.id_medico, x.data_effettuazione, x.tipo, x.icd9_diagnosi, x.nota FROM visite_domiciliari x") +
                    " AND x.data_effettuazione >= @dal AND x.data_effettuazione < @al ORDER BY x.data_effettuazione, x.id",
                    MapVisita, Param(filterName, DbType.Int32, filterValue), Param("dal", DbType.DateTime, dal), Param("al", DbType.DateTime, al));

            List<Tuple<string, PPIP>> prestazioni = Query(periodQuery("SELECT x.id, x.id_paziente, x.id_medico, x.esecutore, x.tipo, x.id_prestazione, x.branca, x.data_prestazione, x.nota, x.icd9_diagnosi FROM prestazioni x") +
                    " AND x.data_prestazione >= @dal AND x.data_prestazione < @al ORDER BY x.data_prestazione, x.id",
                    MapPrestazione, Param(filterName, DbType.Int32, filterValue), Param("dal", DbType.DateTime, dal), Param("al", DbType.DateTime, al));
            foreach (var prestazione in prestazioni)
            {
                // The kind is trimmed and upper-cased, so " adi" counts as ADI; a null kind or any
                // kind other than ADI, ADP or PPIP drops the service.
                string tipo = (prestazione.Item1 ?? "").Trim().ToUpperInvariant();
                if (tipo == "ADI" || tipo == "ADP")
                {
                    adiAdp.Add(prestazione.Item2);
                }
                else if (tipo == "PPIP")
                {
                    ppip.Add(prestazione.Item2);
                }
            }

            ricoveri = Query(periodQuery("SELECT x.id, x.id_paziente, x.id_medico, x.data_registrazione, x.origine_spesa, x.cdc FROM ricoveri x") +
                    " AND x.data_registrazione >= @dal AND x.data_registrazione < @al ORDER BY x.data_registrazione, x.id",
                    MapAccertamento, Param(filterName, DbType.Int32, filterValue), Param("dal", DbType.DateTime, dal), Param("al", DbType.DateTime, al));

            // Health checks have no spending origin; NULL AS origine_spesa gives both tables the
            // same columns for MapAccertamento.
            bilanciSalute = Query(periodQuery("SELECT x.id, x.id_paziente, x.id_medico, x.data_registrazione, NULL AS origine_spesa, x.cdc FROM bilanci_salute x") +
                    " AND x.data_registrazione >= @dal AND x.data_registrazione < @al ORDER BY x.data_registrazione, x.id",
                    MapAccertamento, Param(filterName, DbType.Int32, filterValue), Param("dal", DbType.DateTime, dal), Param("al", DbType.DateTime, al));

            // The vaccinations are read through the host's adapter, for the patients that have one
            // given in the period; the flow reports those by their date of execution.
            List<string> vaccinati = Query(periodQuery("SELECT DISTINCT x.id_paziente FROM vaccinazioni x") +
                    " AND x.data_esecuzione >= @dal AND x.data_esecuzione < @al ORDER BY x.id_paziente",
                    r => Text(r, "id_paziente"), Param(filterName, DbType.Int32, filterValue), Param("dal", DbType.DateTime, dal), Param("al", DbType.DateTime, al));
            var vaccinoAdapter = new MilleBridge.Adapter.VaccinoAdapter(ConnectionParams);
            foreach (string idVaccinato in vaccinati)
            {
                // The adapter returns all of a patient's vaccinations; only those with an
                // execution date inside the same half-open period are kept, and one without a date
                // is dropped.
                vaccini.AddRange(vaccinoAdapter.GetVaccinoByPatient(idVaccinato, null, TipoEstrazioneVaccino.Tutti)
                    .FindAll(v => v.DataEsecuzione.HasValue && v.DataEsecuzione.Value >= dal && v.DataEsecuzione.Value < al));
            }

            // Every patient with data is in the list, so that nobody adds one while the list is walked.
            var ids = new SortedSet<int>();
            // Ids of all seven lists; the SortedSet of ints drops duplicates and orders
            // numerically, so 10 follows 9, and non-numeric ids are skipped.
            foreach (string id in accessi.Select(v => v.IdPaziente.IdStr)
                .Concat(visiteDomiciliari.Select(v => v.IdPaziente.IdStr))
                .Concat(adiAdp.Select(v => v.IdPersona))
                .Concat(ppip.Select(v => v.IdPersona))
                .Concat(vaccini.Select(v => v.IdPaziente))
                .Concat(ricoveri.Select(v => v.IdPaziente.IdStr))
                .Concat(bilanciSalute.Select(v => v.IdPaziente.IdStr)))
            {
                int value;
                if (TryParseId(id, out value))
                {
                    ids.Add(value);
                }
            }

            // Ids are rebuilt from the parsed ints, so a stored "007" comes back as "7".
            return ids.Select(id => (IIdentifier)IdMwPatient.FromIdStr(id.ToString(CultureInfo.InvariantCulture))).ToList();
        }

        /// <summary>The referrals attached to the stay, by date.</summary>
        public override List<Impegnativa> GetImpegnativeRicovero(Accertamento ric)
        {
            int idRicovero;
            // A null stay or non-numeric stay id gives an empty list, never null.
            if (ric == null || !TryParseId(ric.Id, out idRicovero))
            {
                return new List<Impegnativa>();
            }

            // Referrals by date, ties by id; urgency is trimmed, and a null column stays null.
            return Query("SELECT id, urgenza FROM impegnative WHERE id_ricovero = @ricovero ORDER BY data, id",
                r => new Impegnativa { Id = Text(r, "id"), Urgenza = Text(r, "urgenza")?.Trim() },
                Param("ricovero", DbType.Int32, idRicovero));
        }

        /// <summary>The problem the stay was for, as (code, description); empty texts when the stay has none.</summary>
        public override Tuple<string, string> GetProblemaRicovero(IIdentifier patientId, Accertamento ricovero)
        {
            int idRicovero;
            if (ricovero == null || !TryParseId(ricovero.Id, out idRicovero))
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }

            var parameters = new List<DbParam> { Param("ricovero", DbType.Int32, idRicovero) };
            string sql = "SELECT problema_codice, problema_descrizione FROM ricoveri WHERE id = @ricovero";
            // The patient condition is added only when patientId parses; otherwise the stay is
            // found by its id alone.
            int idPaziente;
            if (patientId != null && TryParseId(patientId.IdStr, out idPaziente))
            {
                sql += " AND id_paziente = @paziente";
                parameters.Add(Param("paziente", DbType.Int32, idPaziente));
            }

            // Null columns become empty strings; no row (no such stay, or one of another patient)
            // gives the same empty pair as a bad id.
            var problema = Query(sql, r => new Tuple<string, string>(Text(r, "problema_codice") ?? string.Empty, Text(r, "problema_descrizione") ?? string.Empty),
                parameters.ToArray()).FirstOrDefault();
            return problema ?? new Tuple<string, string>(string.Empty, string.Empty);
        }

        /// <summary>The vaccination's risk category as (code, description), or categoria when it names none that is known.</summary>
        public override Tuple<string, string> GetCategoriaRischio(Vaccino vaccino, Tuple<string, string> categoria)
        {
            // The code is trimmed before lookup and caching, so " A1" and "A1" share one entry; a
            // missing or empty code returns categoria unchanged, null included.
            string codice = vaccino?.CodiceCatRischio?.Trim();
            if (string.IsNullOrEmpty(codice))
            {
                return categoria;
            }

            Tuple<string, string> trovata;
            if (!categorieRischio.TryGetValue(codice, out trovata))
            {
                trovata = Query("SELECT codice, descrizione FROM categorie_rischio WHERE codice = @codice",
                    r => new Tuple<string, string>(Text(r, "codice"), Text(r, "descrizione")),
                    Param("codice", DbType.String, codice)).FirstOrDefault();
                categorieRischio[codice] = trovata;
            }

            return trovata ?? categoria;
        }

        public override List<Tuple<string, string>> GetAntigeni(Vaccino vaccino)
        {
            // A null vaccino passes a null code, which gives an empty list.
            return GetAntigeniFromVaccinoIdMw(vaccino?.CodiceVaccino);
        }

        /// <summary>The antigens of the vaccine with this code in the host's catalogue, as (code, description).</summary>
        public List<Tuple<string, string>> GetAntigeniFromVaccinoIdMw(string codiceMwVaccino)
        {
            if (string.IsNullOrEmpty(codiceMwVaccino))
            {
                return new List<Tuple<string, string>>();
            }

            // Antigens ordered by code; an unknown vaccine code gives an empty list.
            return Query("SELECT codice, descrizione FROM vaccini_antigeni WHERE cod_vaccino = @vaccino ORDER BY codice",
                r => new Tuple<string, string>(Text(r, "codice"), Text(r, "descrizione")),
                Param("vaccino", DbType.String, codiceMwVaccino));
        }

        #endregion

        #region References

        /// <summary>
        /// The patient's references with an entry for firstDayOfMonth, created when missing. The
        /// practitioner and organisation come from the practitioner's options, a new "urn:uuid:"
        /// reference when none is stored. Without a patient, the practitioner's references kept in
        /// the user ini, as MillewinPattiAziendaliDataAccess keeps them.
        /// </summary>
        public override JsonReference GetReferences(string firstDayOfMonth, IIdentifier patientId)
        {
            // A null month maps to the empty-string key; every handler below looks up Data with
            // the same ?? so it finds the entry made here.
            string key = firstDayOfMonth ?? string.Empty;
            bool changed = false;

            JsonReference refs = null;
            // A patient's references come from the practitioner's option named after the patient;
            // without a patient, from flussiStore in the practitioner's user ini.
            string stored = IsPatient(patientId) ? ReadPatientStore(patientId) : ReadPractitionerStore();
            if (!string.IsNullOrWhiteSpace(stored))
            {
                // Unreadable JSON is treated as none: a fresh JsonReference is built and, since
                // changed is set, written over the stored text.
                try
                {
                    refs = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonReference>(stored);
                }
                catch (Exception)
                {
                }
            }
            if (refs == null)
            {
                refs = new JsonReference();
                changed = true;
            }

            // Practitioner and organisation are set from the options on every call, overriding the
            // JSON; an empty option yields a new urn:uuid: reference each time, which alone does
            // not set changed and so is not saved unless something else changed.
            string practitioner = ReadOption(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Practitioner);
            refs.PractitionerResource = string.IsNullOrEmpty(practitioner) ? FlussiAcnVeneto.tools.TableTags.K.PractitionerResourcePrefix + Guid.NewGuid() : practitioner;
            // The MGI is only read here; a missing option gives an empty string.
            refs.PractitionerMGI = ReadOption(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_PractitionerMGI) ?? string.Empty;
            string organization = ReadOption(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Organization);
            refs.OrganizationResource = string.IsNullOrEmpty(organization) ? FlussiAcnVeneto.tools.TableTags.K.OrganizationResourcePrefix + Guid.NewGuid() : organization;

            // Unlike the practitioner, the patient reference is made once and kept in the JSON
            // until a response replaces it with Patient/id.
            if (string.IsNullOrEmpty(refs.PatientResource))
            {
                refs.PatientResource = NewResourcePrefix + Guid.NewGuid();
                changed = true;
            }

            // Data may be missing from JSON that never had it; the dictionary is created before
            // the month lookup.
            if (refs.Data == null)
            {
                refs.Data = new Dictionary<string, JsonMonthReference>();
            }
            // A new month entry gets the current local time in ticks as both creation and last
            // update.
            if (!refs.Data.ContainsKey(key) || refs.Data[key] == null)
            {
                refs.Data[key] = new JsonMonthReference() { DateCreation = DateTime.Now.Ticks, LastUpdate = DateTime.Now.Ticks };
                changed = true;
            }
            // Complete runs on stored entries too, so JSON lacking some members is filled in and
            // saved.
            changed |= Complete(refs.Data[key]);

            // A plain read with nothing created or filled writes nothing.
            if (changed)
            {
                SetReferences(patientId, refs);
            }

            // The field holds the result of the last call, for whichever patient or practitioner
            // was asked last.
            references = refs;
            return refs;
        }

        /// <summary>
        /// Stores the references: the practitioner and organisation that the server knows in the
        /// practitioner's options, the rest under the patient (or, without one, in the user ini).
        /// The group-practice code (MGI) is not written here: it is chosen through the agreements'
        /// repository.
        /// </summary>
        public override bool SetReferences(IIdentifier patientId, JsonReference data)
        {
            // Null data stores nothing and returns false; every other path returns true.
            if (data == null)
            {
                return false;
            }

            List<KeyValuePair<string, string>> opzioni = new List<KeyValuePair<string, string>>();
            // Only references assigned by the server, with a Practitioner/ or Organization/
            // prefix, go to the options; urn:uuid: references stay in the JSON alone.
            if (!string.IsNullOrEmpty(data.PractitionerResource) && data.PractitionerResource.StartsWith(FlussiAcnVeneto.tools.TableTags.K.MilleFhirPractitionerTag))
            {
                opzioni.Add(new KeyValuePair<string, string>(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Practitioner, data.PractitionerResource));
            }
            if (!string.IsNullOrEmpty(data.OrganizationResource) && data.OrganizationResource.StartsWith("Organization/"))
            {
                opzioni.Add(new KeyValuePair<string, string>(FlussiAcnVeneto.tools.TableTags.K.PractitionerMGR_Organization, data.OrganizationResource));
            }

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            // For a patient, the shared options and the patient's JSON are written in one
            // SetUserOpzioni call.
            if (IsPatient(patientId))
            {
                opzioni.Add(new KeyValuePair<string, string>(PatientOptionName(patientId), json));
                storage.SetUserOpzioni(Practitioner.IdMw.IdStr, opzioni);
            }
            else
            {
                // Without a patient, options are written only when there are some, and the JSON
                // goes to flussiStore in the user ini.
                if (opzioni.Count > 0)
                {
                    storage.SetUserOpzioni(Practitioner.IdMw.IdStr, opzioni);
                }
                WritePractitionerStore(json);
            }
            return true;
        }

        /// <summary>
        /// Keeps what the transaction response gives back (entry locations "Type/id/_history/n",
        /// in the order of the request's entries) in the references for the period, and clears its
        /// error.
        /// </summary>
        public override void ProcessBundleResponse(Bundle request, Bundle response, IIdentifier patientId, string dataInizio, string saml, FhirService service)
        {
            // GetReferences creates and saves the month entry when missing, so the lookup on the
            // next line cannot miss; the other handlers rely on the same.
            JsonReference refs = GetReferences(dataInizio, patientId);
            JsonMonthReference month = refs.Data[dataInizio ?? string.Empty];

            // Response entries match request entries by position, as a FHIR transaction response
            // keeps the request's order; entries whose location does not parse are skipped.
            for (int i = 0; i < response.Entry.Count; i++)
            {
                Bundle.EntryComponent entry = response.Entry[i];
                string type, id;
                if (!ParseLocation(entry?.Response?.Location, out type, out id))
                {
                    continue;
                }

                switch (type)
                {
                    case "Patient":
                        refs.PatientResource = type + "/" + id;
                        break;
                    case "Practitioner":
                        // The prefix is "Practitioner/", so SetReferences copies this reference to
                        // the practitioner's option.
                        refs.PractitionerResource = FlussiAcnVeneto.tools.TableTags.K.MilleFhirPractitionerTag + id;
                        break;
                    case "Organization":
                        refs.OrganizationResource = type + "/" + id;
                        break;
                    case "CarePlan":
                        month.ResourceId = type + "/" + id;
                        break;
                    case "MessageHeader":
                        month.MessageHeader = FlussiAcnVeneto.tools.TableTags.K.MessageBundleResponsePrefix + id;
                        break;
                    case "Observation":
                        // The agreement's code is that of the returned resource, or of the request's
                        // entry in the same place.
                        Observation observation = entry.Resource as Observation;
                        // When the response entry carries no resource, the request entry at the
                        // same index supplies the agreement code.
                        if (observation == null && request != null && i < request.Entry.Count)
                        {
                            observation = request.Entry[i].Resource as Observation;
                        }
                        string code = observation?.Code?.Coding?.FirstOrDefault()?.Code;
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (month.PattiAziendali == null)
                            {
                                month.PattiAziendali = new Dictionary<string, string>();
                            }
                            // One reference per agreement code; a code repeated in the bundle
                            // keeps the last location.
                            month.PattiAziendali[code] = FlussiAcnVeneto.tools.TableTags.K.ObservationResourcePrefix + id;
                        }
                        break;
                }
            }

            // A successful response clears the month's error, queue flag and error texts, even
            // when some entries were skipped.
            month.IsInError = false;
            month.IsInQueue = false;
            month.ErrorDescription = "";
            month.ErrorValueBase64 = "";
            month.LastUpdate = DateTime.Now.Ticks;
            // The save writes the month and any Patient, Practitioner or Organization reference
            // the response assigned.
            SetReferences(patientId, refs);
        }

        /// <summary>An outcome with a Duplicate issue is accepted (the data is already on the server); any other marks the period in error.</summary>
        public override void ProcessOperationOutcomeResponse(OperationOutcome response, IIdentifier patientId, string dataInizio)
        {
            JsonReference refs = GetReferences(dataInizio, patientId);
            JsonMonthReference month = refs.Data[dataInizio ?? string.Empty];

            // Only the first Duplicate issue counts; its MessageHeader/ location, if any, becomes
            // the month's header. Unlike a bundle response, IsInQueue is left as it is, and a null
            // issue list falls to the error branch.
            OperationOutcome.IssueComponent warn = response.Issue?.Find(r => r.Code == OperationOutcome.IssueType.Duplicate);
            if (warn != null)
            {
                string loc = warn.Location?.Where(l => l != null && l.StartsWith(FlussiAcnVeneto.tools.TableTags.K.FlussiResponseTag_MessageHeader)).FirstOrDefault();
                if (loc != null)
                {
                    month.MessageHeader = loc;
                }
                month.IsInError = false;
                month.ErrorDescription = "";
                month.ErrorValueBase64 = "";
            }
            else
            {
                MarkInError(month, response);
            }
            // Last update and save happen for both outcomes.
            month.LastUpdate = DateTime.Now.Ticks;
            SetReferences(patientId, refs);
        }

        /// <summary>Marks the period in error with the outcome's issues.</summary>
        public override void ProcessErrorResponse(OperationOutcome response, IIdentifier patientId, string dataInizio)
        {
            JsonReference refs = GetReferences(dataInizio, patientId);
            JsonMonthReference month = refs.Data[dataInizio ?? string.Empty];
            // Unlike ProcessOperationOutcomeResponse, a Duplicate issue here is still recorded as
            // an error.
            MarkInError(month, response);
            month.LastUpdate = DateTime.Now.Ticks;
            SetReferences(patientId, refs);
        }

        public override void SetError(string error, IIdentifier patientId, string dataInizio)
        {
            JsonReference refs = GetReferences(dataInizio, patientId);
            JsonMonthReference month = refs.Data[dataInizio ?? string.Empty];
            // The earlier ErrorValueBase64 is left in place; only the flag and description change.
            month.IsInError = true;
            month.ErrorDescription = error ?? "";
            month.LastUpdate = DateTime.Now.Ticks;
            SetReferences(patientId, refs);
        }

        /// <summary>A warning leaves the period's error as it is; its text is kept as the period's status.</summary>
        public override void SetWarning(string warning, IIdentifier patientId, string dataInizio)
        {
            JsonReference refs = GetReferences(dataInizio, patientId);
            JsonMonthReference month = refs.Data[dataInizio ?? string.Empty];
            month.Status = warning ?? "";
            month.LastUpdate = DateTime.Now.Ticks;
            SetReferences(patientId, refs);
        }

        #endregion

        #region Helpers

        /// <summary>Issue texts as the agreements' repository writes them; the first extension, Base64, is the rejected message.</summary>
        private static void MarkInError(JsonMonthReference month, OperationOutcome response)
        {
            string sVal = "";
            // Only a Base64Binary first extension is read; its bytes are decoded as UTF-8, and
            // that text, not Base64, is stored in ErrorValueBase64.
            if (response?.Extension != null && response.Extension.Count > 0 && response.Extension[0].Value is Base64Binary)
            {
                byte[] value = ((Base64Binary)response.Extension[0].Value).Value;
                sVal = value == null ? "" : System.Text.Encoding.UTF8.GetString(value);
            }

            string displayDescription = string.Empty;
            // Each issue adds its coding displays, one per line, or its diagnostics when it has no
            // details; two issues, one with displays "A" and "B", one with diagnostics "C", give
            // "A\r\nB\r\nC\r\n". Details with no codings add nothing.
            foreach (var item in response?.Issue ?? new List<OperationOutcome.IssueComponent>())
            {
                if (item.Details != null)
                {
                    foreach (var it in item.Details.Coding)
                    {
                        displayDescription += it.Display + "\r\n";
                    }
                }
                else
                {
                    displayDescription += item.Diagnostics + "\r\n";
                }
            }

            month.ErrorValueBase64 = sVal;
            month.ErrorDescription = displayDescription ?? "";
            month.IsInError = true;
        }

        /// <summary>Gives the members that the flow reads without checking a value; true when one was missing.</summary>
        private static bool Complete(JsonMonthReference month)
        {
            bool changed = false;
            if (string.IsNullOrEmpty(month.ResourceId))
            {
                // Not yet on the server: the care plan goes in the bundle under this full url.
                month.ResourceId = NewResourcePrefix + Guid.NewGuid();
                changed = true;
            }
            // Only null members are filled; existing values, empty ones included, are left
            // untouched.
            if (month.ErrorDescription == null) { month.ErrorDescription = ""; changed = true; }
            if (month.ErrorValueBase64 == null) { month.ErrorValueBase64 = ""; changed = true; }
            if (month.MessageHeader == null) { month.MessageHeader = ""; changed = true; }
            if (month.Status == null) { month.Status = ""; changed = true; }
            if (month.PattiAziendali == null) { month.PattiAziendali = new Dictionary<string, string>(); changed = true; }
            if (month.History == null) { month.History = new List<JsonReference>(); changed = true; }
            return changed;
        }

        /// <summary>Type and id of a location "Type/id[/_history/n]", relative or absolute.</summary>
        private static bool ParseLocation(string location, out string type, out string id)
        {
            // Both outputs are null whenever the result is false.
            type = null;
            id = null;
            if (string.IsNullOrEmpty(location))
            {
                return false;
            }

            // The query string is dropped and empty segments removed:
            // "base/fhir/Observation/42/_history/1" gives segments base, fhir, Observation, 42,
            // _history, 1; _history is at 4, so last is 3, type Observation, id 42. "Patient/7"
            // gives last 1; a single segment gives last 0 and false.
            string[] segs = location.Split('?')[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int history = Array.IndexOf(segs, "_history");
            int last = history >= 0 ? history - 1 : segs.Length - 1;
            if (last < 1)
            {
                return false;
            }
            type = segs[last - 1];
            id = segs[last];
            return true;
        }

        private static bool IsPatient(IIdentifier patientId)
        {
            // An identifier with an empty IdStr counts as no patient, so the practitioner-level
            // store is used.
            return patientId != null && !string.IsNullOrEmpty(patientId.IdStr);
        }

        private static string PatientOptionName(IIdentifier patientId)
        {
            // For patient id 123 the option is FLUSSI_MGR_PAZIENTE_123.
            return PatientOptionPrefix + patientId.IdStr;
        }

        /// <summary>The value of the practitioner's option with exactly this name, or null.</summary>
        private string ReadOption(string name)
        {
            // Of the options returned, the first whose name equals name exactly is used; none
            // gives null.
            return storage.GetGenericUserOpzioni(Practitioner.IdMw.IdStr, name).Find(o => o.opzione == name)?.valore;
        }

        private string ReadPatientStore(IIdentifier patientId)
        {
            return ReadOption(PatientOptionName(patientId));
        }

        private string ReadPractitionerStore()
        {
            return ReadUserExtraInfo()?.flussiStore;
        }

        private void WritePractitionerStore(string json)
        {
            // A missing or unreadable ini becomes a new object seeded with the practitioner's
            // printer settings and substitute (the practitioner's own id when there is none); an
            // existing one has only flussiStore replaced.
            Beans.ConfigManager.UserExtraInfo userExtra = ReadUserExtraInfo();
            if (userExtra == null)
            {
                userExtra = new Beans.ConfigManager.UserExtraInfo();
                userExtra.defaultprinter = Practitioner.DefaultPrinter;
                userExtra.defaultprinter_nossn = Practitioner.DefaultPrinterNoSSN;
                userExtra.defaultprinter_demat = Practitioner.DefaultPrinterDemat;
                userExtra.defaultprinter_demat_coll = Practitioner.DefaultPrinterDematColl;
                userExtra.stampadiretta = Practitioner.StampaDiretta == 1;
                userExtra.substitute = (Practitioner.SostitutoAttualeIdMw == null) ? Practitioner.IdMw.IdStr : Practitioner.SostitutoAttualeIdMw.IdStr;
            }
            userExtra.flussiStore = json;
            new MilleBridge.Adapter.UserAdapter(ConnectionParams).SetUtIni(Practitioner.IdMw.IdStr, Newtonsoft.Json.JsonConvert.SerializeObject(userExtra));
        }

        private Beans.ConfigManager.UserExtraInfo ReadUserExtraInfo()
        {
            string utIni = new MilleBridge.Adapter.UserAdapter(ConnectionParams).GetUtIni(Practitioner.IdMw.IdStr);
            // An empty or unparsable ini gives null, which WritePractitionerStore treats as
            // missing.
            if (string.IsNullOrWhiteSpace(utIni))
            {
                return null;
            }
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Beans.ConfigManager.UserExtraInfo>(utIni);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The period filter excludes rows with a null date, so Convert.ToDateTime never receives
        /// DBNull here; a null doctor id becomes "" before FromIdStr.
        /// </summary>
        private static Visita MapVisita(DbDataReader r)
        {
            return new Visita
            {
                Id = Text(r, "id"),
                IdPaziente = IdMwPatient.FromIdStr(Text(r, "id_paziente")),
                IdMedico = IdMwUser.FromIdStr(Text(r, "id_medico") ?? ""),
                DataEffettuazione = Convert.ToDateTime(r["data_effettuazione"], CultureInfo.InvariantCulture),
                IdPrestazioneOvisita = Text(r, "tipo"),
                Icd9Diagnosi = Text(r, "icd9_diagnosi"),
                Nota = Text(r, "nota")
            };
        }

        /// <summary>A service with its kind (ADI, ADP or PPIP).</summary>
        private static Tuple<string, PPIP> MapPrestazione(DbDataReader r)
        {
            // Both date members get the service date, and IdPersona repeats the patient id as text
            // so LoadData can collect it.
            DateTime data = Convert.ToDateTime(r["data_prestazione"], CultureInfo.InvariantCulture);
            string idPaziente = Text(r, "id_paziente");
            var prestazione = new PPIP
            {
                Id = Text(r, "id"),
                IdPaziente = IdMwPatient.FromIdStr(idPaziente),
                IdPersona = idPaziente,
                IdMedico = IdMwUser.FromIdStr(Text(r, "id_medico") ?? ""),
                Esecutore = Text(r, "esecutore") ?? "",
                IdPrestazione = Text(r, "id_prestazione"),
                Branca = Text(r, "branca"),
                DataPrestazione = data,
                DataEffettuazione = data,
                IdPrestazioneOvisita = "PRESTAZIONE",
                Icd9Diagnosi = Text(r, "icd9_diagnosi"),
                Nota = Text(r, "nota")
            };
            // The kind is returned untrimmed beside the service; LoadData normalises it.
            return new Tuple<string, PPIP>(Text(r, "tipo"), prestazione);
        }

        private static Accertamento MapAccertamento(DbDataReader r)
        {
            // A null registration date maps to null rather than throwing.
            return new Accertamento
            {
                Id = Text(r, "id"),
                IdPaziente = IdMwPatient.FromIdStr(Text(r, "id_paziente")),
                IdMedico = IdMwUser.FromIdStr(Text(r, "id_medico") ?? ""),
                DataRegistrazione = r["data_registrazione"] is DBNull ? (DateTime?)null : Convert.ToDateTime(r["data_registrazione"], CultureInfo.InvariantCulture),
                OrigineSpesa = Text(r, "origine_spesa"),
                Cdc = Text(r, "cdc")
            };
        }

        private static string Text(DbDataReader r, string column)
        {
            object value = r[column];
            // DBNull becomes null; other values convert with the invariant culture, so a decimal
            // reads 1.5, never 1,5.
            return value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool TryParseId(string id, out int value)
        {
            // NumberStyles.Integer allows a sign and surrounding whitespace; values outside Int32
            // range fail.
            return int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class DbParam
        {
            public string Name;
            public DbType Type;
            public object Value;
        }

        private static DbParam Param(string name, DbType type, object value)
        {
            return new DbParam { Name = name, Type = type, Value = value };
        }

        /// <summary>Runs a query whose values all go as command parameters (@name in the text).</summary>
        private List<T> Query<T>(string sql, Func<DbDataReader, T> map, params DbParam[] parameters)
        {
            var rows = new List<T>();
            // Each call opens and closes its own connection from the storage's provider factory;
            // nothing is held between calls.
            DbProviderFactory factory = storage.ProviderFactory;
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = ConnectionParams.ConnectionString();
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (DbParam p in parameters)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = p.Name;
                        parameter.DbType = p.Type;
                        // Null becomes DBNull.Value, which is how ADO.NET parameters carry SQL
                        // NULL.
                        parameter.Value = p.Value ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // map runs while the reader is on the row, so it must read every
                            // column it needs before the next Read.
                            rows.Add(map(reader));
                        }
                    }
                }
            }
            return rows;
        }

        #endregion
    }
}
