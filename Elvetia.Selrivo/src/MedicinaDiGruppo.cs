namespace Elvetia.Selrivo
{
    public class MedicinaDiGruppo
    {
        private string _ulss;
        /// <summary>
        /// Also supplies the first part of display.
        /// </summary>
        public string HealthAuthority { get { return _ulss; } set { _ulss = value; } }
		private string _codice;
        public string codice { get { return _codice; } set { _codice = value; } }
		private string _descrizione;
        public string descrizione { get { return _descrizione; } set { _descrizione = value; } }
        /// <summary>
        /// Joins HealthAuthority and descrizione with " - ", so "A1" and "Nord" give "A1 - Nord"; a
        /// null field becomes an empty string.
        /// </summary>
        public string display { get { return _ulss + " - " + _descrizione; } }
    }
}
