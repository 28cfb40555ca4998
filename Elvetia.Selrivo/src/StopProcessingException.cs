using System;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// Adds no members; catch it by type.
    /// </summary>
    class StopProcessingException : Exception
    {
    }
}
