namespace Elvetia.Selrivo
{
    /// <summary>
    /// Options of the flows: what is synchronised with the regional server before sending and
    /// which indicators are added. The window shows them in its "Impostazioni" grid (Shift+F10).
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Format of the dates that the host passes as text.
        /// </summary>
        public const string DATE_FORMAT = "dd/MM/yyyy";

        public bool SincronizzaPaziente { get; set; } = true;

        public bool SincronizzaMedico { get; set; } = true;

        public bool SincronizzaCarePlan { get; set; } = true;

        public bool SincronizzaObservation { get; set; } = true;

        public bool ForzaReinvioDiTutto { get; set; }

        public bool DisservizioSuSearch { get; set; }

        public bool IdMpiRandomSeVuoto { get; set; }

        public bool AggiungiIndicatoreNonMGI { get; set; }

        public bool AggiungiIndicatoreERR { get; set; }

        public bool AggiungiIndicatoreTIME { get; set; }

        public bool AggiungiIndicatoreTIME2 { get; set; }

        public bool AggiungiIndicatore6999 { get; set; }
    }
}
