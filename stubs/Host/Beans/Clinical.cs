// Stand-in for the host's clinical beans (Beans: Visita, Accertamento, Impegnativa).
using System;
using Beans.Interface;

namespace Beans
{
    /// <summary>A visit or a service given to the patient (visite, visite_domiciliari).</summary>
    public class Visita
    {
        public string Id { get; set; }
        public IIdentifier IdPaziente { get; set; }
        public IIdentifier IdMedico { get; set; }
        public DateTime DataEffettuazione { get; set; }
        /// <summary>"PRESTAZIONE" for a service, "VISITA" for a visit.</summary>
        public string IdPrestazioneOvisita { get; set; }
        /// <summary>Final diagnosis as "[code] description".</summary>
        public string Icd9Diagnosi { get; set; }
        public string Nota { get; set; }
    }

    /// <summary>A hospital stay or a health check (ricoveri, bilanci_salute).</summary>
    public class Accertamento
    {
        public string Id { get; set; }
        public IIdentifier IdPaziente { get; set; }
        public IIdentifier IdMedico { get; set; }
        public DateTime? DataRegistrazione { get; set; }
        public string OrigineSpesa { get; set; }
        public string Cdc { get; set; }
    }

    /// <summary>A referral attached to a stay (impegnative).</summary>
    public class Impegnativa
    {
        public string Id { get; set; }
        /// <summary>Priority class: "U", "B", "D" or "P".</summary>
        public string Urgenza { get; set; }
    }
}
