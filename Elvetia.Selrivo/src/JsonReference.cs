/*
 * Holds the stored references kept by the repository: JsonReference keeps a patient's,
 * practitioner's and organization's resource texts plus a dictionary of JsonMonthReference
 * records. Each month record keeps a resource id, creation and update values, status, queue flag,
 * error flag, error texts and a string map. FhirService reads Data by the period start string and
 * marks that record in error.
 */
using Beans;
using System;
using System.Collections.Generic;


namespace Elvetia.Selrivo
{
    public class JsonReference
    {
        #region Proprerty Interne

        #region "Assistito"

        private string _patientResource { get; set; }

        private List<JsonReference> _history { get; set; }

        #endregion

        #region Medico - #16815

        private string _practitionerResource { get; set; }

        private string _practitionerMgi { get; set; }



        #endregion

        #region Organizzazione - #16815

        private string _organizationResource { get; set; }

        #endregion

        #region Per mese

        /// <summary>
        /// Keyed by a period string; FhirService looks entries up with dataInizioPeriodo.
        /// </summary>
        private Dictionary<String, JsonMonthReference> _data { get; set; }

        #endregion

        #endregion

        #region Proprerty Pubbliche

        #region Assistito

        public string PatientResource { get { return _patientResource; } set { _patientResource = value; } }

        public string PractitionerResource { get { return _practitionerResource; } set { _practitionerResource = value; } }

        public string PractitionerMGI { get { return _practitionerMgi; } set { _practitionerMgi = value; } }

        public string OrganizationResource { get { return _organizationResource; } set { _organizationResource = value; } }

        #endregion

        #region Per mese

        /// <summary>
        /// Starts null, because the constructor does not create it; it must be assigned before any
        /// lookup.
        /// </summary>
        public Dictionary<String, JsonMonthReference> Data { get { return _data; } set { _data = value; } }

        #endregion

        #endregion

        #region Costruttori
        /// <summary>
        /// Only the history list is created; every other reference, Data included, stays null.
        /// </summary>
        public JsonReference()
        {
            _history = new List<JsonReference>();
        }
        #endregion
    }


    public class JsonMonthReference
    {
        #region Proprerty Interne

        #region Singolo giorno

        private string _resourceId { get; set; }

        private Int64 _dateCreation { get; set; }

        private Int64 _lastUpdate { get; set; }

        private string _status { get; set; }

        /// <summary>
        /// A string-to-string map that stays null until assigned.
        /// </summary>
        private Dictionary<String, String> _pattiAziendali { get; set; }

        private List<JsonReference> _history { get; set; }

        private string _errorValueBase64 { get; set; }

        private string _messageHeader { get; set; }

        private string _errorDescription { get; set; }

        /// <summary>
        /// Defaults to false until a failed send sets it.
        /// </summary>
        private bool _isInError { get; set; }

        private bool _isInQueue{ get; set; }



        #endregion
        #endregion

        #region Proprerty Pubbliche

        #region Singolo giorno

        public string ResourceId { get { return _resourceId; } set { _resourceId = value; } }

        public Int64 DateCreation { get { return _dateCreation; } set { _dateCreation = value; } }

        public Int64 LastUpdate { get { return _lastUpdate; } set { _lastUpdate = value; } }

        public string Status { get { return _status; } set { _status = value; } }

        public string ErrorValueBase64 { get { return _errorValueBase64; } set { _errorValueBase64 = value; } }

        public string MessageHeader { get { return _messageHeader; } set { _messageHeader = value; } }

        public bool IsInError { get { return _isInError; } set { _isInError = value; } }

        public string ErrorDescription { get { return _errorDescription; } set { _errorDescription = value; } }

        public bool IsInQueue { get { return _isInQueue; } set { _isInQueue = value; } }

        public Dictionary<String, String> PattiAziendali { get { return _pattiAziendali; } set { _pattiAziendali = value; } }

        public List<JsonReference> History { get { return _history; } set { _history = value; } }



        #endregion
        #endregion

        #region Costruttori
        /// <summary>
        /// Leaves every reference member null, History and PattiAziendali included, and both flags
        /// false.
        /// </summary>
        public JsonMonthReference()
        {

        }
        #endregion
    }
}
