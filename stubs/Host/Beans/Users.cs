// Stand-in for the host's user beans (Beans.Interface.IUser; Beans.IPdsUser, PdsUser, TipoUtente; Beans.ConfigManager.UserExtraInfo).
using Eu.Dedalus.MilleCommons.Beans;

namespace Beans.Interface
{
    public interface IUser
    {
        IdMwUser IdMw { get; }
        string Username { get; }
        string Nome { get; }
        string Cognome { get; }
        string CodiceFiscale { get; }
        TipoUtente Tipo { get; }
    }
}

namespace Beans
{
    using Beans.Interface;

    /// <summary>Kind of user account: Medico is a practitioner without a role, the others name the role.</summary>
    public enum TipoUtente { Medico, MedicoBase, MedicoPediatra }

    /// <summary>A practitioner: regional codes, contract and print preferences on top of the account.</summary>
    public interface IPdsUser : IUser
    {
        string Password { get; }
        string CodiceRegionale { get; }
        string CodiceAsl { get; }
        string CodiceRegione { get; }
        TipoContratto Contratto { get; }
        string DefaultPrinter { get; }
        string DefaultPrinterNoSSN { get; }
        string DefaultPrinterDemat { get; }
        string DefaultPrinterDematColl { get; }
        int StampaDiretta { get; }
        IdMwUser SostitutoAttualeIdMw { get; }
    }

    public class PdsUser : IPdsUser
    {
        public IdMwUser IdMw { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string CodiceFiscale { get; set; }
        public TipoUtente Tipo { get; set; }
        public string CodiceRegionale { get; set; }
        public string CodiceAsl { get; set; }
        public string CodiceRegione { get; set; }
        public TipoContratto Contratto { get; set; }
        public string DefaultPrinter { get; set; }
        public string DefaultPrinterNoSSN { get; set; }
        public string DefaultPrinterDemat { get; set; }
        public string DefaultPrinterDematColl { get; set; }
        public int StampaDiretta { get; set; }
        public IdMwUser SostitutoAttualeIdMw { get; set; }
    }
}

namespace Beans.ConfigManager
{
    /// <summary>The user's ini (utenti.ut_ini), kept as JSON with these member names.</summary>
    public class UserExtraInfo
    {
        public string defaultprinter { get; set; }
        public string defaultprinter_nossn { get; set; }
        public string defaultprinter_demat { get; set; }
        public string defaultprinter_demat_coll { get; set; }
        public bool stampadiretta { get; set; }
        public string substitute { get; set; }
        public string flussiStore { get; set; }
    }
}
