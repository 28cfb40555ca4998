// Stand-in for the host's vaccination bean (Beans: Vaccino, LuogoEsecuzioneVaccino, TipoEstrazioneVaccino).
using System;
using System.Collections.Generic;
using Beans.Interface;

namespace Beans
{
    /// <summary>Where the vaccination took place; NonEseguito marks one that was not given.</summary>
    public enum LuogoEsecuzioneVaccino { Ambulatorio, Domicilio, Centro_Vaccinale, AltraSede, Altro, NonEseguito }

    /// <summary>Which vaccinations of a patient an adapter returns.</summary>
    public enum TipoEstrazioneVaccino { Tutti }

    /// <summary>One vaccination of a patient (vaccinazioni, with its vaccine from vaccini).</summary>
    public class Vaccino
    {
        public Vaccino()
        {
            MotivoVaccinazione = new List<string>();
        }

        public string Id { get; set; }
        public string IdPaziente { get; set; }
        public IIdentifier IdMedicoResponsabile { get; set; }
        /// <summary>Code of the vaccine in the host's catalogue (vaccini.codice).</summary>
        public string CodiceVaccino { get; set; }
        public string Nome { get; set; }
        public string Descrizione { get; set; }
        public string CodiceCodifa { get; set; }
        public string NumeroRichiamo { get; set; }
        public string Dose { get; set; }
        public string SitoInoculo { get; set; }
        public string ViaDiSomministrazione { get; set; }
        /// <summary>Lot number in the first 14 characters, then its expiry date.</summary>
        public string Lotto { get; set; }
        public string CodiceCatRischio { get; set; }
        public DateTime? DataEsecuzione { get; set; }
        public DateTime? DataRegistrazione { get; set; }
        public bool? FornitoDaAsl { get; set; }
        /// <summary>Reasons as "code|display".</summary>
        public List<string> MotivoVaccinazione { get; set; }
        public LuogoEsecuzioneVaccino? Luogo { get; set; }
        public string CodiceIstatLuogoVaccinazione { get; set; }
        public string CodiceDistrettoLuogoVaccinazione { get; set; }
        public string RecapitoCellulare { get; set; }
        public string RecapitoEmail { get; set; }
        public bool? CampagnaVaccinale { get; set; }
        public bool? PercorsoVaccinale { get; set; }
        public string NoVaxCodice { get; set; }
        public string NoVaxDescrizione { get; set; }
        public string Richiesta { get; set; }
        public string CodicePip { get; set; }
        public bool? Oscurato { get; set; }
        /// <summary>Reference of the sent record on the regional server, e.g. "Task/...".</summary>
        public string CodiceInvio { get; set; }
    }
}
