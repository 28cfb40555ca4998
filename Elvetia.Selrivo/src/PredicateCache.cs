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
            /// Rows sort by the text of the clicked column's property (its DataPropertyName).
            /// </summary>
            public static readonly Func<PatientRow, string, string> SortKey = (row, column) => Convert.ToString(typeof(PatientRow).GetProperty(column)?.GetValue(row));
        }
    }
}
