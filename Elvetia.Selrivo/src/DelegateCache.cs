using System;
using System.Linq;
using Hl7.Fhir.Model;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// Predicates over care plan activities and bundle entries, made once and shared.
    /// </summary>
    internal sealed class DelegateCache
    {
        public static readonly DelegateCache Instance = new DelegateCache();

        public static Predicate<CarePlan.ActivityComponent> VaccinationActivityFilter;

        public static Predicate<CarePlan.ActivityComponent> CompanyAgreementActivityFilter;

        /// <summary>
        /// Vaccination activities: their detail has the category that AddVaccineActivities gives.
        /// </summary>
        internal bool IsVaccinationActivity(CarePlan.ActivityComponent activity)
        {
            return activity.Detail?.Category?.Text == "TBD Others narrative only (no codes)";
        }

        /// <summary>
        /// Company agreement activities: their detail has the category that AddCompanyAgreementActivities gives.
        /// </summary>
        internal bool IsCompanyAgreementActivity(CarePlan.ActivityComponent activity)
        {
            return activity.Detail?.Category?.Text == "Others narrative only (no codes)";
        }

        internal bool IsCarePlanEntry(Bundle.EntryComponent entry)
        {
            return entry.Resource is CarePlan;
        }

        internal bool HasBoolAnnotation(CarePlan.ActivityComponent activity)
        {
            return activity.Annotations(typeof(bool)).Any();
        }
    }
}
