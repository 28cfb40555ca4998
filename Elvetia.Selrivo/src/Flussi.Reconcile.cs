using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Linq;
using Beans;
using Beans.Interface;
using Hl7.Fhir.Model;
using MilleBridge;
using Newtonsoft.Json;
using ComContracts;
using Utility;
namespace Elvetia.Selrivo
{
	public partial class Flussi : IImmunizationGateway
    {
        /// <summary>
        /// Compares the care plan in serverPlan with the one in newPlan. For each activity in
        /// serverPlan that carries a Detail, the linked Immunization is queued as a PUT in bundle
        /// when its code text is absent from newPlan, or when newPlan has activities and the
        /// description differs. Only immunizations whose status is Completed are touched.
        /// </summary>
        private void ProcessImmunizationActivities(Bundle bundle, JsonReference references, CarePlan serverPlan, CarePlan newPlan, IIdentifier patient)
        {
            IEnumerable<CarePlan.ActivityComponent> serverActivities = serverPlan.Activity.Where(t => t.Detail != null);
            IEnumerable<CarePlan.ActivityComponent> newActivities = newPlan.Activity.Where(t => t.Detail != null);
            foreach (CarePlan.ActivityComponent activity in serverActivities)
            {
                try
                {
                    string newDescription = newActivities.ToList().Find(t => t.Detail.Code.Text.Equals(activity.Detail.Code.Text))?.Detail.Description;
                    bool sameDescription = string.Equals(activity.Detail.Description, newDescription);
                    // Set only when newPlan holds an activity with the same code and the
                    // description differs. When the code has simply vanished, descriptionChanged
                    // is false, so the else branch never runs for a missing code.
                    bool descriptionChanged = newActivities.Any(t => t.Detail.Code.Text.Equals(activity.Detail.Code.Text)) && !sameDescription;
                    if (newActivities.ToList().Count(t => t.Detail.Code.Text.Equals(activity.Detail.Code.Text)) == 0 || descriptionChanged)
                    {
                        Immunization immunization = (Immunization)fhirService.Read<Immunization>(activity.OutcomeReference.FirstOrDefault().Reference);
                        if (immunization.Status == Immunization.ImmunizationStatusCodes.Completed)
                        {
                            // A vanished code marks the existing resource EnteredInError. A
                            // changed description instead rebuilds the immunization from the
                            // annotation of the matching activity in newPlan and keeps the id of the
                            // immunization it replaces.
                            if (!descriptionChanged)
                            {
                                immunization.Status = Immunization.ImmunizationStatusCodes.EnteredInError;
                            }
                            else
                            {
                                Dictionary<string, object> parameters = new Dictionary<string, object>();
                                string annotation = (string)newActivities.ToList().Find(t => t.Detail.Code.Text.Equals(activity.Detail.Code.Text)).Detail.Annotations(typeof(string)).FirstOrDefault();
                                parameters.Add("annotation", annotation);
                                parameters.Add("visiteId", patient);
                                immunization = BuildImmunization(parameters, references);
                                immunization.Id = activity.OutcomeReference.FirstOrDefault().Reference.Replace("Immunization/", "");
                            }
                            // FullUrl and Url come from the activity in serverPlan, whose reference
                            // already names the resource type.
                            bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = activity.OutcomeReference.FirstOrDefault().Reference, Resource = immunization, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = fhirService.BaseUrl + "/" + activity.OutcomeReference.FirstOrDefault().Reference } });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }
        /// <summary>
        /// For each code of serverPlan missing from newPlan, a Registered observation is cancelled. Its
        /// code is also removed from PattiAziendali of the current BatchDate (the entry keyed by
        /// the short date string).
        /// </summary>
        private void ProcessObservationActivities(Bundle bundle, JsonReference references, CarePlan serverPlan, CarePlan newPlan)
        {
            IEnumerable<CarePlan.ActivityComponent> serverActivities = serverPlan.Activity.Where(t => t.Detail != null);
            IEnumerable<CarePlan.ActivityComponent> newActivities = newPlan.Activity.Where(t => t.Detail != null);
            foreach (CarePlan.ActivityComponent activity in serverActivities)
            {
                try
                {
                    if (newActivities.ToList().Count(t => t.Detail.Code.Text.Equals(activity.Detail.Code.Text)) == 0)
                    {
                        Observation observation = (Observation)fhirService.Read<Observation>(activity.OutcomeReference.FirstOrDefault().Reference);
                        if (observation.Status == ObservationStatus.Registered)
                        {
                            references.Data[BatchDate.ToShortDateString()].PattiAziendali.Remove(observation.Code.Coding[0].Code);
                            observation.Status = ObservationStatus.Cancelled;
                            bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = activity.OutcomeReference.FirstOrDefault().Reference, Resource = observation, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = fhirService.BaseUrl + "/" + activity.OutcomeReference.FirstOrDefault().Reference } });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Flags an observation for resending with AddAnnotation(true) in these cases: it has no
        /// id, it is Cancelled, or it differs from the server copy in first code, category or
        /// value. If the server copy is Amended, its status and comment are copied over first. When
        /// the server holds no such observation, nothing is flagged.
        /// </summary>
        private void ReconcileObservation(Observation observation)
        {
            if (observation.Id != null)
            {
                if (observation.Status == ObservationStatus.Cancelled)
                {
                    observation.AddAnnotation(true);
                    return;
                }
                Observation serverCopy = fhirService.Read<Observation>("Observation/" + observation.Id) as Observation;
                if (serverCopy != null)
                {
                    bool sameOrAmended = (observation.Code.Coding[0].Code == serverCopy.Code.Coding[0].Code && observation.Category.Matches(serverCopy.Category) && observation.Value.Matches(serverCopy.Value)) || serverCopy.Status == ObservationStatus.Amended;
                    if (!sameOrAmended)
                    {
                        observation.AddAnnotation(true);
                    }
                    else if (serverCopy.Status == ObservationStatus.Amended)
                    {
                        observation.Status = ObservationStatus.Amended;
                        observation.Comment = serverCopy.Comment;
                        observation.AddAnnotation(true);
                    }
                }
            }
            else
            {
                observation.AddAnnotation(true);
            }
        }
    }
}
