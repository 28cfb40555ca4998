// Stand-in for the host's patient adapter (PatientAdapter): reads pazienti with their holder and regional id.
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using Host;
using MilleBridge.Adapter.Interface;
using Utility;

namespace MilleBridge.Adapter
{
    public class PatientAdapter : IPatientAdapter<IPaziente>
    {
        /// <summary>Patients with the codice fiscale of their holder and the regional id kept in milleware_pazienti.</summary>
        internal const string Select =
            "SELECT p.id, p.cognome, p.nome, p.cfiscale, p.sesso, p.convenzione, p.stato_revoca, p.id_titolare, p.cellulare, p.email, " +
            "p.id_esterno, u.cfiscale AS cf_titolare, mp.cod_sistema " +
            "FROM pazienti p LEFT JOIN utenti u ON u.id = p.id_titolare LEFT JOIN milleware_pazienti mp ON mp.cod_paziente = p.id ";

        private readonly DBConnectionParams connectionParams;

        public PatientAdapter(DBConnectionParams connectionParams)
        {
            this.connectionParams = connectionParams;
        }

        /// <summary>The patient, or null when there is none with this id.</summary>
        public IPaziente GetPatientFromId(string idPaziente)
        {
            return HostDb.Query(connectionParams, Map, Select + "WHERE p.id = @p0", HostDb.Id(idPaziente)).FirstOrDefault();
        }

        /// <summary>The patient with this codice fiscale (any case), one held by the user first; null when there is none.</summary>
        public IPaziente GetPatientFromCF(string idUtente, string codiceFiscale)
        {
            return HostDb.Query(connectionParams, Map,
                Select + "WHERE upper(p.cfiscale) = upper(@p0) ORDER BY (p.id_titolare IS NOT DISTINCT FROM @p1) DESC, p.id",
                codiceFiscale ?? "", HostDb.Id(idUtente)).FirstOrDefault();
        }

        internal static Paziente Map(DbDataReader r)
        {
            var paziente = new Paziente
            {
                IdMw = IdMwPatient.FromIdStr(HostDb.Text(r, "id")),
                Cognome = HostDb.Text(r, "cognome"),
                Nome = HostDb.Text(r, "nome"),
                CodiceFiscale = HostDb.Text(r, "cfiscale"),
                Sesso = HostDb.Text(r, "sesso") == "F" ? Sesso.Femmina : Sesso.Maschile,
                TipoConvenzione = HostDb.Enum(r, "convenzione", Convenzione.SSN),
                StatoRevoca = HostDb.Enum(r, "stato_revoca", StatoAffiliazione.Attivo),
                IDTitolare = IdMwUser.FromIdStr(HostDb.Text(r, "id_titolare")),
                CFTitolare = HostDb.Text(r, "cf_titolare"),
                Cellulare = HostDb.Text(r, "cellulare"),
                Email = HostDb.Text(r, "email")
            };
            string idEsterno = HostDb.Text(r, "id_esterno");
            if (!string.IsNullOrEmpty(idEsterno))
            {
                paziente.IdentificativoEsterno["IdEsternoPaziente"] = idEsterno;
            }
            string codiceRegionale = HostDb.Text(r, "cod_sistema");
            if (!string.IsNullOrEmpty(codiceRegionale))
            {
                paziente.IdentificativoEsterno["CodiceRegione"] = codiceRegionale;
            }
            return paziente;
        }
    }
}
