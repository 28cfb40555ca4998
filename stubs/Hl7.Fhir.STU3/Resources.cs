// Stand-in for the FHIR STU3 SDK (Hl7.Fhir.STU3.Core), written for this project from the calls
// that Elvetia.Selrivo and Elvetia.FhirManager make. It is not the real SDK.
// This file: the resources the callers use, with the elements they read or set.
using System;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Introspection;

namespace Hl7.Fhir.Model
{
    /// <summary>
    /// Like every class in this stub, Bundle maps only the elements declared here. Members it does
    /// not map, such as link or signature, are skipped without error by this stub's parsers and are
    /// lost on a round trip. The SDK's Bundle carries every STU3 element.
    /// </summary>
    [FhirType("Bundle")]
    public class Bundle : Resource
    {
        [FhirElement("type")] public BundleType? Type { get; set; }
        [FhirElement("total")] public int? Total { get; set; }
        /// <summary>
        /// List elements here start as an empty list only through the initializer, so assigning
        /// null leaves the property null and reading it gives null. In the SDK, the getter of a
        /// list element creates an empty list when the backing field is null.
        /// </summary>
        [FhirElement("entry")] public List<EntryComponent> Entry { get; set; } = new List<EntryComponent>();

        /// <summary>Not an element: the first MessageHeader among the entries, or null.</summary>
        public MessageHeader MessageHeader => Entry?.Select(e => e?.Resource).OfType<MessageHeader>().FirstOrDefault();

        public enum BundleType { Document, Message, Transaction, TransactionResponse, Batch, BatchResponse, History, Searchset, Collection }

        public enum HTTPVerb { GET, POST, PUT, DELETE }

        public class EntryComponent : BackboneElement
        {
            [FhirElement("fullUrl")] public string FullUrl { get; set; }
            [FhirElement("resource")] public Resource Resource { get; set; }
            [FhirElement("request")] public RequestComponent Request { get; set; }
            [FhirElement("response")] public ResponseComponent Response { get; set; }
        }

        public class RequestComponent : BackboneElement
        {
            [FhirElement("method")] public HTTPVerb? Method { get; set; }
            [FhirElement("url")] public string Url { get; set; }
        }

        public class ResponseComponent : BackboneElement
        {
            [FhirElement("status")] public string Status { get; set; }
            [FhirElement("location")] public string Location { get; set; }
            [FhirElement("etag")] public string Etag { get; set; }
            [FhirElement("lastModified")] public DateTimeOffset? LastModified { get; set; }
            [FhirElement("outcome")] public Resource Outcome { get; set; }
        }
    }

    [FhirType("CarePlan")]
    public class CarePlan : DomainResource
    {
        [FhirElement("status")] public CarePlanStatus? Status { get; set; }
        [FhirElement("intent")] public CarePlanIntent? Intent { get; set; }
        [FhirElement("subject")] public ResourceReference Subject { get; set; }
        [FhirElement("period")] public Period Period { get; set; }
        [FhirElement("author")] public List<ResourceReference> Author { get; set; } = new List<ResourceReference>();
        [FhirElement("activity")] public List<ActivityComponent> Activity { get; set; } = new List<ActivityComponent>();

        public enum CarePlanStatus { Draft, Active, Suspended, Completed, EnteredInError, Cancelled, Unknown }

        public enum CarePlanIntent { Proposal, Plan, Order, Option }

        public enum CarePlanActivityStatus { NotStarted, Scheduled, InProgress, OnHold, Completed, Cancelled, Unknown }

        /// <summary>The kind of resource an activity stands for (codes are the names as written).</summary>
        public enum CarePlanActivityKind
        {
            [EnumLiteral("ServiceRequest")] ServiceRequest,
            [EnumLiteral("Observation")] Observation,
            [EnumLiteral("ProcedureRequest")] ProcedureRequest,
            [EnumLiteral("DiagnosticRequest")] DiagnosticRequest,
            [EnumLiteral("ImmunizationRecommendation")] ImmunizationRecommendation,
            [EnumLiteral("PatientTransferActivity")] PatientTransferActivity
        }

        public class ActivityComponent : BackboneElement
        {
            [FhirElement("outcomeReference")] public List<ResourceReference> OutcomeReference { get; set; } = new List<ResourceReference>();
            [FhirElement("progress")] public List<Annotation> Progress { get; set; } = new List<Annotation>();
            [FhirElement("reference")] public ResourceReference Reference { get; set; }
            [FhirElement("detail")] public DetailComponent Detail { get; set; }

            /// <summary>Not an element: the kind of the activity's detail, or null.</summary>
            public CarePlanActivityKind? Kind => Detail?.Kind;
        }

        public class DetailComponent : BackboneElement
        {
            [FhirElement("category")] public CodeableConcept Category { get; set; }
            [FhirElement("kind")] public CarePlanActivityKind? Kind { get; set; }
            [FhirElement("code")] public CodeableConcept Code { get; set; }
            [FhirElement("reasonCode")] public List<CodeableConcept> ReasonCode { get; set; } = new List<CodeableConcept>();
            [FhirElement("status")] public CarePlanActivityStatus? Status { get; set; }
            [FhirElement("prohibited")] public bool? Prohibited { get; set; }
            /// <summary>scheduled[x]: a Timing, a Period or a FhirString.</summary>
            [FhirElement("scheduled", Choice = true)] public Element Scheduled { get; set; }
            [FhirElement("performer")] public List<ResourceReference> Performer { get; set; } = new List<ResourceReference>();
            [FhirElement("description")] public string Description { get; set; }
        }
    }

    public enum ObservationStatus { Registered, Preliminary, Final, Amended, Corrected, Cancelled, EnteredInError, Unknown }

    [FhirType("Observation")]
    public class Observation : DomainResource
    {
        [FhirElement("identifier")] public List<Identifier> Identifier { get; set; } = new List<Identifier>();
        [FhirElement("status")] public ObservationStatus? Status { get; set; }
        [FhirElement("category")] public List<CodeableConcept> Category { get; set; } = new List<CodeableConcept>();
        [FhirElement("code")] public CodeableConcept Code { get; set; }
        [FhirElement("subject")] public ResourceReference Subject { get; set; }
        /// <summary>effective[x]: a FhirDateTime or a Period.</summary>
        [FhirElement("effective", Choice = true)] public Element Effective { get; set; }
        [FhirElement("performer")] public List<ResourceReference> Performer { get; set; } = new List<ResourceReference>();
        /// <summary>value[x]: Quantity (read back as SimpleQuantity), FhirString, Range, Ratio, CodeableConcept, ...</summary>
        [FhirElement("value", Choice = true)] public Element Value { get; set; }
        [FhirElement("comment")] public string Comment { get; set; }
        [FhirElement("component")] public List<ComponentComponent> Component { get; set; } = new List<ComponentComponent>();

        public class ComponentComponent : BackboneElement
        {
            [FhirElement("code")] public CodeableConcept Code { get; set; }
            [FhirElement("value", Choice = true)] public Element Value { get; set; }
        }
    }

    /// <summary>
    /// Patient maps only identifier, active, name and generalPractitioner. Other STU3 Patient
    /// elements in a parsed body, such as gender, birthDate or address, are dropped here without
    /// error, whereas the SDK's Patient has properties for them.
    /// </summary>
    [FhirType("Patient")]
    public class Patient : DomainResource
    {
        [FhirElement("identifier")] public List<Identifier> Identifier { get; set; } = new List<Identifier>();
        [FhirElement("active")] public bool? Active { get; set; }
        [FhirElement("name")] public List<HumanName> Name { get; set; } = new List<HumanName>();
        [FhirElement("generalPractitioner")] public List<ResourceReference> GeneralPractitioner { get; set; } = new List<ResourceReference>();
    }

    [FhirType("Practitioner")]
    public class Practitioner : DomainResource
    {
        [FhirElement("identifier")] public List<Identifier> Identifier { get; set; } = new List<Identifier>();
        [FhirElement("name")] public List<HumanName> Name { get; set; } = new List<HumanName>();
        [FhirElement("qualification")] public List<QualificationComponent> Qualification { get; set; } = new List<QualificationComponent>();

        public class QualificationComponent : BackboneElement
        {
            [FhirElement("identifier")] public List<Identifier> Identifier { get; set; } = new List<Identifier>();
            [FhirElement("code")] public CodeableConcept Code { get; set; }
        }
    }

    [FhirType("Organization")]
    public class Organization : DomainResource
    {
        [FhirElement("identifier")] public List<Identifier> Identifier { get; set; } = new List<Identifier>();
        [FhirElement("name")] public string Name { get; set; }
    }

    [FhirType("Immunization")]
    public class Immunization : DomainResource
    {
        [FhirElement("status")] public ImmunizationStatusCodes? Status { get; set; }
        [FhirElement("notGiven")] public bool? NotGiven { get; set; }
        [FhirElement("vaccineCode")] public CodeableConcept VaccineCode { get; set; }
        [FhirElement("patient")] public ResourceReference Patient { get; set; }
        [FhirElement("date")] public FhirDateTime DateElement { get; set; }
        [FhirElement("primarySource")] public bool? PrimarySource { get; set; }
        [FhirElement("location")] public ResourceReference Location { get; set; }
        [FhirElement("lotNumber")] public string LotNumber { get; set; }
        [FhirElement("expirationDate")] public Date ExpirationDateElement { get; set; }
        [FhirElement("site")] public CodeableConcept Site { get; set; }
        [FhirElement("route")] public CodeableConcept Route { get; set; }
        [FhirElement("practitioner")] public List<PractitionerComponent> Practitioner { get; set; } = new List<PractitionerComponent>();
        [FhirElement("note")] public List<Annotation> Note { get; set; } = new List<Annotation>();
        [FhirElement("explanation")] public ExplanationComponent Explanation { get; set; }
        [FhirElement("vaccinationProtocol")] public List<VaccinationProtocolComponent> VaccinationProtocol { get; set; } = new List<VaccinationProtocolComponent>();

        public string Date { get => DateElement?.Value; set => DateElement = value == null ? null : new FhirDateTime(value); }
        public string ExpirationDate { get => ExpirationDateElement?.Value; set => ExpirationDateElement = value == null ? null : new Date(value); }

        public enum ImmunizationStatusCodes { Completed, EnteredInError }

        public class PractitionerComponent : BackboneElement
        {
            [FhirElement("role")] public CodeableConcept Role { get; set; }
            [FhirElement("actor")] public ResourceReference Actor { get; set; }
        }

        public class ExplanationComponent : BackboneElement
        {
            [FhirElement("reason")] public List<CodeableConcept> Reason { get; set; } = new List<CodeableConcept>();
            [FhirElement("reasonNotGiven")] public List<CodeableConcept> ReasonNotGiven { get; set; } = new List<CodeableConcept>();
        }

        public class VaccinationProtocolComponent : BackboneElement
        {
            [FhirElement("targetDisease")] public List<CodeableConcept> TargetDisease { get; set; } = new List<CodeableConcept>();
            [FhirElement("doseStatus")] public CodeableConcept DoseStatus { get; set; }
        }
    }

    [FhirType("MessageHeader")]
    public class MessageHeader : DomainResource
    {
        [FhirElement("event")] public Coding Event { get; set; }
        [FhirElement("sender")] public ResourceReference Sender { get; set; }
        [FhirElement("timestamp")] public DateTimeOffset? Timestamp { get; set; }
        [FhirElement("source")] public MessageSourceComponent Source { get; set; }
        [FhirElement("focus")] public List<ResourceReference> Focus { get; set; } = new List<ResourceReference>();

        public class MessageSourceComponent : BackboneElement
        {
            [FhirElement("endpoint")] public string Endpoint { get; set; }
        }
    }

    [FhirType("OperationOutcome")]
    public class OperationOutcome : DomainResource
    {
        [FhirElement("issue")] public List<IssueComponent> Issue { get; set; } = new List<IssueComponent>();

        public enum IssueSeverity { Fatal, Error, Warning, Information }

        public enum IssueType
        {
            Invalid, Structure, Required, Value, Invariant, Security, Login, Unknown, Expired, Forbidden, Suppressed,
            Processing, NotSupported, Duplicate, NotFound, TooLong, CodeInvalid, Extension, TooCostly, BusinessRule,
            Conflict, Incomplete, Transient, LockError, NoStore, Exception, Timeout, Throttled, Informational
        }

        public class IssueComponent : BackboneElement
        {
            [FhirElement("severity")] public IssueSeverity? Severity { get; set; }
            [FhirElement("code")] public IssueType? Code { get; set; }
            [FhirElement("details")] public CodeableConcept Details { get; set; }
            [FhirElement("diagnostics")] public string Diagnostics { get; set; }
            [FhirElement("location")] public List<string> Location { get; set; } = new List<string>();
            [FhirElement("expression")] public List<string> Expression { get; set; } = new List<string>();
        }
    }
}
