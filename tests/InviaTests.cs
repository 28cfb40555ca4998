/*
 * Tests the care-flow send of the practitioner window (Invia) and the private steps behind it,
 * reaching the window's Flussi instances, FHIR service and data access through HostFixture's
 * reflection helpers. Tests that start from Window() get a window built on the host's seeded
 * database and pointed at the seeded month, and then call private methods directly with prepared
 * references. Send, Put and Delete write to the shared FHIR server so that a sync step has
 * something to find, and each such test removes what it wrote in a finally block. Tests that
 * change stored references, patients or error flags reset the database before and after, because
 * the "Host" collection shares one database and server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Beans;
using Elvetia.Selrivo;
using Hl7.Fhir.Model;
using Npgsql;
using StringLookup;
using Xunit;

namespace Elvetia.Tests
{
    /// <summary>Invia (frmFlussi.btnInvio_Click) on the seeded month, and the rules its care flows rest on.</summary>
    [Collection("Host")]
    public class InviaTests
    {
        private const string CfSystem = "http://arsenal.it/fhir/NamingSystem/codicefiscale";
        /// <summary>
        /// The seeded month; Key turns it into the string that the references use as the month's
        /// key.
        /// </summary>
        private static readonly DateTime Month = new DateTime(2026, 11, 1);
        /// <summary>
        /// ToShortDateString follows the current culture, so this matches the stored keys only
        /// because they are built with the same call in the same process.
        /// </summary>
        private static string Key => Month.ToShortDateString();

        /// <summary>
        /// The collection fixture supplies this; xUnit passes the same instance to every class in
        /// the "Host" collection.
        /// </summary>
        private readonly HostFixture _fx;

        public InviaTests(HostFixture fx) { _fx = fx; }

        /// <summary>Sends a transaction to the fixture's server, as the window's own FHIR client does.</summary>
        private Resource Send(params Bundle.EntryComponent[] entries)
        {
            // The logging and status callbacks discard everything, and the token is a fixed value
            // set on the manager before the send.
            var manager = new Elvetia.FhirManager.FhirManager(_fx.BaseUrl, (m, l, s) => { }, (c, f, a) => { }) { Base64SamlToken = "PGEvPg==" };
            return manager.SendBundle(new Bundle { Type = Bundle.BundleType.Transaction, Entry = entries.ToList() });
        }

        /// <summary>
        /// A PUT to "Type/id" creates or replaces the resource at that fixed id, so a later Delete
        /// of the same url removes exactly what the test wrote.
        /// </summary>
        private static Bundle.EntryComponent Put(Resource resource, string url) =>
            new Bundle.EntryComponent { Resource = resource, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.PUT, Url = url } };

        /// <summary>
        /// A DELETE entry carries only the request and no resource.
        /// </summary>
        private static Bundle.EntryComponent Delete(string url) =>
            new Bundle.EntryComponent { Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.DELETE, Url = url } };

        /// <summary>
        /// Builds the window without showing it, with any message boxes raised during construction
        /// answered "OK". The picker date of 13 November selects the month that Month stands for.
        /// </summary>
        private static frmFlussi Window()
        {
            frmFlussi form = null;
            HostFixture.Dialogs("OK", () => form = new frmFlussi(HostFixture.Login()));
            HostFixture.Field<DateTimePicker>(form, "monthPicker").Value = new DateTime(2026, 11, 13);
            return form;
        }

        [Fact]
        public void Invia_SeededMonth_RecordsEachPatientsMonthInErrorWhereTheBuildStops()
        {
            // Starts from the seed, because Invia writes each patient's month into the stored
            // references.
            HostFixture.ResetDatabase();
            // The seed's November plan of Bruno is still to send (it points to a DocumentReference), so Ricerca enables Invia.
            int stored = _fx.Server.Count;
            try
            {
                frmFlussi form = Window();
                // Ricerca runs first, as it would in the window; Invia is enabled only after it.
                HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnConferma_Click", null, EventArgs.Empty));
                Assert.True(HostFixture.Field<Button>(form, "actionButton").Enabled);

                // Runs the send handler with every dialog answered "OK"; the dialog text is
                // collected in said.
                string said = HostFixture.Dialogs("OK", () => HostFixture.Call(form, "btnInvio_Click", null, EventArgs.Empty));

                Assert.DoesNotContain("Errore", said);
                // Every build stops at its CarePlan (hidden dictionary keys), so nothing is sent.
                Assert.Equal(stored, _fx.Server.Count);
                // A fresh data access for user 1 reads what the window stored, which proves the
                // results were written to the database and not only held by the form.
                var data = new MillewinFlussiDataAccess(IdMwUser.FromIdStr("1"));
                // Each tuple holds a host patient id, that patient's id on the server, and the id
                // of the server's plan for November.
                foreach (var (id, onServer, plan) in new[] { ("1001", "pz-anna", "cp-anna-2026-11"), ("1002", "pz-bruno", "cp-bruno-2026-11"), ("1003", "pz-carla", "cp-carla-2026-11") })
                {
                    JsonReference refs = data.GetReferences(Key, IdMwPatient.FromIdStr(id));
                    Assert.True(refs.Data[Key].IsInError);
                    // The expected description is produced by the same StringDecoder call rather
                    // than written out as a literal.
                    Assert.Equal(StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30678820), refs.Data[Key].ErrorDescription);
                    // The patient reference is kept as a urn:uuid built from the server's id, not
                    // as a Patient/ url.
                    Assert.Equal("urn:uuid:" + onServer, refs.PatientResource);
                    // The server's plan of the month is found for each patient (SyncCarePlan).
                    Assert.Equal("CarePlan/" + plan, refs.Data[Key].ResourceId);
                }
                // Invia is still enabled once the run is over.
                Assert.True(HostFixture.Field<Button>(form, "actionButton").Enabled);
                form.Dispose();
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }

        [Fact]
        public void GetBundleList_CancelledToken_BuildsNoMoreBundles()
        {
            // No reset is needed at the start: nothing here writes to the database before the
            // cancelled call.
            try
            {
                var p = Of(Window());
                // Loads the month first, so that any empty result comes from the token and not
                // from missing data.
                p.Flussi.LoadData(null, Month, null);
                // A CancellationToken built with true is already cancelled, so the list has to be
                // checked before the first bundle is built.
                Assert.Empty(p.Flussi.GetBundleList(true, false, new CancellationToken(true)));
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }

        [Fact]
        public void CheckPractitionerChanged_ReadsTheServersPractitioner()
        {
            var p = Of(Window());
            // The server's practitioner has no qualification: it differs from the local one.
            var refs = new JsonReference { PractitionerResource = "Practitioner/pr-medico", PractitionerMGI = "-1" };
            // CheckPractitionerChanged is private and is reached by reflection; true means the
            // server's copy differs from the local one.
            Assert.True((bool)HostFixture.Call(p.Flussi, "CheckPractitionerChanged", refs));
        }

        [Theory]
        [InlineData("PRESTAZIONE", "2591000241103")]
        [InlineData("VISITA", "2491000241101")]
        public void GetVisitCodes_AServiceTakesItsOwnCode(string tipo, string code)
        {
            // A private static method, called by reflection with a null target.
            MethodInfo codes = typeof(Flussi).GetMethod("GetVisitCodes", BindingFlags.Static | BindingFlags.NonPublic);
            // Item1 of the returned pair is the code; each service type in the rows maps to its
            // own code.
            Assert.Equal(code, ((Tuple<string, string>)codes.Invoke(null, new object[] { new Visita { IdPrestazioneOvisita = tipo } })).Item1);
        }

        /// <summary>What the window joins for its care flows, and the seeded practitioner and patients.</summary>
        private sealed class Parts
        {
            /// <summary>
            /// The Flussi instance the window keeps in its fhirGateway field.
            /// </summary>
            public Flussi Flussi;
            public FhirService Service;
            public MillewinFlussiDataAccess Data;
            public readonly IdMwUser User = IdMwUser.FromIdStr("1");
            /// <summary>
            /// Host patients 1001 and 1002 of the seed.
            /// </summary>
            public readonly IdMwPatient Anna = IdMwPatient.FromIdStr("1001"), Bruno = IdMwPatient.FromIdStr("1002");
        }

        private static Parts Of(frmFlussi form)
        {
            // Service comes from the public fhirService field of that same Flussi instance, so it
            // shares that instance's server address and session.
            var flussi = HostFixture.Field<Flussi>(form, "fhirGateway");
            return new Parts { Flussi = flussi, Service = flussi.fhirService, Data = HostFixture.Field<MillewinFlussiDataAccess>(form, "dataAccess") };
        }

        [Fact]
        public void SendBundleAndStoreId_AcceptedTransaction_StoresWhatComesBackInThePatientsMonth()
        {
            HostFixture.ResetDatabase();
            try
            {
                var p = Of(Window());
                // Marks the month in error first, so the assertions show that a successful send
                // clears both the flag and the description.
                p.Data.SetError("earlier failure", p.Anna, Key);
                JsonReference refs = p.Data.GetReferences(Key, p.Anna);
                // The plan and patient ids already stored are used as the fullUrls of the entries,
                // so the server receives local references that it has to resolve.
                string planUrl = refs.Data[Key].ResourceId, patientUrl = refs.PatientResource;
                var bundle = new Bundle { Type = Bundle.BundleType.Transaction };
                // The header gets a fresh urn:uuid on each run; only its returned server id is
                // checked.
                bundle.Entry.Add(Entry(new MessageHeader { Event = new Coding { Code = "invia" } }, "urn:uuid:" + Guid.NewGuid(), "MessageHeader"));
                bundle.Entry.Add(Entry(new Patient { Identifier = { new Identifier { System = CfSystem, Value = "TSTPZA80A01L736B" } } }, patientUrl, "Patient"));
                // The plan's subject points at the patient's fullUrl, not at a server id; the
                // server has to rewrite it inside the same transaction.
                bundle.Entry.Add(Entry(new CarePlan { Status = CarePlan.CarePlanStatus.Active, Intent = CarePlan.CarePlanIntent.Proposal, Subject = new ResourceReference { Reference = patientUrl } }, planUrl, "CarePlan"));

                p.Service.SendBundleAndStoreId(bundle, p.Anna, p.User, Key, p.Data);

                refs = p.Data.GetReferences(Key, p.Anna);
                Assert.False(refs.Data[Key].IsInError);
                Assert.Equal("", refs.Data[Key].ErrorDescription);
                // After the send, every stored reference has the server's "Type/id" form in place
                // of the local one.
                Assert.Matches("^Patient/[^/]+$", refs.PatientResource);
                Assert.Matches("^MessageHeader/[^/]+$", refs.Data[Key].MessageHeader);
                string planId = refs.Data[Key].ResourceId;
                Assert.Matches("^CarePlan/[^/]+$", planId);
                // The server stored the plan pointing at the patient it stored in the same transaction.
                Assert.Equal(refs.PatientResource, (string)_fx.Server.Get("CarePlan", planId.Split('/')[1])["subject"]["reference"]);
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }

        /// <summary>
        /// A POST entry with a fullUrl, which lets the other entries of the same transaction refer
        /// to it before it has a server id.
        /// </summary>
        private static Bundle.EntryComponent Entry(Resource resource, string fullUrl, string url) =>
            new Bundle.EntryComponent { FullUrl = fullUrl, Resource = resource, Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.POST, Url = url } };

        [Fact]
        public void SendBundleAndStoreId_RefusedOrNotDelivered_RecordsThatPatientsMonthInErrorWithItsDescription()
        {
            HostFixture.ResetDatabase();
            try
            {
                var p = Of(Window());
                // The server refuses a transaction whose entry has no resource, with an OperationOutcome saying why.
                var refused = new Bundle { Type = Bundle.BundleType.Transaction };
                // The entry has a request but no resource; the server answers with an
                // OperationOutcome.
                refused.Entry.Add(new Bundle.EntryComponent { Request = new Bundle.RequestComponent { Method = Bundle.HTTPVerb.POST, Url = "CarePlan" } });
                // ThrowsAny is used because only the message and the stored error are checked, not
                // the exception's type.
                Exception ex = Assert.ThrowsAny<Exception>(() => p.Service.SendBundleAndStoreId(refused, p.Anna, p.User, Key, p.Data));
                Assert.Equal("Sae operation error", ex.Message);
                JsonMonthReference anna = p.Data.GetReferences(Key, p.Anna).Data[Key];
                Assert.True(anna.IsInError);
                // The stored description comes from the server's OperationOutcome, not from the
                // exception's message.
                Assert.StartsWith("Entry 0: unsupported request POST", anna.ErrorDescription);

                // Nothing listens on the address: the send fails before any answer, and that failure is what is said and kept.
                p.Service.BaseUrl = "http://127.0.0.1:" + FhirServerFixture.FreePort() + "/";
                // FreePort releases the port before returning it, so the connection is refused
                // before the server can answer anything.
                ex = Assert.ThrowsAny<Exception>(() => p.Service.SendBundleAndStoreId(refused, p.Bruno, p.User, Key, p.Data));
                Assert.StartsWith("An error occurred while sending the request", ex.Message);
                JsonMonthReference bruno = p.Data.GetReferences(Key, p.Bruno).Data[Key];
                Assert.True(bruno.IsInError);
                Assert.Equal(ex.Message, bruno.ErrorDescription);
                // Patient 1001's description from the first send is unchanged: each failure is
                // written only to the month of the patient being sent.
                Assert.StartsWith("Entry 0: unsupported request POST", p.Data.GetReferences(Key, p.Anna).Data[Key].ErrorDescription);
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }

        [Fact]
        public void ProcessOperationOutcomeResponse_DuplicateIsAcceptedAndKeepsTheHeader_OtherIssuesMarkTheMonth()
        {
            HostFixture.ResetDatabase();
            try
            {
                var p = Of(Window());
                var duplicate = new OperationOutcome();
                // A duplicate issue whose location names the header already on the server.
                duplicate.Issue.Add(new OperationOutcome.IssueComponent { Code = OperationOutcome.IssueType.Duplicate, Location = { "MessageHeader/mh-1" } });
                var invalid = new OperationOutcome();
                // An invalid issue with two coding displays; both go into the description.
                invalid.Issue.Add(new OperationOutcome.IssueComponent { Code = OperationOutcome.IssueType.Invalid, Details = new CodeableConcept { Coding = { new Coding { Display = "Codice fiscale errato" }, new Coding { Display = "Data mancante" } } } });

                // The earlier error shows that a duplicate counts as success: it clears the flag
                // and stores the header from the issue's location.
                p.Data.SetError("earlier failure", p.Anna, Key);
                p.Data.ProcessOperationOutcomeResponse(duplicate, p.Anna, Key);
                p.Data.ProcessOperationOutcomeResponse(invalid, p.Bruno, Key);

                JsonMonthReference anna = p.Data.GetReferences(Key, p.Anna).Data[Key], bruno = p.Data.GetReferences(Key, p.Bruno).Data[Key];
                Assert.False(anna.IsInError);
                Assert.Equal("", anna.ErrorDescription);
                Assert.Equal("MessageHeader/mh-1", anna.MessageHeader);
                Assert.True(bruno.IsInError);
                // Every display is followed by CRLF, so two displays give "Codice fiscale
                // errato\r\nData mancante\r\n".
                Assert.Equal("Codice fiscale errato\r\nData mancante\r\n", bruno.ErrorDescription);
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }

        /// <summary>
        /// Builds an activity with a single code in the ppip system, a status and an optional
        /// description; these are the fields the sync tests compare.
        /// </summary>
        private static CarePlan.ActivityComponent Activity(string code, CarePlan.CarePlanActivityStatus status, string description = null) =>
            new CarePlan.ActivityComponent
            {
                Detail = new CarePlan.DetailComponent
                {
                    Status = status,
                    Description = description,
                    Code = new CodeableConcept { Coding = { new Coding { System = "http://codesystems.example/fhir/CodeSystem/ppip", Code = code } } }
                }
            };

        /// <summary>
        /// Single() also checks that the sync added no entries when nothing needed withdrawing.
        /// </summary>
        private CarePlan Sync(CarePlan local, CarePlan serverPlan) => (CarePlan)SyncBundle(local, serverPlan).Entry.Single().Resource;

        /// <summary>Runs SyncCarePlan on a bundle holding local, with serverPlan (if any) on the server as the month's plan.</summary>
        private Bundle SyncBundle(CarePlan local, CarePlan serverPlan, Action<JsonReference> prepare = null)
        {
            // Each call opens its own window and loads the month, so the references and data
            // belong only to this sync.
            var p = Of(Window());
            p.Flussi.LoadData(null, Month, null);
            JsonReference refs = p.Data.GetReferences(Key, p.Anna);
            if (serverPlan != null)
            {
                Send(Put(serverPlan, "CarePlan/sync-plan"));
                // Points the month's stored plan id at the PUT copy; refs is handed to the call
                // directly and is never saved.
                refs.Data[Key].ResourceId = "CarePlan/sync-plan";
            }
            // Lets a test change the references before the sync and keep hold of them to assert on
            // afterwards.
            prepare?.Invoke(refs);
            var bundle = new Bundle { Type = Bundle.BundleType.Transaction };
            // The local plan goes in without a request; the sync may add entries beside it.
            bundle.Entry.Add(new Bundle.EntryComponent { Resource = local });
            try
            {
                HostFixture.Call(p.Flussi, "SyncCarePlan", bundle, Month, refs, p.Anna);
            }
            finally
            {
                // Deletes the server copy even if the sync throws, so the fixed id is free for the
                // next test.
                if (serverPlan != null) Send(Delete("CarePlan/sync-plan"));
                HostFixture.ResetDatabase();
            }
            return bundle;
        }

        /// <summary>
        /// Reads the first bool annotation the sync attached; an activity with none counts as not
        /// new.
        /// </summary>
        private static bool IsNew(CarePlan.ActivityComponent activity) => activity.Annotations(typeof(bool)).Cast<bool>().FirstOrDefault();

        [Fact]
        public void SyncCarePlan_SameCount_MatchesOnCodeTakesOnHoldAnswersAndFlagsTheRest()
        {
            // The server's plan has A on hold with an answer, and B completed.
            var server = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Activity("A", CarePlan.CarePlanActivityStatus.OnHold, "risposta"), Activity("B", CarePlan.CarePlanActivityStatus.Completed, "fatto") } };
            // The local plan has A and C: the same count as the server's, two each, but only A's
            // code matches.
            var local = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Activity("A", CarePlan.CarePlanActivityStatus.Completed), Activity("C", CarePlan.CarePlanActivityStatus.Completed) } };

            CarePlan sent = Sync(local, server);

            // The matched activity A takes the server's on-hold status and its description
            // "risposta".
            Assert.Equal(CarePlan.CarePlanActivityStatus.OnHold, sent.Activity[0].Detail.Status);
            Assert.Equal("risposta", sent.Activity[0].Detail.Description);
            Assert.False(IsNew(sent.Activity[0]));
            // C has no match on the server, so it is flagged as new; B, which exists only on the
            // server, is not in the sent plan.
            Assert.True(IsNew(sent.Activity[1]));
        }

        [Fact]
        public void SyncCarePlan_CompletedOnServer_CompletesTheLocalPlan()
        {
            // The server's plan is completed and has one activity, while the local plan has two.
            var server = new CarePlan { Status = CarePlan.CarePlanStatus.Completed, Activity = { Activity("A", CarePlan.CarePlanActivityStatus.Completed) } };
            var local = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Activity("A", CarePlan.CarePlanActivityStatus.Completed), Activity("C", CarePlan.CarePlanActivityStatus.Completed) } };

            CarePlan sent = Sync(local, server);

            // A completed server plan completes the local one even though the activity counts
            // differ, and no activity is flagged.
            Assert.Equal(CarePlan.CarePlanStatus.Completed, sent.Status);
            Assert.All(sent.Activity, a => Assert.False(IsNew(a)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SyncCarePlan_NoServerPlanOrAnotherCount_FlagsEveryActivityAsNew(bool onServer)
        {
            // With onServer false, refs keep the seeded plan id; with true, the server holds one
            // activity against the local two.
            var server = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Activity("A", CarePlan.CarePlanActivityStatus.OnHold, "risposta") } };
            var local = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Activity("A", CarePlan.CarePlanActivityStatus.Completed), Activity("C", CarePlan.CarePlanActivityStatus.Completed) } };

            CarePlan sent = Sync(local, onServer ? server : null);

            Assert.All(sent.Activity, a => Assert.True(IsNew(a)));
            // When counts differ, nothing is taken from the server: A keeps its local Completed
            // status.
            Assert.Equal(CarePlan.CarePlanActivityStatus.Completed, sent.Activity[0].Detail.Status);
        }

        /// <summary>An activity whose code is named by its text, as ProcessImmunizationActivities and ProcessObservationActivities match them.</summary>
        private static CarePlan.ActivityComponent Named(string code, string description, string outcome = null)
        {
            // Code.Text carries the same code, because matching works on that text; the outcome
            // reference names the resource the activity produced.
            var activity = Activity(code, CarePlan.CarePlanActivityStatus.Completed, description);
            activity.Detail.Code.Text = code;
            if (outcome != null) activity.OutcomeReference.Add(new ResourceReference { Reference = outcome });
            return activity;
        }

        [Fact]
        public void SyncCarePlan_ActivitiesGoneFromTheNewPlan_AreWithdrawnAtTheirOwnUrls()
        {
            // The server's plan holds two completed vaccinations (one without a description) and a registered agreement that the new plan no longer has.
            var server = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Named("V1", "Antinfluenzale", "Immunization/imm-anna-1"), Named("V2", null, "Immunization/imm-bruno-1"), Named("P1", "Patto", "Observation/patti-PA01-202611"), Named("A", "visita") } };
            // The new plan keeps only A, so V1, V2 and P1 have to be withdrawn.
            var local = new CarePlan { Status = CarePlan.CarePlanStatus.Active, Activity = { Named("A", "visita"), Named("C", "altra") } };

            JsonReference refs = null;
            // Maps agreement PA01 to its server Observation, so the sync can find the url to
            // cancel, and captures refs for the last assertion.
            Bundle bundle = SyncBundle(local, server, r => (refs = r).Data[Key].PattiAziendali = new Dictionary<string, string> { { "PA01", "Observation/patti-PA01-202611" } });

            // Escapes the base url and trims its trailing slash, then allows one or more slashes,
            // so both ways of joining base and path pass.
            string url = "^" + System.Text.RegularExpressions.Regex.Escape(_fx.BaseUrl.TrimEnd('/')) + "/+";
            foreach (string id in new[] { "imm-anna-1", "imm-bruno-1" })
            {
                // Each withdrawn vaccination becomes a PUT of its Immunization marked
                // entered-in-error, at its own id on the server.
                Bundle.EntryComponent put = bundle.Entry.Single(e => e.Resource is Immunization && e.Resource.Id == id);
                Assert.Equal(Immunization.ImmunizationStatusCodes.EnteredInError, ((Immunization)put.Resource).Status);
                Assert.Matches(url + "Immunization/" + id + "$", put.Request.Url);
            }
            // The agreement becomes a single cancelled Observation, sent to its own url.
            Bundle.EntryComponent cancel = bundle.Entry.Single(e => e.Resource is Observation);
            Assert.Equal(ObservationStatus.Cancelled, ((Observation)cancel.Resource).Status);
            Assert.Matches(url + "Observation/patti-PA01-202611$", cancel.Request.Url);
            // The cancelled agreement is removed from the month's references.
            Assert.Empty(refs.Data[Key].PattiAziendali);
        }

        [Theory]
        [InlineData("org-regione", "PATTI-locale")]
        [InlineData("050526DS01", "Organization/050526DS01")]
        public void SyncOrganization_TakesTheRegionsOrganisationWhoseIdHolds26DS_ElseKeepsTheLocalOne(string onServer, string expected)
        {
            var p = Of(Window());
            // The search asks for the organisations named after the practitioner's region (050) and ASL (501).
            Send(Put(new Organization { Name = "Regione - A` <050501" }, "Organization/" + onServer));
            try
            {
                // The local reference, which the sync either keeps or replaces.
                var refs = new JsonReference { OrganizationResource = "PATTI-locale" };
                HostFixture.Call(p.Flussi, "SyncOrganization", refs);
                Assert.Equal(expected, refs.OrganizationResource);
            }
            finally
            {
                // Removed in finally so that later organisation searches do not find it.
                Send(Delete("Organization/" + onServer));
            }
        }

        [Theory]
        [InlineData(true, "^patti-PA02-202611$")]
        [InlineData(false, "^PATTI[0-9a-f-]{36}$")]
        public void ResolveResourceIds_SincronizzaObservation_SearchesTheServerOnlyWhenSet(bool sync, string expected)
        {
            HostFixture.ResetDatabase();
            // The month's agreements are read from the host's folder of fed flows.
            System.IO.Directory.CreateDirectory(FlussiAcnVeneto.tools.TableTags.K.FlussiAlimentateFolder);
            try
            {
                frmFlussi form = Window();
                // A Flussi instance of its own for agreements, separate from fhirGateway, with its
                // own settings.
                var flussi = HostFixture.Field<Flussi>(form, "observationFlussi");
                // The setting is changed before LoadData, so the load runs with it.
                HostFixture.Field<Settings>(flussi, "settings").SincronizzaObservation = sync;
                flussi.LoadData(null, Month, null);
                // Agreements are read without a patient, so null is passed.
                JsonReference refs = HostFixture.Field<MillewinPattiAziendaliDataAccess>(form, "agreementDataAccess").GetReferences(Key, null);
                // One observation with only agreement code PA02 and no id; the call fills the id
                // in.
                var list = new List<Clinical.BundleEntryObservation> { new Clinical.BundleEntryObservation { Code = new CodeableConcept { Coding = { new Coding { Code = "PA02" } } } } };

                HostFixture.Call(flussi, "ResolveResourceIds", list, refs);

                // With sync on, the id comes from the server's PA02 agreement; with sync off, it
                // is "PATTI" followed by a new 36-character guid.
                Assert.Matches(expected, list[0].Id);
                form.Dispose();
            }
            finally
            {
                // Removes the folder together with anything the load wrote into it.
                System.IO.Directory.Delete(FlussiAcnVeneto.tools.TableTags.K.FlussiAlimentateFolder, true);
                HostFixture.ResetDatabase();
            }
        }

        [Theory]
        [InlineData("patti-PA01-202611", false)]
        [InlineData("PATTI-nuovo", false)]
        [InlineData("patti-PA02-202611", true)]
        public void ReconcileObservation_FlagsAnAgreementThatDiffersFromTheServersCopy(string id, bool flagged)
        {
            var flussi = HostFixture.Field<Flussi>(Window(), "observationFlussi");
            var sent = new Observation { Id = id, Status = ObservationStatus.Registered, Code = new CodeableConcept { Coding = { new Coding { Code = "PA01" } } } };
            // Reads the server's PA01 agreement; copying its category and value leaves the id and
            // the status as what each row varies.
            var server = (Observation)flussi.fhirService.Read<Observation>("Observation/patti-PA01-202611");
            sent.Category = server.Category;
            sent.Value = server.Value;

            // The result is returned as a bool annotation on the observation itself, not as a
            // return value.
            HostFixture.Call(flussi, "ReconcileObservation", sent);

            // The server's own id is not flagged, and neither is an id the server does not hold;
            // the PA02 id, whose stored copy is different, is flagged.
            Assert.Equal(flagged, sent.Annotations(typeof(bool)).Cast<bool>().FirstOrDefault());
        }

        [Theory]
        [InlineData(10, "1001", "MMG", "Attivo", true)]
        [InlineData(10, "1001", "SSN", "TERMINATO", true)]
        [InlineData(10, "1001", "SSN", "Attivo", false)]
        [InlineData(11, "1001", "MMG", "Attivo", false)]
        public void BuildCarePlan_EveryActivityProhibitedOutsideSsnOrRegistration_DropsThePlan(int month, string id, string convenzione, string stato, bool dropped)
        {
            HostFixture.ResetDatabase();
            try
            {
                // Changes one patient's agreement type and revocation state in the seed; the rows
                // combine these with October, which has no activities, or November.
                using (var connection = new NpgsqlConnection(Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString()).ConnectionString()))
                using (var command = new NpgsqlCommand("UPDATE pazienti SET convenzione = @c, stato_revoca = @s WHERE id = @id", connection))
                {
                    connection.Open();
                    command.Parameters.AddWithValue("c", convenzione);
                    command.Parameters.AddWithValue("s", stato);
                    command.Parameters.AddWithValue("id", int.Parse(id));
                    command.ExecuteNonQuery();
                }
                var p = Of(Window());
                // The first day of the row's month; its short date is the key the references use.
                var start = new DateTime(2026, month, 1);
                p.Flussi.LoadData(null, start, null);
                var patient = IdMwPatient.FromIdStr(id);
                JsonReference refs = p.Data.GetReferences(start.ToShortDateString(), patient);
                // GetBundleFlussi passes the patient under a hidden key; BuildResource is given it under the key BuildCarePlan reads.
                MethodInfo build = typeof(Flussi).GetMethod("BuildResource", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(typeof(CarePlan));
                // BuildResource is a generic private method; the call closes it over CarePlan and
                // passes the patient under "patientId".
                var plan = (CarePlan)build.Invoke(p.Flussi, new object[] { new Dictionary<string, object> { { "patientId", patient } }, refs });

                // No activity counts as every activity prohibited (October has none); the built activities are never prohibited.
                Assert.Equal(dropped, plan == null);
                // When a plan is kept, it has activities only in November, which shows that an SSN
                // registration keeps an empty October plan.
                Assert.True(dropped || (plan.Activity.Count > 0) == (month == 11));
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }

        [Fact]
        public void AddVisitAndVaccineActivities_OneThatFails_DropsItAloneAndKeepsThePatientsOthers()
        {
            var p = Of(Window());
            p.Flussi.LoadData(null, Month, null);
            // Bruno's ADP visit, now first, has no bracketed note, and its transcode row an ICPC-2 code with no display.
            var rows = new[] { "ADP01", "ADI01" }.Select(code => new Ppip { code = code, icpc2 = "X99", display = code }).ToList();
            // Transcode.ADIADP is a shared static list, so the added rows are removed in finally
            // to keep other tests unaffected.
            Transcode.ADIADP.AddRange(rows);
            ((List<PPIP>)p.Data.GetData(myDataTypes.AdiAdp)).Reverse();
            // A vaccination of Bruno's with no date of execution, before his seeded one.
            ((List<Vaccino>)p.Data.GetData(myDataTypes.Vaccini)).Insert(0, new Vaccino { Id = "900009", IdPaziente = p.Bruno.IdStr });
            // Separate plans, so each assertion counts only the activities of one kind.
            CarePlan visits = new CarePlan(), vaccinations = new CarePlan();
            try
            {
                // The references are read fresh for each call, so neither call sees what the other
                // one changed.
                HostFixture.Call(p.Flussi, "AddAdiAdpActivities", p.Bruno, visits, p.Data.GetReferences(Key, p.Bruno));
                HostFixture.Call(p.Flussi, "AddVaccineActivities", p.Bruno, vaccinations, p.Data.GetReferences(Key, p.Bruno));
            }
            finally
            {
                rows.ForEach(r => Transcode.ADIADP.Remove(r));
            }

            // Only one visit survives the failure, and its reason code is 496.
            Assert.Equal("496", visits.Activity.Single().Detail.ReasonCode[0].Coding[0].Code);
            // The added vaccination 900009 is dropped, and the seeded 900003 remains, recorded as
            // the activity's string annotation.
            Assert.Equal("900003", vaccinations.Activity.Single().Detail.Annotations(typeof(string)).Single());
        }

        [Theory]
        [InlineData(true, "urn:uuid:local", "^urn:uuid:pz-anna$")]
        [InlineData(true, "Patient/on-server", "^Patient/on-server$")]
        [InlineData(false, "Patient/on-server", "^urn:uuid:[0-9a-f-]{36}$")]
        public void ResolvePatientReference_FindsANewPatientInTheRegistryByItsRegionalCode(bool sync, string stored, string expected)
        {
            var p = Of(Window());
            // The rows cover a local urn with sync on, which is looked up in the registry, a
            // server reference that is kept, and sync off, which gets a fresh urn:uuid.
            HostFixture.Field<Settings>(p.Flussi, "settings").SincronizzaPaziente = sync;
            var refs = new JsonReference { PatientResource = stored };

            // Every row resolves, so the call returns true in each.
            Assert.True((bool)HostFixture.Call(p.Flussi, "ResolvePatientReference", p.Anna, refs));
            Assert.Matches(expected, refs.PatientResource);
        }

        [Theory]
        [InlineData("Practitioner/old", true, "urn:uuid:pr-medico", false)]
        [InlineData("urn:uuid:local", true, "urn:uuid:local", true)]
        [InlineData("Practitioner/old", false, "Practitioner/old", false)]
        public void ResolvePractitionerReference_LooksThePractitionerUpOncePerSession(string stored, bool sessionOpen, string expected, bool openAfter)
        {
            try
            {
                var p = Of(Window());
                // An open session allows one lookup: an old server reference is replaced with the
                // server's practitioner, and the session then closes.
                p.Flussi.isSessionOpen = sessionOpen;
                var refs = new JsonReference { PractitionerResource = stored };

                HostFixture.Call(p.Flussi, "ResolvePractitionerReference", refs, p.Anna, p.User);

                // A local urn is kept and the session stays open; with the session closed, the
                // stored reference is left as it is.
                Assert.Equal(expected, refs.PractitionerResource);
                Assert.Equal(openAfter, p.Flussi.isSessionOpen);
            }
            finally
            {
                HostFixture.ResetDatabase();
            }
        }
    }
}
