/*
 * Extends the FHIR Observation model with extra auto-properties. None of them has logic, and none
 * is tied to the inherited members or to the others.
 */
using Beans.Interface;
using Hl7.Fhir.Model;

namespace Elvetia.Selrivo
{
    internal class PattiAziendali: Observation
    {
        public IIdMw PatientId
        {
            get;
            set;
        }

        public string ErrorValueBase64
        {
            get;
            set;
        }

        public string MessageHeader
        {
            get;
            set;
        }

        public string ErrorDescription
        {
            get;
            set;
        }

        public bool IsInError
        {
            get;
            set;
        }

        /// <summary>
        /// Being nullable, null means no HTTP verb has been set.
        /// </summary>
        public Bundle.HTTPVerb? HttpMethod
        {
            get;
            set;
        }
    }
}
