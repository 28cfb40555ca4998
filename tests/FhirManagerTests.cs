/*
 * Runs the plug-in's FHIR client, Manager, against a server fixture shared by every test in the
 * class, and checks both what each call returns and what the server holds afterwards. Each test
 * builds its own manager through NewManager, whose log callbacks fill _logs and _logFiles, and
 * then calls SendBundle, Search, Read, DeleteCarePlan or the static FhirServiceSearch. The tests
 * expect the server to already hold patient p1 (tax code TSTPZA80A01L736B), care plans cp-jan,
 * cp-mar and cp-del, observation obs1, practitioner pr1 and organization org1. The SendBundle and
 * DeleteCarePlan tests change that shared server state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eu.Teltaza.MilleCommons.Contract;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Xunit;
using Manager = Elvetia.FhirManager.FhirManager;

namespace Elvetia.Tests
{
    /// <summary>The FHIR client library (Elvetia.FhirManager) called as the plug-in calls it, against the FHIR server stand-in.</summary>
    public class FhirManagerTests : IClassFixture<FhirServerFixture>
    {
        /// <summary>
        /// Identifier system that goes before the '|' in tax-code searches and in the identifiers
        /// of new patients.
        /// </summary>
        private const string CfSystem = "http://arsenal.it/fhir/NamingSystem/codicefiscale";
        /// <summary>
        /// Base64 token that the logging test expects to be absent from the logged request, so it
        /// must not appear anywhere else in that request.
        /// </summary>
        private const string SamlToken = "PHNhbWw6QXNzZXJ0aW9uIC8+";

        private readonly FhirServerFixture _fx;
        /// <summary>
        /// Content and file name of each call to the manager's log-file callback; the append flag
        /// is dropped. xUnit builds a new class instance for each test, so the list holds only the
        /// current test's files.
        /// </summary>
        private readonly List<(string Content, string FileName)> _logFiles = new List<(string, string)>();
        /// <summary>
        /// Each entry is the log level, a space, then the message.
        /// </summary>
        private readonly List<string> _logs = new List<string>();

        /// <summary>
        /// IClassFixture makes xUnit create the fixture once and pass it to every test of this
        /// class, so all of them talk to the same server.
        /// </summary>
        public FhirManagerTests(FhirServerFixture fx) { _fx = fx; }

        /// <summary>Set up as FhirService (the plug-in's subclass) is: base URL, SAML token, no client certificate over plain HTTP.</summary>
        private Manager NewManager(string baseUrl = null) =>
            new Manager(baseUrl ?? _fx.BaseUrl, (m, l, s) => _logs.Add(l + " " + m), (c, f, a) => _logFiles.Add((c, f)))
            {
                // The request logging must mask this token. A null baseUrl falls back to the
                // fixture's address; only the unreachable-server test passes its own.
                Base64SamlToken = SamlToken,
                Certificate = null
            };

        /// <summary>
        /// FullUrl is the id that other entries use to point at this one, for example a urn:uuid
        /// before the server has assigned a real id. Request gives the verb and the relative URL of
        /// the transaction step.
        /// </summary>
        private static Bundle.EntryComponent Entry(Resource r, string fullUrl, Bundle.HTTPVerb verb, string url) =>
            new Bundle.EntryComponent { FullUrl = fullUrl, Resource = r, Request = new Bundle.RequestComponent { Method = verb, Url = url } };

        /// <summary>
        /// Cuts a Location such as "CarePlan/abc/_history/1" down to "CarePlan/abc", so it can be
        /// read back or compared with a reference. If the text has no "/_history/", IndexOf returns
        /// -1 and Substring throws.
        /// </summary>
        private static string WithoutHistory(string location) => location.Substring(0, location.IndexOf("/_history/", StringComparison.Ordinal));

        [Fact]
        public void SendBundle_StoresEntriesAndRewritesUrnReferences()
        {
            // Fresh GUIDs keep every run's fullUrls unique.
            string patientUrn = "urn:uuid:" + Guid.NewGuid(), carePlanUrn = "urn:uuid:" + Guid.NewGuid();
            var patient = new Patient { Identifier = new List<Identifier> { new Identifier { System = CfSystem, Value = "TSTNEW90A01L736D" } } };
            var carePlan = new CarePlan
            {
                Status = CarePlan.CarePlanStatus.Active,
                Intent = CarePlan.CarePlanIntent.Plan,
                Subject = new ResourceReference { Reference = patientUrn },
                Period = new Period { Start = "2024-05-01", End = "2024-05-31" }
            };
            var bundle = new Bundle { Type = Bundle.BundleType.Transaction };
            bundle.Entry.Add(Entry(patient, patientUrn, Bundle.HTTPVerb.POST, "Patient"));
            bundle.Entry.Add(Entry(carePlan, carePlanUrn, Bundle.HTTPVerb.POST, "CarePlan"));

            // The care plan's subject is still the patient's urn at this point. The read-back
            // below requires it to come back as the patient's server id.
            var response = Assert.IsType<Bundle>(NewManager().SendBundle(bundle));

            Assert.Equal(Bundle.BundleType.TransactionResponse, response.Type);
            Assert.Equal(2, response.Entry.Count);
            // Status 201 means each entry was created rather than updated.
            Assert.All(response.Entry, e => Assert.StartsWith("201", e.Response.Status));
            Assert.Matches("^Patient/[^/]+/_history/1$", response.Entry[0].Response.Location);
            Assert.Matches("^CarePlan/[^/]+/_history/1$", response.Entry[1].Response.Location);
            var stored = Assert.IsType<CarePlan>(NewManager().Read<CarePlan>(WithoutHistory(response.Entry[1].Response.Location)));
            Assert.Equal(WithoutHistory(response.Entry[0].Response.Location), stored.Subject.Reference);
            // Version 1 confirms the resource is new.
            Assert.Equal("1", stored.Meta.VersionId);
            Assert.NotNull(stored.Meta.LastUpdated);
        }

        [Fact]
        public void SendBundle_NothingListening_Throws()
        {
            var bundle = new Bundle { Type = Bundle.BundleType.Transaction };
            bundle.Entry.Add(Entry(new Patient(), "urn:uuid:" + Guid.NewGuid(), Bundle.HTTPVerb.POST, "Patient"));

            // Any exception type passes. The test only requires the failure to surface as an
            // exception rather than as a null or a returned outcome.
            Assert.ThrowsAny<Exception>(() => NewManager("http://127.0.0.1:" + FhirServerFixture.FreePort() + "/").SendBundle(bundle));
        }

        [Fact]
        public void Search_ReturnsMatchingBundle()
        {
            // The two periodo criteria form a range covering January 2024. The patient's cp-mar
            // falls outside it, so only cp-jan is expected.
            string[] criteria = { "subject.identifier=" + CfSystem + "|TSTPZA80A01L736B", "periodo=ge2024-01-01", "periodo=le2024-01-31" };

            OperationOutcome outcome = null;
            // outcome is passed by ref and stays null on success. The next test shows it is filled
            // in when the search fails.
            Bundle result = NewManager().Search<CarePlan>(criteria, ref outcome);

            Assert.Null(outcome);
            Assert.Equal(Bundle.BundleType.Searchset, result.Type);
            Assert.Equal(1, result.Total);
            Assert.Equal("cp-jan", Assert.IsType<CarePlan>(Assert.Single(result.Entry).Resource).Id);
        }

        [Fact]
        public void Search_UnknownParameter_ReturnsNullAndOutcome()
        {
            OperationOutcome outcome = null;
            Bundle result = NewManager().Search<CarePlan>(new[] { "no-such-parameter=1" }, ref outcome);

            // On failure the result is null and outcome is filled in, so a caller must check both.
            Assert.Null(result);
            Assert.NotNull(outcome);
            Assert.NotEmpty(outcome.Issue);
        }

        [Fact]
        public void Read_ReturnsResource_OrOutcomeWhenAbsent()
        {
            var patient = Assert.IsType<Patient>(NewManager().Read<Patient>("Patient/p1"));
            Assert.Equal("p1", patient.Id);
            Assert.Equal("TSTPZA80A01L736B", patient.Identifier.Single().Value);

            // Read returns a Resource, so an absent id gives an OperationOutcome instead of a
            // Patient.
            var outcome = Assert.IsType<OperationOutcome>(NewManager().Read<Patient>("Patient/absent"));
            Assert.NotEmpty(outcome.Issue);
        }

        [Fact]
        public void DeleteCarePlan_SendsTheCarePlanCancelled()
        {
            var manager = NewManager();
            var carePlan = Assert.IsType<CarePlan>(manager.Read<CarePlan>("CarePlan/cp-del"));
            Assert.Equal(CarePlan.CarePlanStatus.Active, carePlan.Status);
            var bundle = new Bundle { Type = Bundle.BundleType.Transaction };
            // The plan goes in unchanged, still Active, as a PUT to its own id.
            bundle.Entry.Add(Entry(carePlan, _fx.BaseUrl + "CarePlan/cp-del", Bundle.HTTPVerb.PUT, "CarePlan/cp-del"));

            var response = Assert.IsType<Bundle>(manager.DeleteCarePlan(bundle));

            // Status 200 here, against 201 in the SendBundle test, means the plan was updated in
            // place. The read that follows shows the call set its status to Cancelled.
            Assert.StartsWith("200", Assert.Single(response.Entry).Response.Status);
            Assert.Equal(CarePlan.CarePlanStatus.Cancelled, Assert.IsType<CarePlan>(manager.Read<CarePlan>("CarePlan/cp-del")).Status);
        }

        [Theory]
        [InlineData("Hl7.Fhir.Model.CarePlan", new[] { "subject.identifier=TSTPZA80A01L736B" }, new[] { "cp-jan", "cp-mar" })]
        [InlineData("Hl7.Fhir.Model.Observation", new[] { "subject.identifier=" + CfSystem + "|TSTPZA80A01L736B", "date=ge2024-01-01", "date=le2024-01-31" }, new[] { "obs1" })]
        [InlineData("Hl7.Fhir.Model.Patient", new[] { "general-practitioner.identifier=TSTMDC70A01L736A", "active=true" }, new[] { "p1" })]
        [InlineData("Hl7.Fhir.Model.Practitioner", new[] { "identifier=TSTMDC70A01L736A" }, new[] { "pr1" })]
        [InlineData("Hl7.Fhir.Model.Organization", new[] { "name=azienda" }, new[] { "org1" })]
        public void FhirServiceSearch_ReturnsResultAsJson_ForTheResourceType(string resourceType, string[] criteria, string[] expectedIds)
        {
            // resourceType is the full .NET type name of the model class. This call takes the
            // assertion as plain text, where the manager instances take a Base64 token.
            string json = Manager.FhirServiceSearch(_fx.BaseUrl, resourceType, criteria, "<saml:Assertion/>", null, 30000,
                (m, l, s) => _logs.Add(m), (c, f, a) => _logFiles.Add((c, f)));

            var bundle = new FhirJsonParser().Parse<Bundle>(json);
            Assert.Equal(expectedIds.Length, bundle.Total);
            // Ids are sorted ordinally so the server's order does not matter; each row's expected
            // ids must therefore be listed in sorted order. The first row has no system before the
            // tax code and still expects both of p1's plans.
            Assert.Equal(expectedIds, bundle.Entry.Select(e => e.Resource.Id).OrderBy(id => id, StringComparer.Ordinal));
            Assert.All(bundle.Entry, e => Assert.Equal(resourceType, e.Resource.GetType().FullName));
        }

        [Fact]
        public void Logging_ReceivesRequestAndResponse_WithAuthorizationMasked()
        {
            OperationOutcome outcome = null;
            NewManager().Search<Practitioner>(new[] { "identifier=TSTMDC70A01L736A" }, ref outcome);

            // File names carry the operation and resource type, then _Request or _Response. Single
            // holds because _logFiles is fresh for each test and the search makes one round trip.
            var request = Assert.Single(_logFiles, l => l.FileName.Contains("SearchPractitioner_Request"));
            var response = Assert.Single(_logFiles, l => l.FileName.Contains("SearchPractitioner_Response"));
            Assert.StartsWith("GET " + _fx.BaseUrl + "Practitioner?identifier=", request.Content);
            Assert.Contains("Authorization:***", request.Content);
            Assert.DoesNotContain(SamlToken, request.Content);
            // Spaces are removed so that indented JSON also matches.
            Assert.Contains("\"resourceType\":\"Bundle\"", response.Content.Replace(" ", ""));
            Assert.Contains("pr1", response.Content);
        }
    }
}
