// Stand-in for the regional FHIR STU3 server: in-memory store over HttpListener (loopback only).
// Serves transaction Bundles posted to the base, read (GET Type/id[/_history/n]), update (PUT Type/id)
// and search (GET Type?params, see FhirSearch.cs), in JSON or XML, on the FHIR STU3 SDK stand-in model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Fhir
{
    public class FhirServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _seedFolder;
        private readonly object _lock = new object();
        // "Type/id" -> versions, the last one current.
        private readonly Dictionary<string, List<JObject>> _store = new Dictionary<string, List<JObject>>();
        private int _nextId = 1;
        private Thread _thread;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public int Count { get { lock (_lock) return _store.Count; } }

        public FhirServer(int port, string seedFolder = null)
        {
            Port = port;
            _seedFolder = seedFolder;
            _listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            if (!string.IsNullOrEmpty(_seedFolder)) LoadSeed(_seedFolder);
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "FhirServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        public void Dispose() => Stop();

        /// <summary>The current version of a stored resource (as FHIR JSON), or null.</summary>
        public JObject Get(string type, string id)
        {
            lock (_lock) return _store.TryGetValue(type + "/" + id, out var v) ? (JObject)v[v.Count - 1].DeepClone() : null;
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        #region Seed

        private void LoadSeed(string folder)
        {
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext != ".json" && ext != ".xml") continue;
                JObject res = ToJson(File.ReadAllText(file), ext == ".xml");
                var items = (string)res["resourceType"] == "Bundle"
                    ? (res["entry"] as JArray ?? new JArray()).Select(e => e["resource"] as JObject).Where(r => r != null)
                    : new[] { res };
                lock (_lock)
                    foreach (var r in items) Store(r, (string)r["id"] ?? NewId((string)r["resourceType"]));
            }
        }

        #endregion

        #region HTTP

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int qi = req.RawUrl.IndexOf('?');
            var query = ParseQuery(qi < 0 ? "" : req.RawUrl.Substring(qi + 1));
            bool xmlOut = WantsXml(query.Where(q => q.Key == "_format").Select(q => q.Value).FirstOrDefault() ?? req.Headers["Accept"]);
            int status;
            JObject body;
            try
            {
                // Leading lower-case segments are a base path (e.g. /fhir); the rest is Type[/id[/_history/n]].
                var all = req.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
                var prefix = all.TakeWhile(s => !char.IsUpper(s[0])).ToList();
                var segs = all.Skip(prefix.Count).ToArray();
                string baseUrl = req.Url.GetLeftPart(UriPartial.Authority) + "/" + string.Concat(prefix.Select(s => s + "/"));
                string method = req.HttpMethod.ToUpperInvariant();
                string text = null;
                if (req.HasEntityBody)
                    using (var sr = new StreamReader(req.InputStream, Encoding.UTF8)) text = sr.ReadToEnd();

                // The fixed statement lists no resources or search parameters, unlike a FHIR
                // server's CapabilityStatement, which describes what it serves.
                if (method == "GET" && segs.Length == 0 && prefix.LastOrDefault() == "metadata")
                    (status, body, xmlOut) = (200, Capabilities(), false);
                else if (method == "POST" && segs.Length == 0)
                    (status, body) = Transaction(ToJson(text, IsXml(req.ContentType, text)), Representation(req));
                else if (method == "GET" && segs.Length == 1)
                    (status, body) = (200, FhirSearch.Search(this, segs[0], query, baseUrl));
                else if (method == "POST" && segs.Length == 2 && segs[1] == "_search")
                    (status, body) = (200, FhirSearch.Search(this, segs[0], query.Concat(ParseQuery(text ?? "")).ToList(), baseUrl));
                else if (method == "GET" && (segs.Length == 2 || segs.Length == 4 && segs[2] == "_history"))
                    (status, body) = Read(segs[0], segs[1], segs.Length == 4 ? segs[3] : null);
                else if (method == "PUT" && segs.Length == 2)
                {
                    var res = ToJson(text, IsXml(req.ContentType, text));
                    // If-Match is not read, so an update never fails with 412 on a stale version,
                    // as it does on a version-aware FHIR server.
                    lock (_lock) { bool isNew = !_store.ContainsKey(segs[0] + "/" + segs[1]); res = Store(res, segs[1]); status = isNew ? 201 : 200; }
                    body = Representation(req) ? res : null;
                    ctx.Response.AddHeader("Location", baseUrl + Location(res));
                }
                else if (method == "POST" && segs.Length == 1)
                {
                    var res = ToJson(text, IsXml(req.ContentType, text));
                    lock (_lock) res = Store(res, NewId(segs[0]));
                    (status, body) = (201, Representation(req) ? res : null);
                    ctx.Response.AddHeader("Location", baseUrl + Location(res));
                }
                else
                    (status, body) = (400, Outcome("error", "not-supported", method + " " + req.Url.AbsolutePath + " is not supported"));
            }
            catch (Exception ex)
            {
                (status, body) = (400, Outcome("error", "invalid", ex.Message));
            }
            Write(ctx.Response, status, body, xmlOut);
        }

        private static bool Representation(HttpListenerRequest req) =>
            (req.Headers["Prefer"] ?? "").IndexOf("return=representation", StringComparison.OrdinalIgnoreCase) >= 0;

        private static bool WantsXml(string format) => format != null && format.IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0;

        private static bool IsXml(string contentType, string text) =>
            WantsXml(contentType) || (text ?? "").TrimStart().StartsWith("<", StringComparison.Ordinal);

        private static void Write(HttpListenerResponse resp, int status, JObject body, bool xml)
        {
            try
            {
                resp.StatusCode = status;
                if (body != null)
                {
                    if (body["meta"]?["versionId"] != null) resp.AddHeader("ETag", "W/\"" + body["meta"]["versionId"] + "\"");
                    string text = xml ? new FhirXmlSerializer().SerializeToString(ToResource(body)) : body.ToString(Formatting.None);
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    resp.ContentType = (xml ? "application/fhir+xml" : "application/fhir+json") + "; charset=utf-8";
                    resp.ContentLength64 = bytes.Length;
                    resp.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else resp.ContentLength64 = 0;
            }
            catch (Exception ex) { Console.Error.WriteLine("FhirServer: " + ex.Message); }
            finally { try { resp.Close(); } catch { } }
        }

        internal static List<KeyValuePair<string, string>> ParseQuery(string query) =>
            query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p =>
            {
                int i = p.IndexOf('=');
                Func<string, string> dec = s => Uri.UnescapeDataString(s.Replace('+', ' '));
                return new KeyValuePair<string, string>(dec(i < 0 ? p : p.Substring(0, i)), i < 0 ? "" : dec(p.Substring(i + 1)));
            }).ToList();

        #endregion

        #region Conversions

        /// <summary>Parses a FHIR body (JSON or XML) through the SDK model and returns it as a JSON tree.</summary>
        internal static JObject ToJson(string text, bool xml)
        {
            if (string.IsNullOrWhiteSpace(text)) throw new ArgumentException("The request has no body");
            Resource res = xml ? new FhirXmlParser().Parse<Resource>(text) : new FhirJsonParser().Parse<Resource>(text);
            return ParseJson(xml ? new FhirJsonSerializer().SerializeToString(res) : text);
        }

        internal static Resource ToResource(JObject json) => new FhirJsonParser().Parse<Resource>(json.ToString(Formatting.None));

        internal static JObject ParseJson(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                return JObject.Load(reader);
        }

        // JSON only: the model stand-in has no CapabilityStatement; FhirClient's version check reads either format.
        private static JObject Capabilities() => new JObject
        {
            ["resourceType"] = "CapabilityStatement",
            ["status"] = "active",
            ["date"] = "2024-01-01",
            ["kind"] = "instance",
            ["fhirVersion"] = "3.0.2",
            ["format"] = new JArray("application/fhir+json", "application/fhir+xml")
        };

        internal static JObject Outcome(string severity, string code, string diagnostics) => new JObject
        {
            ["resourceType"] = "OperationOutcome",
            ["issue"] = new JArray(new JObject { ["severity"] = severity, ["code"] = code, ["diagnostics"] = diagnostics })
        };

        #endregion

        #region Store

        /// <summary>The next free incremental id for the type; call under _lock.</summary>
        private string NewId(string type)
        {
            string id;
            do id = (_nextId++).ToString(CultureInfo.InvariantCulture); while (_store.ContainsKey(type + "/" + id));
            return id;
        }

        private static string Location(JObject res) => res["resourceType"] + "/" + res["id"] + "/_history/" + res["meta"]["versionId"];

        /// <summary>Stores a new version under the given id; call under _lock.</summary>
        private JObject Store(JObject res, string id)
        {
            string key = res["resourceType"] + "/" + id;
            if (!_store.TryGetValue(key, out var versions)) _store[key] = versions = new List<JObject>();
            var meta = (res["meta"] as JObject)?.DeepClone() as JObject ?? new JObject();
            meta["versionId"] = (versions.Count + 1).ToString(CultureInfo.InvariantCulture);
            meta["lastUpdated"] = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
            var stored = new JObject { ["resourceType"] = res["resourceType"], ["id"] = id, ["meta"] = meta };
            foreach (var p in res.Properties().Where(p => stored[p.Name] == null)) stored.Add(p.Name, p.Value.DeepClone());
            versions.Add(stored);
            return (JObject)stored.DeepClone();
        }

        internal List<JObject> All(string type)
        {
            lock (_lock)
                return _store.Where(kv => kv.Key.StartsWith(type + "/", StringComparison.Ordinal))
                    .Select(kv => (JObject)kv.Value[kv.Value.Count - 1].DeepClone()).ToList();
        }

        /// <summary>Resolves a reference ("Type/id", an absolute URL or a versioned one) to the stored resource.</summary>
        internal JObject Resolve(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference.StartsWith("urn:", StringComparison.Ordinal)) return null;
            var segs = reference.Split('/');
            int h = Array.IndexOf(segs, "_history");
            if (h >= 0) segs = segs.Take(h).ToArray();
            // Only the last two segments are read, so an absolute URL on any other base still
            // resolves to the local resource of that type and id.
            return segs.Length >= 2 ? Get(segs[segs.Length - 2], segs[segs.Length - 1]) : null;
        }

        private (int, JObject) Read(string type, string id, string version)
        {
            lock (_lock)
            {
                if (_store.TryGetValue(type + "/" + id, out var v))
                {
                    var res = version == null ? v[v.Count - 1] : v.FirstOrDefault(r => (string)r["meta"]["versionId"] == version);
                    if (res != null) return (200, (JObject)res.DeepClone());
                }
            }
            return (404, Outcome("error", "not-found", type + "/" + id + (version == null ? "" : "/_history/" + version) + " is not known"));
        }

        #endregion

        #region Transaction

        private (int, JObject) Transaction(JObject bundle, bool representation)
        {
            // A batch is run like a transaction: one bad entry rejects the whole Bundle and
            // fullUrl references between entries are rewritten, whereas FHIR handles batch entries
            // one by one and does not resolve references between them.
            if ((string)bundle["resourceType"] != "Bundle" || ((string)bundle["type"] != "transaction" && (string)bundle["type"] != "batch"))
                return (400, Outcome("error", "invalid", "Only a transaction Bundle can be posted to the base"));
            var entries = (bundle["entry"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            var results = new JArray();
            lock (_lock)
            {
                // First pass: the id of every entry, and its fullUrl mapped to the new "Type/id".
                var ids = new List<string>();
                var map = new Dictionary<string, string>();
                // Entries run in Bundle order; FHIR has a transaction run its DELETEs, then POSTs,
                // then PUTs, then GETs, whatever their order in the Bundle.
                foreach (var e in entries)
                {
                    string method = ((string)e["request"]?["method"] ?? "").ToUpperInvariant();
                    string url = Relative((string)e["request"]?["url"] ?? "");
                    var res = e["resource"] as JObject;
                    string id = null;
                    // request.ifNoneExist is not read, so a conditional create always makes a new
                    // resource, where FHIR would keep a single existing match.
                    if (method == "POST" && res != null) id = NewId((string)res["resourceType"]);
                    else if (method == "PUT" && res != null && url.Split('?')[0].Split('/').Length == 2) id = url.Split('?')[0].Split('/')[1];
                    else if (method != "GET" && method != "DELETE")
                        return (400, Outcome("error", "invalid", "Entry " + ids.Count + ": unsupported request " + method + " " + url));
                    ids.Add(id);
                    string fullUrl = (string)e["fullUrl"];
                    if (id != null && !string.IsNullOrEmpty(fullUrl)) map[fullUrl] = res["resourceType"] + "/" + id;
                }
                // Second pass: rewrite references to the bundle's fullUrls, then store.
                for (int i = 0; i < entries.Count; i++)
                {
                    var e = entries[i];
                    string method = ((string)e["request"]["method"]).ToUpperInvariant();
                    string url = Relative((string)e["request"]["url"]);
                    var entry = new JObject();
                    if (ids[i] != null)
                    {
                        var res = (JObject)e["resource"].DeepClone();
                        foreach (var v in res.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && map.ContainsKey((string)v)).ToList())
                            v.Value = map[(string)v];
                        bool isNew = !_store.ContainsKey(res["resourceType"] + "/" + ids[i]);
                        res = Store(res, ids[i]);
                        if (representation) entry["resource"] = res;
                        entry["response"] = new JObject
                        {
                            ["status"] = isNew ? "201 Created" : "200 OK",
                            ["location"] = Location(res),
                            ["etag"] = "W/\"" + res["meta"]["versionId"] + "\"",
                            ["lastModified"] = res["meta"]["lastUpdated"]
                        };
                    }
                    else if (method == "DELETE")
                        entry["response"] = new JObject { ["status"] = _store.Remove(url) ? "204 No Content" : "404 Not Found" };
                    else
                    {
                        var segs = url.Split('/');
                        // A GET entry with a query, or any other shape than Type/id, gets a 400
                        // entry; FHIR also allows searches as GET entries.
                        var (st, body) = segs.Length == 2 ? Read(segs[0], segs[1], null) : (400, Outcome("error", "not-supported", url));
                        entry["resource"] = body;
                        entry["response"] = new JObject { ["status"] = st == 200 ? "200 OK" : st + " Error" };
                    }
                    results.Add(entry);
                }
            }
            return (200, new JObject
            {
                ["resourceType"] = "Bundle",
                ["id"] = Guid.NewGuid().ToString(),
                ["type"] = (string)bundle["type"] + "-response",
                ["entry"] = results
            });
        }

        /// <summary>An absolute request url (the client sends its base followed by "Type/id") read as "Type/id", as paths are read above.</summary>
        private static string Relative(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.Scheme.StartsWith("http")) return url;
            var segs = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", segs.SkipWhile(seg => !char.IsUpper(seg[0]))) + uri.Query;
        }

        #endregion
    }
}
