// Stand-in for the FHIR STU3 SDK (Hl7.Fhir.STU3.Core), written for this project from the calls
// that Elvetia.Selrivo and Elvetia.FhirManager make. It is not the real SDK.
// This file: the REST client over HttpWebRequest, its events and its exception.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json.Linq;

namespace Hl7.Fhir.Rest
{
    public enum ResourceFormat { Json, Xml }

    public enum Prefer { ReturnMinimal, ReturnRepresentation }

    /// <summary>Raised before the body is written: headers, certificates and timeouts can still be changed.</summary>
    public class BeforeRequestEventArgs : EventArgs
    {
        public BeforeRequestEventArgs(HttpWebRequest rawRequest, byte[] body) { RawRequest = rawRequest; Body = body; }
        public HttpWebRequest RawRequest { get; }
        /// <summary>The body about to be sent, or null.</summary>
        public byte[] Body { get; }
    }

    /// <summary>Raised once the response body has been read.</summary>
    public class AfterResponseEventArgs : EventArgs
    {
        public AfterResponseEventArgs(HttpWebResponse rawResponse, byte[] body) { RawResponse = rawResponse; Body = body; }
        public HttpWebResponse RawResponse { get; }
        public byte[] Body { get; }
    }

    /// <summary>The server answered with a status of 400 or above.</summary>
    public class FhirOperationException : Exception
    {
        public FhirOperationException(string message, HttpStatusCode status, OperationOutcome outcome = null, Exception inner = null)
            : base(message, inner) { Status = status; Outcome = outcome; }
        public HttpStatusCode Status { get; }
        /// <summary>The OperationOutcome the server sent with the error, or null.</summary>
        public OperationOutcome Outcome { get; }
    }

    public class FhirClient
    {
        private string lastContentType;
        private bool versionChecked;

        /// <param name="endpoint">The server's base URL, absolute.</param>
        /// <param name="verifyFhirVersion">When true, the first call first reads [base]/metadata and requires fhirVersion 3.0.x.</param>
        public FhirClient(string endpoint, bool verifyFhirVersion = true)
        {
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));
            Endpoint = new Uri(endpoint.TrimEnd('/') + "/", UriKind.Absolute);
            VerifyFhirVersion = verifyFhirVersion;
        }

        public Uri Endpoint { get; }
        public bool VerifyFhirVersion { get; set; }
        public ResourceFormat PreferredFormat { get; set; } = ResourceFormat.Json;
        /// <summary>Sent as the Prefer header on requests with a body; none when null.</summary>
        public Prefer? PreferredReturn { get; set; }
        /// <summary>Request timeout in milliseconds.</summary>
        public int Timeout { get; set; } = 100000;
        public ParserSettings ParserSettings { get; set; } = new ParserSettings();

        public event EventHandler<BeforeRequestEventArgs> OnBeforeRequest;
        public event EventHandler<AfterResponseEventArgs> OnAfterResponse;

        /// <summary>The body of the last response (empty when it had none); null when no response came.</summary>
        public byte[] LastBody { get; private set; }
        public string LastBodyAsText => LastBody == null ? null : Encoding.UTF8.GetString(LastBody);
        /// <summary>The last body parsed as a resource; null when it is empty or not a resource this model knows.</summary>
        public Resource LastBodyAsResource
        {
            get
            {
                var text = LastBodyAsText?.Trim();
                if (string.IsNullOrEmpty(text)) return null;
                var xml = lastContentType != null && lastContentType.IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0
                          || (lastContentType == null || lastContentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) < 0) && text.StartsWith("<");
                try
                {
                    return xml ? new FhirXmlParser(ParserSettings).Parse<Resource>(text) : new FhirJsonParser(ParserSettings).Parse<Resource>(text);
                }
                catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is OverflowException || ex is System.Xml.XmlException)
                {
                    return null;
                }
            }
        }

        /// <summary>POSTs a transaction Bundle to the base URL; returns the response Bundle, or null when the body is something else.</summary>
        public Bundle Transaction(Bundle bundle) =>
            Execute("POST", Endpoint, bundle ?? throw new ArgumentNullException(nameof(bundle))) as Bundle;

        /// <summary>GET [base]/[type]?criteria, each criterion "name=value"; returns the Bundle, or null when the body is something else.</summary>
        public Bundle Search<TResource>(string[] criteria = null) where TResource : Resource, new()
        {
            var query = string.Join("&", (criteria ?? new string[0]).Where(c => !string.IsNullOrEmpty(c)).Select(c =>
            {
                var i = c.IndexOf('=');
                return i < 0 ? Uri.EscapeDataString(c) : Uri.EscapeDataString(c.Substring(0, i)) + "=" + Uri.EscapeDataString(c.Substring(i + 1));
            }));
            var path = ModelInfo.GetFhirTypeNameForType(typeof(TResource)) + (query.Length > 0 ? "?" + query : "");
            return Execute("GET", new Uri(Endpoint, path), null) as Bundle;
        }

        /// <summary>GET of a location, "Type/id" relative to the base or an absolute http(s) URL; null when the body is not a TResource.</summary>
        public TResource Read<TResource>(string location) where TResource : Resource
        {
            if (string.IsNullOrEmpty(location)) throw new ArgumentNullException(nameof(location));
            var url = Uri.TryCreate(location, UriKind.Absolute, out var absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                ? absolute
                : new Uri(Endpoint, location.TrimStart('/'));
            return Execute("GET", url, null) as TResource;
        }

        private Resource Execute(string method, Uri url, Resource payload)
        {
            if (VerifyFhirVersion && !versionChecked)
            {
                CheckFhirVersion();
                versionChecked = true;
            }
            Send(method, url, payload);
            return LastBodyAsResource;
        }

        private void CheckFhirVersion()
        {
            Send("GET", new Uri(Endpoint, "metadata"), null);
            var text = LastBodyAsText?.Trim() ?? "";
            string version = null;
            try
            {
                version = text.StartsWith("<")
                    ? (string)XElement.Parse(text).Element(XNamespace.Get("http://hl7.org/fhir") + "fhirVersion")?.Attribute("value")
                    : (string)JObject.Parse(text)["fhirVersion"];
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is Newtonsoft.Json.JsonException || ex is InvalidCastException) { }
            if (version == null || !version.StartsWith("3.0"))
                throw new NotSupportedException("This client speaks FHIR STU3 (3.0.x); the server at " + Endpoint + " reports fhirVersion '" + version + "'");
        }

        /// <summary>Sends one request and reads the response into LastBody; throws for statuses of 400 and above.</summary>
        private void Send(string method, Uri url, Resource payload)
        {
            LastBody = null;
            lastContentType = null;
            var mediaType = PreferredFormat == ResourceFormat.Xml ? "application/fhir+xml" : "application/fhir+json";

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = Timeout;
            request.Accept = mediaType;
            request.ServicePoint.Expect100Continue = false;
            byte[] body = null;
            if (payload != null)
            {
                body = PreferredFormat == ResourceFormat.Xml ? new FhirXmlSerializer().SerializeToBytes(payload) : new FhirJsonSerializer().SerializeToBytes(payload);
                request.ContentType = mediaType + "; charset=utf-8";
                if (PreferredReturn != null)
                    request.Headers["Prefer"] = PreferredReturn == Prefer.ReturnMinimal ? "return=minimal" : "return=representation";
            }
            OnBeforeRequest?.Invoke(this, new BeforeRequestEventArgs(request, body));

            HttpWebResponse response;
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                response = errorResponse;
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.Timeout)
            {
                throw new TimeoutException("The request to " + url + " timed out after " + request.Timeout + " ms", ex);
            }
            catch (WebException ex)
            {
                throw new HttpRequestException("An error occurred while sending the request.", ex);
            }

            HttpStatusCode status;
            using (response)
            {
                using (var stream = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                {
                    stream?.CopyTo(buffer);
                    LastBody = buffer.ToArray();
                }
                lastContentType = response.ContentType;
                status = response.StatusCode;
                OnAfterResponse?.Invoke(this, new AfterResponseEventArgs(response, LastBody));
            }

            if ((int)status >= 400)
            {
                var outcome = LastBodyAsResource as OperationOutcome;
                var issues = outcome == null ? "" : ": " + string.Join("; ", outcome.Issue.Select(i =>
                    i.Diagnostics ?? i.Details?.Text ?? string.Join(", ", i.Details?.Coding.Select(c => c.Display ?? c.Code) ?? new string[0])));
                throw new FhirOperationException(method + " " + url + " failed with status " + (int)status + " (" + status + ")" + issues, status, outcome);
            }
        }
    }
}
