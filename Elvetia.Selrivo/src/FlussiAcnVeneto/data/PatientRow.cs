/*
 * Holds one record as auto-properties: text fields, Image values and boolean flags. It has no
 * logic, validation or defaults beyond the language's, so strings and images start null and flags
 * start false.
 */
using System.Drawing;

namespace FlussiAcnVeneto.data
{
    class PatientRow
    {
        public Image StatoImg { get; set; }
        public string Nome { get; set; }
        public string CodiceFiscale { get; set; }
        public string TipoPaz { get; set; }
        public string Id { get; set; }
        public string Stato { get; set; }
        public string PatientId { get; set; }
        public string BundleUrl { get; set; }
        public Image conferma { get; set; }
        public Image mostra_messaggio { get; set; }
        public Image guarda_xml { get; set; }
        public bool DaInviare { get; set; }
        public Image Elimina { get; set; }
        public Image mostra_scartato { get; set; }
        /// <summary>
        /// InErrore and Errore are set separately, and nothing here keeps them consistent.
        /// </summary>
        public bool InErrore { get; set; }
        public string Errore { get; set; }
        public string IdMW { get; set; }
        public string IdCasoVen { get; set; }
        public bool Flag_Scartato { get; set; }
    }
}
