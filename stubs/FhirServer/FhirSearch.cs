// Stand-in for the regional FHIR STU3 server: search (GET Type?params) on the in-memory store.
// Parameters served: _id, identifier, subject.identifier, patient.identifier, general-practitioner.identifier
// (token: system|value, |value, system| or value), date and periodo (ge/le/gt/lt/eq on the type's date
// element, periods by overlap), name (string: starts-with, :contains, :exact) and active. Parameters AND
// together, repeated ones too; comma-separated values OR. Any other parameter gets an OperationOutcome.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Fhir
{
    internal static class FhirSearch
    {
        /// <summary>
        /// _count, _sort and _summary have no effect here, so every match comes back in one
        /// unsorted, unsummarised page with no next link; a FHIR server applies them.
        /// </summary>
        private static readonly string[] Ignored = { "_format", "_count", "_pretty", "_summary", "_sort" };

        // The element searched by date/periodo: the first one present.
        private static readonly string[] DateElements =
            { "period", "effectivePeriod", "effectiveDateTime", "effectiveInstant", "issued", "date", "authoredOn", "performedPeriod", "performedDateTime", "recorded" };

        public static JObject Search(FhirServer server, string type, List<KeyValuePair<string, string>> query, string baseUrl)
        {
            var filters = new List<Func<JObject, bool>>();
            foreach (var p in query.Where(q => !Ignored.Contains(q.Key)))
            {
                string name = p.Key.Split(':')[0], modifier = p.Key.Contains(":") ? p.Key.Substring(p.Key.IndexOf(':') + 1) : null;
                var values = p.Value.Split(',');
                Func<JObject, string, bool> match;
                // A parameter this chain does not know turns the whole reply into an
                // OperationOutcome, which FhirServer sends with status 200; a FHIR server either
                // ignores it and still returns a Bundle or answers with an error status.
                if (name == "_id") match = (r, v) => (string)r["id"] == v;
                else if (name == "identifier") match = (r, v) => TokenMatch(r, v);
                else if (name.EndsWith(".identifier", StringComparison.Ordinal) && new[] { "subject", "patient", "general-practitioner" }.Contains(name.Split('.')[0]))
                {
                    string element = name == "patient.identifier" ? "subject" : Camel(name.Split('.')[0]);
                    match = (r, v) => References(r[element]).Any(rf => TokenMatch(rf, v) || TokenMatch(server.Resolve((string)rf["reference"]), v));
                }
                else if (name == "date" || name == "periodo") match = (r, v) => DateMatch(r, v);
                else if (name == "name") match = (r, v) => Names(r).Any(n => modifier == "exact" ? n == v
                    : modifier == "contains" ? n.IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0
                    : n.StartsWith(v, StringComparison.OrdinalIgnoreCase));
                else if (name == "active") match = (r, v) => r["active"] != null && string.Equals((string)r["active"], v, StringComparison.OrdinalIgnoreCase);
                else
                    return FhirServer.Outcome("error", "not-supported", "The search parameter '" + p.Key + "' is not supported for " + type);
                filters.Add(r => values.Any(v => match(r, v)));
            }

            var found = server.All(type).Where(r => filters.All(f => f(r))).ToList();
            var entries = new JArray(found.Select(r => new JObject
            {
                ["fullUrl"] = baseUrl + type + "/" + r["id"],
                ["resource"] = r,
                ["search"] = new JObject { ["mode"] = "match" }
            }));
            return new JObject
            {
                ["resourceType"] = "Bundle",
                ["id"] = Guid.NewGuid().ToString(),
                ["meta"] = new JObject { ["lastUpdated"] = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture) },
                ["type"] = "searchset",
                ["total"] = found.Count,
                ["link"] = new JArray(new JObject
                {
                    ["relation"] = "self",
                    ["url"] = baseUrl + type + (query.Count == 0 ? "" : "?" + string.Join("&", query.Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value))))
                }),
                ["entry"] = entries
            };
        }

        private static string Camel(string kebab) =>
            string.Concat(kebab.Split('-').Select((s, i) => i == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1)));

        private static IEnumerable<JObject> References(JToken element) =>
            element is JArray a ? a.OfType<JObject>() : element is JObject o ? new[] { o } : new JObject[0];

        /// <summary>Matches "system|value", "|value", "system|" or "value" against the identifier(s) of a resource or reference.</summary>
        private static bool TokenMatch(JObject owner, string token)
        {
            if (owner == null) return false;
            int bar = token.IndexOf('|');
            string system = bar < 0 ? null : token.Substring(0, bar), value = bar < 0 ? token : token.Substring(bar + 1);
            return References(owner["identifier"]).Any(id =>
                (system == null || (system == "" ? id["system"] == null : (string)id["system"] == system)) &&
                (value == "" && system != null || (string)id["value"] == value));
        }

        private static IEnumerable<string> Names(JObject r)
        {
            var name = r["name"];
            if (name == null) return new string[0];
            if (name.Type == JTokenType.String) return new[] { (string)name };
            return References(name).SelectMany(n => new[] { n["text"], n["family"] }.Concat(n["given"] as JArray ?? new JArray()))
                .Where(t => t != null && t.Type == JTokenType.String).Select(t => (string)t);
        }

        private static bool DateMatch(JObject r, string value)
        {
            bool prefixed = value.Length > 2 && char.IsLetter(value[0]);
            string prefix = prefixed ? value.Substring(0, 2) : "eq";
            var (lo, hi) = Range(prefixed ? value.Substring(2) : value);
            var element = DateElements.Select(e => r[e]).FirstOrDefault(t => t != null);
            if (element == null) return false;
            DateTime rlo, rhi;
            if (element is JObject period)
            {
                rlo = period["start"] != null ? Range((string)period["start"]).Item1 : DateTime.MinValue;
                rhi = period["end"] != null ? Range((string)period["end"]).Item2 : DateTime.MaxValue;
            }
            else (rlo, rhi) = Range((string)element);
            switch (prefix)
            {
                case "ge": return rhi > lo;
                case "le": return rlo < hi;
                case "gt": return rhi > hi;
                case "lt": return rlo < lo;
                case "eq": return rlo < hi && rhi > lo;
                // FHIR also defines ne, sa, eb and ap for dates; here they throw, and FhirServer
                // answers the request with 400.
                default: throw new ArgumentException("Unsupported date prefix " + prefix);
            }
        }

        /// <summary>The interval [lo, hi) a FHIR date/dateTime/instant covers, on its own clock time.</summary>
        private static (DateTime, DateTime) Range(string s)
        {
            var ci = CultureInfo.InvariantCulture;
            switch (s.Length)
            {
                case 4: { var d = DateTime.ParseExact(s, "yyyy", ci); return (d, d.AddYears(1)); }
                case 7: { var d = DateTime.ParseExact(s, "yyyy-MM", ci); return (d, d.AddMonths(1)); }
                case 10: { var d = DateTime.ParseExact(s, "yyyy-MM-dd", ci); return (d, d.AddDays(1)); }
                // The offset is dropped and the clock time kept, so values with different offsets
                // are compared unconverted; FHIR compares them as instants.
                default: { var d = DateTimeOffset.Parse(s, ci).DateTime; return (d, d.AddSeconds(1)); }
            }
        }
    }
}
