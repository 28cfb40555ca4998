namespace Elvetia.Selrivo
{
    /// <summary>
    /// A row of a coding table: code and display.
    /// </summary>
    public class CodingElement
    {
        public string rowid { get; set; }
        public string code { get; set; }
        public string display { get; set; }

        /// <summary>
        /// What a health check's cost centre is matched against.
        /// </summary>
        public string Keyword => code;
    }
}
