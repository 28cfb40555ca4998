// Stand-in for the host's user adapter (UserAdapter): reads users and their ini from the utenti table.
using System.Data.Common;
using System.Linq;
using Beans;
using Beans.Interface;
using Eu.Dedalus.MilleCommons.Beans;
using Host;
using MilleBridge.Adapter.Interface;
using Utility;

namespace MilleBridge.Adapter
{
    public class UserAdapter : IUserAdapter<IUser>
    {
        private const string Columns =
            "id, username, password, cognome, nome, cfiscale, codice_regionale, codice_asl, codice_regione, tipo, contratto, " +
            "default_printer, default_printer_nossn, default_printer_demat, default_printer_demat_coll, stampa_diretta, id_sostituto";

        private readonly DBConnectionParams connectionParams;

        public UserAdapter(DBConnectionParams connectionParams)
        {
            this.connectionParams = connectionParams;
        }

        /// <summary>The user (a PdsUser), or null when there is none with this id.</summary>
        public IUser GetUserFromId(string idUtente)
        {
            return HostDb.Query(connectionParams, Map, "SELECT " + Columns + " FROM utenti WHERE id = @p0", HostDb.Id(idUtente)).FirstOrDefault();
        }

        /// <summary>The user with this user name (any case) and password, or null.</summary>
        internal PdsUser GetUserFromCredentials(string username, string password)
        {
            return HostDb.Query(connectionParams, Map, "SELECT " + Columns + " FROM utenti WHERE lower(username) = lower(@p0) AND password = @p1",
                username ?? "", password ?? "").FirstOrDefault();
        }

        /// <summary>The user's ini text, or null.</summary>
        public string GetUtIni(string idUtente)
        {
            return HostDb.Query(connectionParams, r => HostDb.Text(r, "ut_ini"), "SELECT ut_ini FROM utenti WHERE id = @p0", HostDb.Id(idUtente)).FirstOrDefault();
        }

        public void SetUtIni(string idUtente, string utIni)
        {
            HostDb.Execute(connectionParams, "UPDATE utenti SET ut_ini = @p1 WHERE id = @p0", HostDb.Id(idUtente), utIni);
        }

        private static PdsUser Map(DbDataReader r)
        {
            return new PdsUser
            {
                IdMw = IdMwUser.FromIdStr(HostDb.Text(r, "id")),
                Username = HostDb.Text(r, "username"),
                Password = HostDb.Text(r, "password"),
                Cognome = HostDb.Text(r, "cognome"),
                Nome = HostDb.Text(r, "nome"),
                CodiceFiscale = HostDb.Text(r, "cfiscale"),
                CodiceRegionale = HostDb.Text(r, "codice_regionale"),
                CodiceAsl = HostDb.Text(r, "codice_asl"),
                CodiceRegione = HostDb.Text(r, "codice_regione"),
                Tipo = HostDb.Enum(r, "tipo", TipoUtente.Medico),
                Contratto = HostDb.Enum(r, "contratto", TipoContratto.MedicoBase),
                DefaultPrinter = HostDb.Text(r, "default_printer"),
                DefaultPrinterNoSSN = HostDb.Text(r, "default_printer_nossn"),
                DefaultPrinterDemat = HostDb.Text(r, "default_printer_demat"),
                DefaultPrinterDematColl = HostDb.Text(r, "default_printer_demat_coll"),
                StampaDiretta = int.Parse(HostDb.Text(r, "stampa_diretta") ?? "0"),
                SostitutoAttualeIdMw = IdMwUser.FromIdStr(HostDb.Text(r, "id_sostituto"))
            };
        }
    }
}
