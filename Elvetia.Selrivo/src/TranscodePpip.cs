namespace Elvetia.Selrivo
{
    /// <summary>
    /// A row of the service transcoding tables: the service code, its display and the ICPC2 code
    /// it goes with.
    /// </summary>
    public class Ppip
    {
        public string rowid { get; set; }
        public string icpc2 { get; set; }
        public string code { get; set; }
        public string display { get; set; }
    }
}
