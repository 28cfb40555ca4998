/*
 * Provides two matchers for Flussi: one checks whether a bundle entry's observation carries the
 * same code as a stored clinical item, and the other checks a vaccine's recall number and name
 * against a stored target. Each holder's field must be set before its match method is called.
 */
using System.Linq;

using Beans;
using Hl7.Fhir.Model;

namespace Elvetia.Selrivo
{
    public partial class Flussi
    {
        private sealed class ClinicalItemHolder
        {
            public Clinical.BundleEntryObservation ClinicalItem;

            internal bool IsFinalWithSameCode(Bundle.EntryComponent entry)
            {
                var observation = (Observation)entry.Resource;
                // Only observations with status Final and a non-null code can match; every
                // other entry returns false.
                if (observation.Code != null && observation.Status == ObservationStatus.Final)
                {
                    // Only the first coding on each side is compared, so any later codings are
                    // ignored.
                    return observation.Code.Coding.FirstOrDefault()?.Code == ClinicalItem.Code.Coding[0].Code;
                }
                return false;
            }
        }

        private sealed class VaccinationState
        {
            public Vaccino Target;

            internal bool IsSameRecall(Vaccino vaccino)
            {
                // Both conditions must hold: the recall number must equal the string returned by
                // the lookup, and the name must equal Target's name.
                return vaccino.NumeroRichiamo == StringLookup.StringDecoder.GetString(29664) && vaccino.Nome == Target.Nome;
            }
        }
    }

    public class BilanciSaluteTranscode
    {
        public BilanciSaluteTranscode()
        {
        }
    }
}
