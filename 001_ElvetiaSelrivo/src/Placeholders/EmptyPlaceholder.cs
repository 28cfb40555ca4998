using Elvetia.Selrivo;
using Millewin.VenetoCOMMON;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using Eu.Dedalus.MilleDatabase;

namespace Placeholders
{
    /// <summary>
    /// Holds no members; the FhirService file imports this namespace.
    /// </summary>
    class EmptyPlaceholder
    {
        
    }
}
