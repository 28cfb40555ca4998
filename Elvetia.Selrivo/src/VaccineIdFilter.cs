using Beans;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// Finds the vaccination with a given id.
    /// </summary>
    internal sealed class VaccineIdFilter
    {
        public string VaccineId;

        internal bool MatchesVaccineId(Vaccino vaccino)
        {
            return vaccino.Id == VaccineId;
        }
    }
}
