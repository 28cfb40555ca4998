/*
 * Declares an empty class with no members, state or behaviour.
 */
namespace Elvetia.Selrivo
{
    class Utility
    {
    }
}
