// Stand-in for the host's patient search (AdoQueueDao.GetPazienti).
using System;
using System.Collections.Generic;
using Beans;
using Host;
using MilleBridge.Adapter;
using Utility;

namespace MilleBridge.Queue
{
    public class AdoQueueDao : IDisposable
    {
        private const string Order = "ORDER BY p.cognome, p.nome, p.id LIMIT 500";

        private readonly DBConnectionParams connectionParams;

        public AdoQueueDao(DBConnectionParams connectionParams)
        {
            this.connectionParams = connectionParams;
        }

        /// <summary>
        /// Patients whose surname, name and codice fiscale start with the given texts (any case; an empty text matches all),
        /// limited to the patients held by idMedico when that is given; at most 500, by surname and name.
        /// </summary>
        public List<Paziente> GetPazienti(string cognome, string nome, string codiceFiscale, string idMedico)
        {
            string sql = PatientAdapter.Select +
                "WHERE upper(p.cognome) LIKE upper(@p0) || '%' AND upper(p.nome) LIKE upper(@p1) || '%' AND upper(p.cfiscale) LIKE upper(@p2) || '%' ";
            if (string.IsNullOrEmpty(idMedico))
            {
                return HostDb.Query(connectionParams, PatientAdapter.Map, sql + Order, Like(cognome), Like(nome), Like(codiceFiscale));
            }
            return HostDb.Query(connectionParams, PatientAdapter.Map, sql + "AND p.id_titolare = @p3 " + Order,
                Like(cognome), Like(nome), Like(codiceFiscale), HostDb.Id(idMedico));
        }

        /// <summary>The text with LIKE's wildcards escaped, so it matches literally.</summary>
        private static string Like(string text)
        {
            return (text ?? "").Trim().Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }

        public void Dispose()
        {
        }
    }
}
