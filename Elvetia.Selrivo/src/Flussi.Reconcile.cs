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
        /// Compares the care plan in c with the one in f. For each activity in c that carries a
        /// Detail, the linked Immunization is queued as a PUT in bundle a when its code text is
        /// absent from f, or when f has activities and the description differs. Only immunizations
        /// whose status is Completed are touched.
        /// </summary>
        private void ProcessImmunizationActivities(Bundle a, JsonReference b, CarePlan c, CarePlan f, IIdentifier m)
        {
            IEnumerable<CarePlan.ActivityComponent> eg = c.Activity.Where(t => t.Detail != null);
            IEnumerable<CarePlan.ActivityComponent> o = f.Activity.Where(t => t.Detail != null);
            foreach (CarePlan.ActivityComponent p in eg)
            {
                try
                {
                    string s = o.ToList().Find(t => t.Detail.Code.Text.Equals(p.Detail.Code.Text))?.Detail.Description;
                    bool v = string.Equals(p.Detail.Description, s);
                    // Set only when f holds an activity with the same code and the description
                    // differs. When the code has simply vanished, @as is false, so the else branch
                    // never runs for a missing code.
                    bool @as = o.Any(t => t.Detail.Code.Text.Equals(p.Detail.Code.Text)) && !v;
                    if (o.ToList().Count(t => t.Detail.Code.Text.Equals(p.Detail.Code.Text)) == 0 || @as)
                    {
                        Immunization by = (Immunization)fhirService.Read<Immunization>(p.OutcomeReference.FirstOrDefault().Reference);
                        if (by.Status == Immunization.ImmunizationStatusCodes.Completed)
                        {
                            // A vanished code marks the existing resource EnteredInError. A
                            // changed description instead rebuilds the immunization from the
                            // annotation of the matching activity in f and keeps the id of the
                            // immunization it replaces.
                            if (!@as)
                            {
                                by.Status = Immunization.ImmunizationStatusCodes.EnteredInError;
                            }
                            else
                            {
                                Dictionary<string, object> ec = new Dictionary<string, object>();
                                string ed = (string)o.ToList().Find(t => t.Detail.Code.Text.Equals(p.Detail.Code.Text)).Detail.Annotations(typeof(string)).FirstOrDefault();
                                ec.Add("annotation", ed);
                                ec.Add("visiteId", m);
                                by = BuildImmunization(ec, b);
                                by.Id = p.OutcomeReference.FirstOrDefault().Reference.Replace("Immunization/", "");
                            }
                            // FullUrl and Url come from the activity in c, whose reference
                            // already names the resource type.
                            a.Entry.Add(new Bundle.EntryComponent { FullUrl = p.OutcomeReference.FirstOrDefault().Reference, Resource = by, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = fhirService.BaseUrl + "/" + p.OutcomeReference.FirstOrDefault().Reference } });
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
        /// For each code in c that is missing from f, a Registered observation is cancelled. Its
        /// code is also removed from PattiAziendali of the current BatchDate (the entry keyed by
        /// the short date string).
        /// </summary>
        private void ProcessObservationActivities(Bundle a, JsonReference b, CarePlan c, CarePlan f)
        {
            IEnumerable<CarePlan.ActivityComponent> cp = c.Activity.Where(t => t.Detail != null);
            IEnumerable<CarePlan.ActivityComponent> m = f.Activity.Where(t => t.Detail != null);
            foreach (CarePlan.ActivityComponent o in cp)
            {
                try
                {
                    if (m.ToList().Count(t => t.Detail.Code.Text.Equals(o.Detail.Code.Text)) == 0)
                    {
                        Observation p = (Observation)fhirService.Read<Observation>(o.OutcomeReference.FirstOrDefault().Reference);
                        if (p.Status == ObservationStatus.Registered)
                        {
                            b.Data[BatchDate.ToShortDateString()].PattiAziendali.Remove(p.Code.Coding[0].Code);
                            p.Status = ObservationStatus.Cancelled;
                            a.Entry.Add(new Bundle.EntryComponent { FullUrl = o.OutcomeReference.FirstOrDefault().Reference, Resource = p, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = fhirService.BaseUrl + "/" + o.OutcomeReference.FirstOrDefault().Reference } });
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
        private void ReconcileObservation(Observation a)
        {
            if (a.Id != null)
            {
                if (a.Status == ObservationStatus.Cancelled)
                {
                    a.AddAnnotation(true);
                    return;
                }
                Observation b = fhirService.Read<Observation>("Observation/" + a.Id) as Observation;
                if (b != null)
                {
                    bool m = (a.Code.Coding[0].Code == b.Code.Coding[0].Code && a.Category.Matches(b.Category) && a.Value.Matches(b.Value)) || b.Status == ObservationStatus.Amended;
                    if (!m)
                    {
                        a.AddAnnotation(true);
                    }
                    else if (b.Status == ObservationStatus.Amended)
                    {
                        a.Status = ObservationStatus.Amended;
                        a.Comment = b.Comment;
                        a.AddAnnotation(true);
                    }
                }
            }
            else
            {
                a.AddAnnotation(true);
            }
        }
    }
}
