-- Seed data of the host tables: one practitioner (and a colleague), three patients, and November 2026 of their care.
-- The codici fiscali of the practitioner and of the first two patients match the FHIR seed in tests/seed.

INSERT INTO utenti (id, username, password, cognome, nome, cfiscale, codice_regionale, codice_asl, codice_regione, tipo, contratto,
                    default_printer, stampa_diretta, ut_ini) VALUES
    (1, 'medico', 'medico', 'Medico', 'Test', 'TSTMDC70A01L736A', '123456', '501', '050', 'MedicoBase', 'MedicoBase', 'PDF', 0, NULL),
    (2, 'pediatra', 'pediatra', 'Pediatra', 'Giulia', 'PDTGLI75B41L736E', '654321', '501', '050', 'MedicoPediatra', 'MedicoPediatra', 'PDF', 0, NULL);

INSERT INTO pazienti (id, cognome, nome, cfiscale, sesso, data_nascita, convenzione, stato_revoca, id_titolare, cellulare, email, id_esterno) VALUES
    (1001, 'Paziente', 'Anna',  'TSTPZA80A01L736B', 'F', '1980-01-01', 'SSN', 'Attivo', 1, '3331112222', 'anna.paziente@example.org',  'MPI0001001'),
    (1002, 'Paziente', 'Bruno', 'TSTPZB85A41L736C', 'M', '1985-01-01', 'SSN', 'Attivo', 1, '3332223333', NULL,                         'MPI0001002'),
    (1003, 'Verdi',    'Carla', 'TSTCRL90C45L736D', 'F', '1990-03-05', 'SSN', 'Attivo', 1, NULL,         'carla.verdi@example.org',    'MPI0001003');

INSERT INTO milleware_pazienti (cod_paziente, id_mw, uid6, username_operatore, dataoraop, cod_sistema, last_update) VALUES
    (1001, '1001', '100001', 'medico', '2026-10-01 09:00', 'RV050001001', '2026-10-01 09:00'),
    (1002, '1002', '100002', 'medico', '2026-10-01 09:00', 'RV050001002', '2026-10-01 09:00'),
    (1003, '1003', '100003', 'medico', '2026-10-01 09:00', 'RV050001003', '2026-10-01 09:00');

INSERT INTO vaccini (codice, nome, descrizione, codice_codifica, codice_minsan) VALUES
    ('INFL26', 'Antinfluenzale 2026/27', 'Vaccino antinfluenzale quadrivalente', '049321011', '049321011'),
    ('PNEU20', 'Antipneumococcico', 'Vaccino pneumococcico coniugato 20-valente', '050123016', '050123016'),
    ('COV26',  'Anti-COVID-19 2026', 'Vaccino a mRNA anti-COVID-19', '050456022', '050456022');

INSERT INTO vaccini_antigeni (cod_vaccino, codice, descrizione) VALUES
    ('INFL26', 'FLU', 'Influenza'),
    ('PNEU20', 'PNC', 'Pneumococco'),
    ('COV26',  'COV', 'SARS-CoV-2');

INSERT INTO categorie_rischio (codice, descrizione) VALUES
    ('ETA', 'Soggetto di eta pari o superiore a 60 anni'),
    ('CRON', 'Soggetto con patologia cronica'),
    ('SAN', 'Operatore sanitario');

INSERT INTO vaccinazioni (id, id_paziente, id_medico, cod_vaccino, numero_richiamo, dose, sito_inoculo, via_somministrazione, lotto,
                          codice_cat_rischio, data_esecuzione, data_registrazione, fornito_da_asl, motivi, luogo, codice_istat_luogo,
                          codice_distretto_luogo, recapito_cellulare, recapito_email, campagna_vaccinale, percorso_vaccinale, codice_invio) VALUES
    ('900001', 1001, 1, 'INFL26', '1', '0.5 ml', 'DS', 'IM', 'FL2026A01', 'CRON', '2026-11-03 10:15', '2026-11-03 10:20', true,
        '{"J11|Influenza"}', 'Ambulatorio', '027042', '01', '3331112222', NULL, true, false, NULL),
    ('900002', 1001, 1, 'COV26', '1', '0.3 ml', 'DS', 'IM', 'CV2026B07', 'CRON', '2026-11-17 11:00', '2026-11-17 11:05', true,
        '{"U07.1|COVID-19"}', 'Ambulatorio', '027042', '01', NULL, 'anna.paziente@example.org', true, false, NULL),
    ('900003', 1002, 1, 'INFL26', '1', '0.5 ml', 'SS', 'IM', 'FL2026A01', 'ETA', '2026-11-05 09:30', '2026-11-05 09:40', true,
        '{}', 'Domicilio', '027042', '01', '3332223333', NULL, true, false, NULL),
    ('900004', 1003, 2, 'PNEU20', '1', '0.5 ml', 'DS', 'IM', 'PN2026C11', 'SAN', '2026-11-12 16:00', '2026-11-12 16:10', false,
        '{"J13|Polmonite pneumococcica"}', 'Centro_Vaccinale', '027042', '02', NULL, 'carla.verdi@example.org', false, true, NULL),
    ('900005', 1003, 1, 'INFL26', '1', NULL, NULL, NULL, NULL, 'SAN', '2026-11-24 09:00', '2026-11-24 09:05', true,
        '{}', 'NonEseguito', NULL, NULL, NULL, 'carla.verdi@example.org', true, false, NULL);

UPDATE vaccinazioni SET novax_codice = 'RIF', novax_descrizione = 'Rifiuto del paziente' WHERE id = '900005';

INSERT INTO visite (id, id_paziente, id_medico, data_effettuazione, tipo, icd9_diagnosi, nota) VALUES
    (3001, 1001, 1, '2026-11-02 09:00', 'VISITA',      '[401.9] Ipertensione essenziale', 'Controllo pressione'),
    (3002, 1002, 1, '2026-11-09 10:30', 'PRESTAZIONE', NULL, 'Medicazione'),
    (3003, 1003, 1, '2026-11-20 15:45', 'VISITA',      '[465.9] Infezione acuta delle vie respiratorie superiori', NULL);

INSERT INTO visite_domiciliari (id, id_paziente, id_medico, data_effettuazione, tipo, icd9_diagnosi, nota) VALUES
    (4001, 1002, 1, '2026-11-05 09:00', 'VISITA', '[496] Broncopneumopatia cronica ostruttiva', 'Visita a domicilio'),
    (4002, 1002, 1, '2026-11-19 11:00', 'VISITA', NULL, 'Controllo a domicilio');

INSERT INTO prestazioni (id, id_paziente, id_medico, esecutore, tipo, id_prestazione, branca, data_prestazione, nota, icd9_diagnosi) VALUES
    (5001, 1002, 1, 1, 'ADI',  'ADI01', NULL, '2026-11-05 10:00', '[496] Broncopneumopatia cronica ostruttiva', NULL),
    (5002, 1002, 1, 1, 'ADP',  'ADP01', NULL, '2026-11-26 10:00', NULL, NULL),
    (5003, 1001, 1, 2, 'PPIP', 'PP010', '08', '2026-11-10 17:00', 'Spirometria', NULL),
    (5004, 1003, 1, 1, 'PPIP', 'PP020', '01', '2026-11-20 16:00', '[465.9] Infezione acuta delle vie respiratorie superiori', NULL);

INSERT INTO ricoveri (id, id_paziente, id_medico, data_registrazione, data_dimissione, origine_spesa, cdc, problema_codice, problema_descrizione) VALUES
    (6001, 1001, 1, '2026-11-06 08:00', '2026-11-09 12:00', 'SSN', 'MED', '486', 'Polmonite, agente non specificato'),
    (6002, 1003, 1, '2026-11-25 14:00', '2026-11-27 10:00', 'SSN', 'CHI', '540.9', 'Appendicite acuta');

INSERT INTO impegnative (id, id_ricovero, codice, urgenza, data) VALUES
    (7001, 6001, '050A12345678901', 'U', '2026-11-06 07:30'),
    (7002, 6002, '050A12345678902', 'B', '2026-11-25 13:00');

INSERT INTO bilanci_salute (id, id_paziente, id_medico, data_registrazione, cdc) VALUES
    (8001, 1003, 2, '2026-11-14 10:00', 'BS06');
