// Stand-in for the host's patient beans (Beans.Interface.IPazienteBase; Beans.IPaziente, Paziente, Convenzione, StatoAffiliazione).
using System.Collections.Generic;
using Eu.Dedalus.MilleCommons.Beans;

namespace Beans.Interface
{
    public interface IPazienteBase
    {
        string Nome { get; set; }
        string Cognome { get; set; }
        string CodiceFiscale { get; set; }
        Sesso Sesso { get; set; }
    }
}

namespace Beans
{
    using Beans.Interface;

    /// <summary>Agreement under which the patient is looked after.</summary>
    public enum Convenzione { SSN, MMG, PLS }

    /// <summary>State of the patient's registration with the practitioner; Attivo is a current registration.</summary>
    public enum StatoAffiliazione { Attivo, NonValido, Revocato, TERMINATO, DEREGISTRATO, SCADUTO, REVOCATO }

    public interface IPaziente : IPazienteBase
    {
        /// <summary>The record id (IdMw.IdStr).</summary>
        string Id { get; }
        IdMwPatient IdMw { get; }
        Convenzione TipoConvenzione { get; }
        StatoAffiliazione StatoRevoca { get; }
        /// <summary>External ids by kind: "IdEsternoPaziente" (registry id), "CodiceRegione" (regional id).</summary>
        Dictionary<string, string> IdentificativoEsterno { get; }
        string Cellulare { get; }
        string Email { get; }
        /// <summary>The practitioner who holds the patient, and his codice fiscale.</summary>
        IdMwUser IDTitolare { get; }
        string CFTitolare { get; }
    }

    public class Paziente : IPaziente
    {
        public Paziente()
        {
            IdentificativoEsterno = new Dictionary<string, string>();
        }

        public string Id { get { return IdMw == null ? null : IdMw.IdStr; } }
        public IdMwPatient IdMw { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string CodiceFiscale { get; set; }
        public Sesso Sesso { get; set; }
        public Convenzione TipoConvenzione { get; set; }
        public StatoAffiliazione StatoRevoca { get; set; }
        public Dictionary<string, string> IdentificativoEsterno { get; set; }
        public string Cellulare { get; set; }
        public string Email { get; set; }
        public IdMwUser IDTitolare { get; set; }
        public string CFTitolare { get; set; }
    }
}
