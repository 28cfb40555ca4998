// Stand-in for the host's vaccination adapter (VaccinoAdapter): reads and writes vaccinazioni.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Beans;
using Host;
using MilleBridge.Adapter.Interface;
using Utility;

namespace MilleBridge.Adapter
{
    public class VaccinoAdapter : IVaccinoAdapter<Vaccino>
    {
        private const string Select =
            "SELECT v.id, v.id_paziente, v.id_medico, v.cod_vaccino, va.nome, va.descrizione, va.codice_codifica, v.numero_richiamo, v.dose, " +
            "v.sito_inoculo, v.via_somministrazione, v.lotto, v.codice_cat_rischio, v.data_esecuzione, v.data_registrazione, v.fornito_da_asl, " +
            "v.motivi, v.luogo, v.codice_istat_luogo, v.codice_distretto_luogo, v.recapito_cellulare, v.recapito_email, v.campagna_vaccinale, " +
            "v.percorso_vaccinale, v.novax_codice, v.novax_descrizione, v.richiesta, v.codice_pip, v.oscurato, v.codice_invio " +
            "FROM vaccinazioni v LEFT JOIN vaccini va ON va.codice = v.cod_vaccino ";

        private readonly DBConnectionParams connectionParams;

        public VaccinoAdapter(DBConnectionParams connectionParams)
        {
            this.connectionParams = connectionParams;
        }

        /// <summary>The patient's vaccination with this id, or null.</summary>
        public Vaccino GetVaccinoByID(string idVaccino, string idPaziente)
        {
            return HostDb.Query(connectionParams, Map, Select + "WHERE v.id = @p0 AND v.id_paziente = @p1", idVaccino ?? "", HostDb.Id(idPaziente)).FirstOrDefault();
        }

        /// <summary>The patient's vaccinations registered on or after dataRegistrazione (all when it is null), by date of execution.</summary>
        public List<Vaccino> GetVaccinoByPatient(string idPaziente, DateTime? dataRegistrazione, TipoEstrazioneVaccino tipo)
        {
            const string order = "ORDER BY v.data_esecuzione, v.id";
            if (dataRegistrazione == null)
            {
                return HostDb.Query(connectionParams, Map, Select + "WHERE v.id_paziente = @p0 " + order, HostDb.Id(idPaziente));
            }
            return HostDb.Query(connectionParams, Map, Select + "WHERE v.id_paziente = @p0 AND v.data_registrazione >= @p1 " + order,
                HostDb.Id(idPaziente), dataRegistrazione.Value);
        }

        /// <summary>Adds the vaccinations; with sovrascrivi a vaccination whose id exists replaces the stored one, without it the insert fails.</summary>
        public void Insert(List<Vaccino> vaccini, bool sovrascrivi)
        {
            const string columns =
                "id, id_paziente, id_medico, cod_vaccino, numero_richiamo, dose, sito_inoculo, via_somministrazione, lotto, codice_cat_rischio, " +
                "data_esecuzione, data_registrazione, fornito_da_asl, motivi, luogo, codice_istat_luogo, codice_distretto_luogo, recapito_cellulare, " +
                "recapito_email, campagna_vaccinale, percorso_vaccinale, novax_codice, novax_descrizione, richiesta, codice_pip, oscurato, codice_invio";
            string[] names = columns.Split(',').Select(c => c.Trim()).ToArray();
            string sql = "INSERT INTO vaccinazioni (" + columns + ") VALUES (" + string.Join(", ", names.Select((c, i) => "@p" + i)) + ")";
            if (sovrascrivi)
            {
                sql += " ON CONFLICT (id) DO UPDATE SET " + string.Join(", ", names.Skip(1).Select(c => c + " = EXCLUDED." + c));
            }
            using (var connection = HostDb.Open(connectionParams))
            using (var transaction = connection.BeginTransaction())
            {
                foreach (Vaccino v in vaccini)
                {
                    using (var command = HostDb.Command(connection, sql,
                        v.Id, HostDb.Id(v.IdPaziente), v.IdMedicoResponsabile == null ? null : HostDb.Id(v.IdMedicoResponsabile.IdStr), v.CodiceVaccino,
                        v.NumeroRichiamo, v.Dose, v.SitoInoculo, v.ViaDiSomministrazione, v.Lotto, v.CodiceCatRischio,
                        v.DataEsecuzione, v.DataRegistrazione, v.FornitoDaAsl, (v.MotivoVaccinazione ?? new List<string>()).ToArray(),
                        v.Luogo == null ? null : v.Luogo.Value.ToString(), v.CodiceIstatLuogoVaccinazione, v.CodiceDistrettoLuogoVaccinazione,
                        v.RecapitoCellulare, v.RecapitoEmail, v.CampagnaVaccinale, v.PercorsoVaccinale, v.NoVaxCodice, v.NoVaxDescrizione,
                        v.Richiesta, v.CodicePip, v.Oscurato, v.CodiceInvio))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Stores the additional data of a vaccination: a non-empty campagnaVaccinale or percorsoVaccinale sets that flag, an empty one
        /// clears it; altraInformazione has no column and is not kept.
        /// </summary>
        public void SetInformazioniAggiuntiveVaccino(string idPaziente, string idVaccino, string sitoInoculo, string viaDiSomministrazione,
            string campagnaVaccinale, string percorsoVaccinale, string altraInformazione, string anamnesi, string codicePip,
            string codiceIstatLuogo, string codiceDistrettoLuogo, bool oscurato)
        {
            HostDb.Execute(connectionParams,
                "UPDATE vaccinazioni SET sito_inoculo = @p2, via_somministrazione = @p3, campagna_vaccinale = @p4, percorso_vaccinale = @p5, " +
                "anamnesi = @p6, codice_pip = @p7, codice_istat_luogo = @p8, codice_distretto_luogo = @p9, oscurato = @p10 " +
                "WHERE id = @p1 AND id_paziente = @p0",
                HostDb.Id(idPaziente), idVaccino ?? "", sitoInoculo, viaDiSomministrazione, !string.IsNullOrEmpty(campagnaVaccinale),
                !string.IsNullOrEmpty(percorsoVaccinale), anamnesi, codicePip, codiceIstatLuogo, codiceDistrettoLuogo, oscurato);
        }

        private static Vaccino Map(DbDataReader r)
        {
            string idMedico = HostDb.Text(r, "id_medico");
            object motivi = r["motivi"];
            string luogo = HostDb.Text(r, "luogo");
            LuogoEsecuzioneVaccino parsed;
            return new Vaccino
            {
                Id = HostDb.Text(r, "id"),
                IdPaziente = HostDb.Text(r, "id_paziente"),
                IdMedicoResponsabile = idMedico == null ? null : IdMwUser.FromIdStr(idMedico),
                CodiceVaccino = HostDb.Text(r, "cod_vaccino"),
                Nome = HostDb.Text(r, "nome"),
                Descrizione = HostDb.Text(r, "descrizione"),
                CodiceCodifa = HostDb.Text(r, "codice_codifica"),
                NumeroRichiamo = HostDb.Text(r, "numero_richiamo"),
                Dose = HostDb.Text(r, "dose"),
                SitoInoculo = HostDb.Text(r, "sito_inoculo"),
                ViaDiSomministrazione = HostDb.Text(r, "via_somministrazione"),
                Lotto = HostDb.Text(r, "lotto"),
                CodiceCatRischio = HostDb.Text(r, "codice_cat_rischio"),
                DataEsecuzione = HostDb.Date(r, "data_esecuzione"),
                DataRegistrazione = HostDb.Date(r, "data_registrazione"),
                FornitoDaAsl = HostDb.Bool(r, "fornito_da_asl"),
                MotivoVaccinazione = motivi is string[] ? ((string[])motivi).ToList() : new List<string>(),
                Luogo = luogo != null && Enum.TryParse(luogo, true, out parsed) ? parsed : (LuogoEsecuzioneVaccino?)null,
                CodiceIstatLuogoVaccinazione = HostDb.Text(r, "codice_istat_luogo"),
                CodiceDistrettoLuogoVaccinazione = HostDb.Text(r, "codice_distretto_luogo"),
                RecapitoCellulare = HostDb.Text(r, "recapito_cellulare"),
                RecapitoEmail = HostDb.Text(r, "recapito_email"),
                CampagnaVaccinale = HostDb.Bool(r, "campagna_vaccinale"),
                PercorsoVaccinale = HostDb.Bool(r, "percorso_vaccinale"),
                NoVaxCodice = HostDb.Text(r, "novax_codice"),
                NoVaxDescrizione = HostDb.Text(r, "novax_descrizione"),
                Richiesta = HostDb.Text(r, "richiesta"),
                CodicePip = HostDb.Text(r, "codice_pip"),
                Oscurato = HostDb.Bool(r, "oscurato"),
                CodiceInvio = HostDb.Text(r, "codice_invio")
            };
        }
    }
}
