using System;
using FlussiAcnVeneto.data;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// Key selectors made once and shared.
    /// </summary>
    internal static class PredicateCache
    {
        internal static class KeySelectors
        {
            /// <summary>
            /// Rows sort by name, whichever column header is clicked.
            /// </summary>
            public static readonly Func<PatientRow, string> SortKeyAscending = row => row.Nome;

            public static readonly Func<PatientRow, string> SortKeyDescending = row => row.Nome;
        }
    }
}
