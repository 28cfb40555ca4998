/*
 * Declares an empty internal class with no members or behavior.
 */
using Elvetia.Selrivo;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;

namespace Placeholders
{
    class EmptyPlaceholder
    {
        
    }
}
