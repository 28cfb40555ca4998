/*
 * Base for the repositories that read one practitioner's data from the host database and keep the
 * references to what the regional server holds. The constructor binds each instance to one
 * practitioner: it derives the connection parameters from the host's connection string, then opens
 * the storage and loads the practitioner with them. Subclasses supply loading, data access,
 * references and the handling of server responses. The three virtual lookups throw
 * NotSupportedException unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using Beans;
using Beans.Interface;
using Hl7.Fhir.Model;
using MilleBridge;
using MilleBridge.Adapter;
using Utility;

namespace Elvetia.Selrivo
{
    /// <summary>
    /// The host's data of one practitioner that the flows are built from, and the references to
    /// what the regional server already holds.
    /// </summary>
    public abstract class IDataRepository
    {
        protected IPdsUser Practitioner;

        /// <summary>
        /// The references last read; MillewinFlussiDataAccess sets it at the end of GetReferences.
        /// </summary>
        protected JsonReference references;

        internal MilleDbStorage storage;

        public DBConnectionParams ConnectionParams { get; }

        protected IDataRepository(IIdentifier practitionerId)
        {
            ConnectionParams = GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString());
            storage = new MilleDbStorage(ConnectionParams);
            // The explicit cast throws InvalidCastException if the adapter returns a user that is
            // not an IPdsUser; a null practitionerId fails here already.
            Practitioner = (IPdsUser)new UserAdapter(ConnectionParams).GetUserFromId(practitionerId.IdStr);
        }

        public IPdsUser GetPractitioner()
        {
            return Practitioner;
        }

        public IPaziente GetPatient(IIdentifier patientId)
        {
            return new PatientAdapter(ConnectionParams).GetPatientFromId(patientId.IdStr);
        }

        /// <summary>
        /// The patient whose id is given in the host's hexadecimal form.
        /// </summary>
        public IPaziente GetPatient(string idMw)
        {
            return GetPatient(IdMwPatient.GetIdMw(idMw));
        }

        /// <summary>
        /// Throws unless overridden; MillewinFlussiDataAccess overrides this one and the other two
        /// lookups below with database queries.
        /// </summary>
        public virtual List<Tuple<string, string>> GetAntigeni(Vaccino vaccino)
        {
            throw new NotSupportedException();
        }

        public virtual Tuple<string, string> GetCategoriaRischio(Vaccino vaccino, Tuple<string, string> categoria)
        {
            throw new NotSupportedException();
        }

        public virtual Tuple<string, string> GetProblemaRicovero(IIdentifier patientId, Accertamento ricovero)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// In MillewinFlussiDataAccess the result is the list filled by the last LoadData for that
        /// kind of data, or null for a kind it does not keep.
        /// </summary>
        public abstract object GetData(myDataTypes dataType);

        public abstract List<Impegnativa> GetImpegnativeRicovero(Accertamento ric);

        public abstract JsonReference GetReferences(string firstDayOfMonth, IIdentifier patientId);

        public abstract List<IIdentifier> LoadData(IIdentifier patientId, DateTime dataInizio, DateTime dataFine);

        public abstract void ProcessBundleResponse(Bundle request, Bundle response, IIdentifier patientId, string dataInizio, string saml, FhirService service);

        public abstract void ProcessErrorResponse(OperationOutcome response, IIdentifier patientId, string dataInizio);

        public abstract void ProcessOperationOutcomeResponse(OperationOutcome response, IIdentifier patientId, string dataInizio);

        public abstract bool SetReferences(IIdentifier patientId, JsonReference data);

        public abstract void SetError(string error, IIdentifier patientId, string dataInizio);

        public abstract void SetWarning(string warning, IIdentifier patientId, string dataInizio);
    }
}
