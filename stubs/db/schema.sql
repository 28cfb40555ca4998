-- Schema of the host tables that the plug-in and the host stand-ins (stubs/Host) touch, on PostgreSQL.
-- Names are unquoted, so PostgreSQL folds them to lower case and upper-case SQL such as
-- "SELECT PAZIENTI.ID FROM PAZIENTI WHERE PAZIENTI.CFISCALE = ..." finds them as written.

-- Users: practitioners who sign in, with their regional codes, contract, print preferences and ini (JSON).
CREATE TABLE utenti (
    id                          integer PRIMARY KEY,
    username                    text NOT NULL UNIQUE,
    password                    text NOT NULL,
    cognome                     text,
    nome                        text,
    cfiscale                    text,
    codice_regionale            text,                                -- regional practitioner code
    codice_asl                  text,
    codice_regione              text,                                -- e.g. '050'
    tipo                        text NOT NULL DEFAULT 'Medico',      -- TipoUtente: Medico, MedicoBase, MedicoPediatra
    contratto                   text NOT NULL DEFAULT 'MedicoBase',  -- TipoContratto: MedicoBase, MedicoPediatra, Ospedaliero, Dirigente, Parametrico
    default_printer             text,
    default_printer_nossn       text,
    default_printer_demat       text,
    default_printer_demat_coll  text,
    stampa_diretta              integer NOT NULL DEFAULT 0,
    id_sostituto                integer REFERENCES utenti (id),      -- current substitute, if any
    ut_ini                      text                                 -- user ini (UserExtraInfo as JSON)
);

-- User options: name/value pairs per user (MilleDbStorage.GetGenericUserOpzioni / SetUserOpzioni).
CREATE TABLE utenti_opzioni (
    id_utente  integer NOT NULL REFERENCES utenti (id),
    opzione    text NOT NULL,
    valore     text,
    PRIMARY KEY (id_utente, opzione)
);

-- Patients, each held by a practitioner (id_titolare).
CREATE TABLE pazienti (
    id            integer PRIMARY KEY,
    cognome       text NOT NULL,
    nome          text NOT NULL,
    cfiscale      text NOT NULL,
    sesso         char(1) NOT NULL DEFAULT 'M',                -- 'M' or 'F'
    data_nascita  date,
    convenzione   text NOT NULL DEFAULT 'SSN',                 -- Convenzione: SSN, MMG, PLS
    stato_revoca  text NOT NULL DEFAULT 'Attivo',              -- StatoAffiliazione: Attivo, NonValido, Revocato, ...
    id_titolare   integer REFERENCES utenti (id),
    cellulare     text,
    email         text,
    id_esterno    text                                         -- id in the regional patient registry (MPI)
);
CREATE INDEX pazienti_cfiscale ON pazienti (cfiscale);

-- Link of a patient to the regional systems; cod_sistema holds the patient's regional id.
CREATE TABLE milleware_pazienti (
    cod_paziente        integer PRIMARY KEY REFERENCES pazienti (id),
    id_mw               text,
    uid6                text,
    username_operatore  text,
    dataoraop           timestamp,
    cod_sistema         text,
    last_update         timestamp
);

-- Vaccine catalogue and the antigens of each vaccine.
CREATE TABLE vaccini (
    codice           text PRIMARY KEY,
    nome             text NOT NULL,
    descrizione      text,
    codice_codifica  text,                                     -- product code (AIC)
    codice_minsan    text
);
CREATE TABLE vaccini_antigeni (
    cod_vaccino  text NOT NULL REFERENCES vaccini (codice),
    codice       text NOT NULL,
    descrizione  text,
    PRIMARY KEY (cod_vaccino, codice)
);

-- Risk categories that a vaccination may name.
CREATE TABLE categorie_rischio (
    codice       text PRIMARY KEY,
    descrizione  text NOT NULL
);

-- Vaccinations given (or not given) to patients.
CREATE TABLE vaccinazioni (
    id                      text PRIMARY KEY,
    id_paziente             integer NOT NULL REFERENCES pazienti (id),
    id_medico               integer REFERENCES utenti (id),
    cod_vaccino             text REFERENCES vaccini (codice),
    numero_richiamo         text,
    dose                    text,
    sito_inoculo            text,
    via_somministrazione    text,
    lotto                   text,                              -- lot number in the first 14 characters, then its expiry
    codice_cat_rischio      text REFERENCES categorie_rischio (codice),
    data_esecuzione         timestamp,
    data_registrazione      timestamp,
    fornito_da_asl          boolean,
    motivi                  text[] NOT NULL DEFAULT '{}',      -- reasons as 'code|display'
    luogo                   text,                              -- LuogoEsecuzioneVaccino: Ambulatorio, Domicilio, Centro_Vaccinale, AltraSede, Altro, NonEseguito
    codice_istat_luogo      text,
    codice_distretto_luogo  text,
    recapito_cellulare      text,
    recapito_email          text,
    campagna_vaccinale      boolean,
    percorso_vaccinale      boolean,
    novax_codice            text,
    novax_descrizione       text,
    richiesta               text,
    codice_pip              text,
    oscurato                boolean,
    codice_invio            text,                              -- reference of the record sent to the regional server
    anamnesi                text
);
CREATE INDEX vaccinazioni_paziente ON vaccinazioni (id_paziente, data_esecuzione);

-- Visits in the surgery (tipo 'VISITA' or 'PRESTAZIONE'); icd9_diagnosi as '[code] description'.
CREATE TABLE visite (
    id                  integer PRIMARY KEY,
    id_paziente         integer NOT NULL REFERENCES pazienti (id),
    id_medico           integer REFERENCES utenti (id),
    data_effettuazione  timestamp NOT NULL,
    tipo                text NOT NULL DEFAULT 'VISITA',
    icd9_diagnosi       text,
    nota                text
);

-- Home visits, with the same columns.
CREATE TABLE visite_domiciliari (
    id                  integer PRIMARY KEY,
    id_paziente         integer NOT NULL REFERENCES pazienti (id),
    id_medico           integer REFERENCES utenti (id),
    data_effettuazione  timestamp NOT NULL,
    tipo                text NOT NULL DEFAULT 'VISITA',
    icd9_diagnosi       text,
    nota                text
);

-- Services of the care programmes: home care (tipo 'ADI' or 'ADP') and specialist services (tipo 'PPIP').
CREATE TABLE prestazioni (
    id                integer PRIMARY KEY,
    id_paziente       integer NOT NULL REFERENCES pazienti (id),
    id_medico         integer REFERENCES utenti (id),
    esecutore         integer REFERENCES utenti (id),           -- user who gave the service
    tipo              text NOT NULL,
    id_prestazione    text NOT NULL,                            -- service code
    branca            text,                                     -- specialist branch
    data_prestazione  timestamp NOT NULL,
    nota              text,                                     -- may hold '[code] description'
    icd9_diagnosi     text
);

-- Hospital stays, with the problem they were for.
CREATE TABLE ricoveri (
    id                    integer PRIMARY KEY,
    id_paziente           integer NOT NULL REFERENCES pazienti (id),
    id_medico             integer REFERENCES utenti (id),
    data_registrazione    timestamp NOT NULL,
    data_dimissione       timestamp,
    origine_spesa         text,
    cdc                   text,
    problema_codice       text,
    problema_descrizione  text
);

-- Referrals attached to a stay; urgenza is the priority class ('U', 'B', 'D', 'P').
CREATE TABLE impegnative (
    id          integer PRIMARY KEY,
    id_ricovero integer NOT NULL REFERENCES ricoveri (id),
    codice      text,
    urgenza     char(1),
    data        timestamp
);

-- Health checks of children.
CREATE TABLE bilanci_salute (
    id                  integer PRIMARY KEY,
    id_paziente         integer NOT NULL REFERENCES pazienti (id),
    id_medico           integer REFERENCES utenti (id),
    data_registrazione  timestamp NOT NULL,
    cdc                 text
);
