using System;
using Beans;

namespace Elvetia.Selrivo
{
    /// <summary>A service of the care programmes (prestazioni: home care ADI/ADP and specialist services).</summary>
    public class PPIP : Visita
    {
        /// <summary>The patient's id as text (same value as IdPaziente.IdStr).</summary>
        public string IdPersona { get; set; }
        public string IdPrestazione { get; set; }
        /// <summary>Id of the user who gave the service.</summary>
        public string Esecutore { get; set; }
        public string Branca { get; set; }
        public DateTime DataPrestazione { get; set; }
    }
}
