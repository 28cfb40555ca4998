using System.Drawing;

namespace FlussiAcnVeneto.data
{
    /// <summary>
    /// Row model for the patient list: status, error and document icons side by side.
    /// </summary>
    class PatientRow
    {
        public Image StatoImg { get; set; }
        public string Nome { get; set; }
        public string CodiceFiscale { get; set; }
        public string TipoPaz { get; set; }
        public string Id { get; set; }
        public string Stato { get; set; }
        /// <summary>
        /// Kept as a string for display, unlike the IIdMw form on observations.
        /// </summary>
        public string PatientId { get; set; }
        public string BundleUrl { get; set; }
        public Image pdf { get; set; }
        public Image info { get; set; }
        public Image xml { get; set; }
        public bool DaInviare { get; set; }
        public Image Elimina { get; set; }
        public Image StatoConsenso { get; set; }
        /// <summary>
        /// Errore holds the message text that goes with this flag.
        /// </summary>
        public bool InErrore { get; set; }
        public string Errore { get; set; }
    }
}
