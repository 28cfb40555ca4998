using System.Dynamic;
using Beans.Interface;
using Hl7.Fhir.Model;
using Elvetia.Selrivo;
using Utility;
using VenetoCommon;
using Newtonsoft.Json;
using Bundle = Hl7.Fhir.Model.Bundle;

namespace Clinical
{
    /// <summary>
    /// An Observation that also carries routing data for building the bundle entry: target URL,
    /// HTTP verb, subject and a deletion flag.
    /// </summary>
    internal class BundleEntryObservation : Observation
    {
      
        private IIdentifier patientId;
        private string resourceUrl;
        private string messageHeader;
        private string subject;
        private bool isDeleted;
        /// <summary>
        /// Nullable so that an entry with no verb chosen can be told apart from any verb value.
        /// </summary>
        private Bundle.HTTPVerb? httpMethod;
   
        public IIdentifier PatientId
        {
            get
            {
                return patientId;
            }
            set
            {
                patientId = value;
            }
        }

        public string GetResourceUrl()
        {
            return resourceUrl;
        }

        public void SetResourceUrl(string value)
        {
            resourceUrl = value;
        }

        public string MessageHeader
        {
            get
            {
                return messageHeader;
            }
            set
            {
                messageHeader = value;
            }
        }

        public string GetSubject()
        {
            return subject;
        }

        public void SetSubject(string value)
        {
            subject = value;
        }

        public bool GetIsDeleted()
        {
            return isDeleted;
        }

        /// <summary>
        /// Only stores the flag; nothing here changes the HTTP verb to match.
        /// </summary>
        public void SetIsDeleted(bool value)
        {
            isDeleted = value;
        }

        public Bundle.HTTPVerb? GetHttpMethod()
        {
            return httpMethod;
        }

        public void SetHttpMethod(Bundle.HTTPVerb? value)
        {
            httpMethod = value;
        }

        /// <summary>
        /// True when the value is a quantity that states its unit.
        /// </summary>
        public bool CheckTextUnit()
        {
            return Value is Quantity quantity && !string.IsNullOrEmpty(quantity.Unit);
        }
    }
}
