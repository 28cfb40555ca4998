using System;
using System.Collections.Generic;
using Clinical;
using Hl7.Fhir.Model;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// Ties a company agreement activity to the observation it was built from.
    /// </summary>
    internal sealed class ImmunizationContext
    {
        /// <summary>
        /// The observation id and the care plan authors, as AddCompanyAgreementActivities annotates them.
        /// </summary>
        public Tuple<string, List<ResourceReference>> ResourceIdPair;

        internal bool MatchesObservationId(BundleEntryObservation observation)
        {
            return observation.Id == ResourceIdPair.Item1;
        }
    }
}
