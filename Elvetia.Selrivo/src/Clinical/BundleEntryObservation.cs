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
    /// An Observation that also carries its patient and HTTP verb for building the bundle entry,
    /// and the outcome of its send: the message header, and the error when the server refused it.
    /// </summary>
    internal class BundleEntryObservation : Observation
    {
      
        private IIdentifier patientId;
        private string errorValueBase64;
        private string messageHeader;
        private string errorDescription;
        private bool isInError;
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

        public string GetErrorValueBase64()
        {
            return errorValueBase64;
        }

        public void SetErrorValueBase64(string value)
        {
            errorValueBase64 = value;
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

        public string GetErrorDescription()
        {
            return errorDescription;
        }

        public void SetErrorDescription(string value)
        {
            errorDescription = value;
        }

        public bool GetIsInError()
        {
            return isInError;
        }

        public void SetIsInError(bool value)
        {
            isInError = value;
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
