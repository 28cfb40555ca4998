// Stand-in for the host's shared bean enums (Sesso, TipoContratto).
namespace Eu.Dedalus.MilleCommons.Beans
{
    public enum Sesso { Maschile, Femmina }

    /// <summary>The practitioner's contract with the health service.</summary>
    public enum TipoContratto { MedicoBase, MedicoPediatra, Ospedaliero, Dirigente, Parametrico }
}
