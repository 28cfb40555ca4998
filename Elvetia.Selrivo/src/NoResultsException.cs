/*
 * Defines an exception that adds no members, so only its type distinguishes it.
 */
using System;

namespace Elvetia.Selrivo
{
    class NoResultsException : Exception
    {
    }
}
