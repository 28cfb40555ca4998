// Stand-in for the FHIR STU3 SDK (Hl7.Fhir.STU3.Core), written for this project from the calls
// that Elvetia.Selrivo and Elvetia.FhirManager make. It is not the real SDK.
// This file: FHIR JSON and XML serializers and parsers, one reflection-driven engine for each format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Hl7.Fhir.Introspection;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hl7.Fhir.Serialization
{
    public class SerializerSettings
    {
        /// <summary>Indent the output.</summary>
        public bool Pretty { get; set; }
    }

    /// <summary>
    /// Only AllowUnrecognizedEnums can be set here. The SDK's ParserSettings also has
    /// AcceptUnknownMembers, which is false by default, and options for permissive parsing. This
    /// stub has no equivalent of those: it always accepts unknown members.
    /// </summary>
    public class ParserSettings
    {
        /// <summary>Unknown codes for an enum-typed element are read as null instead of failing.</summary>
        public bool AllowUnrecognizedEnums { get; set; }
    }

    public class FhirJsonSerializer
    {
        public FhirJsonSerializer(SerializerSettings settings = null) { Settings = settings ?? new SerializerSettings(); }
        public SerializerSettings Settings { get; }

        public string SerializeToString(Base instance) =>
            FhirJson.Write(instance ?? throw new ArgumentNullException(nameof(instance))).ToString(Settings.Pretty ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);

        public byte[] SerializeToBytes(Base instance) => new UTF8Encoding(false).GetBytes(SerializeToString(instance));
    }

    public class FhirJsonParser
    {
        public FhirJsonParser(ParserSettings settings = null) { Settings = settings ?? new ParserSettings(); }
        public ParserSettings Settings { get; }

        /// <summary>Parses FHIR JSON; T may be Resource (or Base) to take whatever "resourceType" says.</summary>
        public T Parse<T>(string json) where T : Base
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            JToken token;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                    token = JToken.ReadFrom(reader);
            }
            catch (JsonException ex) { throw new FormatException("Invalid JSON: " + ex.Message, ex); }
            if (!(token is JObject o)) throw new FormatException("FHIR JSON must be an object");
            return (T)FhirJson.Read(o, typeof(T), Settings);
        }
    }

    public class FhirXmlSerializer
    {
        public FhirXmlSerializer(SerializerSettings settings = null) { Settings = settings ?? new SerializerSettings(); }
        public SerializerSettings Settings { get; }

        public string SerializeToString(Base instance) =>
            FhirXml.Write(instance ?? throw new ArgumentNullException(nameof(instance)), instance.TypeName)
                   .ToString(Settings.Pretty ? SaveOptions.None : SaveOptions.DisableFormatting);

        public byte[] SerializeToBytes(Base instance) => new UTF8Encoding(false).GetBytes(SerializeToString(instance));
    }

    public class FhirXmlParser
    {
        public FhirXmlParser(ParserSettings settings = null) { Settings = settings ?? new ParserSettings(); }
        public ParserSettings Settings { get; }

        public T Parse<T>(string xml) where T : Base
        {
            if (xml == null) throw new ArgumentNullException(nameof(xml));
            using (var reader = XmlReader.Create(new StringReader(xml))) return Parse<T>(reader);
        }

        public T Parse<T>(XmlReader reader) where T : Base
        {
            XElement root;
            try { root = XElement.Load(reader); }
            catch (XmlException ex) { throw new FormatException("Invalid XML: " + ex.Message, ex); }
            return (T)FhirXml.Read(root, typeof(T), Settings);
        }
    }

    /// <summary>Primitive values as FHIR text, and back.</summary>
    internal static class FhirText
    {
        internal static string Format(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case DateTimeOffset d: return d.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture);
                case byte[] bytes: return Convert.ToBase64String(bytes);
                case Enum e: return EnumCodes.ToCode(e);
                case PrimitiveType p: return Format(p.ObjectValue);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        internal static object Parse(string text, Type type, ParserSettings settings)
        {
            if (text == null) return null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string)) return text;
            if (t == typeof(bool)) return bool.Parse(text);
            if (t == typeof(int)) return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if (t == typeof(decimal)) return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            if (t == typeof(byte[])) return Convert.FromBase64String(text);
            if (t.IsEnum)
            {
                var value = EnumCodes.FromCode(t, text);
                if (value == null && !settings.AllowUnrecognizedEnums)
                    throw new FormatException("'" + text + "' is not a known code for " + t.Name);
                return value;
            }
            throw new NotSupportedException("No FHIR primitive for " + type);
        }

        /// <summary>The concrete class to create for a resource named typeName where declared is expected.</summary>
        internal static Type ResourceClass(string typeName, Type declared)
        {
            var t = ModelInfo.GetTypeForFhirType(typeName);
            if (t == null || !typeof(Resource).IsAssignableFrom(t))
                throw new FormatException("Unknown resource type '" + typeName + "'");
            if (t.IsAssignableFrom(declared) && !declared.IsAbstract) return declared;   // a caller's subclass
            if (!declared.IsAssignableFrom(t))
                throw new FormatException("Expected a " + ModelInfo.GetFhirTypeNameForType(declared) + " but found a " + typeName);
            return t;
        }

        internal static bool IsResource(Type declared) => typeof(Resource).IsAssignableFrom(declared) || declared == typeof(Base);

        internal static IList NewList(Type itemType) => (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));

        internal static Base Create(Type t)
        {
            if (t.IsAbstract) throw new FormatException("Cannot create an instance of abstract " + t.Name);
            return (Base)Activator.CreateInstance(t);
        }
    }

    /// <summary>FHIR JSON: objects with "resourceType" for resources, arrays for repeating elements.</summary>
    internal static class FhirJson
    {
        internal static JObject Write(Base instance)
        {
            var o = new JObject();
            if (instance is Resource) o["resourceType"] = instance.TypeName;
            foreach (var p in ElementProp.Of(instance.GetType()))
            {
                var v = p.Property.GetValue(instance);
                var token = Value(v);
                if (token != null) o[p.NameFor(v)] = token;
            }
            return o;
        }

        /// <summary>The JSON for a value; null when it is empty (FHIR has no empty elements).</summary>
        private static JToken Value(object v)
        {
            switch (v)
            {
                case null: return null;
                // Only the primitive's ObjectValue is written. Nothing goes into a "_"-prefixed
                // sibling member, which is where the SDK writes a primitive's id and extensions.
                case PrimitiveType p: return Value(p.ObjectValue);
                case Base b: var o = Write(b); return o.HasValues ? o : null;
                case string s: return s.Length == 0 ? null : new JValue(s);
                case bool _: case int _: return new JValue(v);
                case decimal d: return new JRaw(FhirText.Format(d));   // as written: 12 stays 12, 70.50 stays 70.50
                case byte[] _: case DateTimeOffset _: case Enum _: return new JValue(FhirText.Format(v));
                case IEnumerable list:
                    var a = new JArray(list.Cast<object>().Select(Value).Where(x => x != null).ToArray());
                    return a.Count == 0 ? null : a;
                default: throw new NotSupportedException("Cannot serialize " + v.GetType());
            }
        }

        internal static Base Read(JObject o, Type declared, ParserSettings settings)
        {
            var type = declared;
            if (FhirText.IsResource(declared))
                type = FhirText.ResourceClass(o["resourceType"]?.Type == JTokenType.String ? (string)o["resourceType"] : null, declared);
            var result = FhirText.Create(type);
            foreach (var jp in o.Properties())
            {
                var p = ElementProp.Find(type, jp.Name, out var valueType);
                // Unknown members, and members whose value is JSON null, are skipped without
                // error. That includes "_"-prefixed members carrying a primitive's extensions, so
                // those are dropped. The SDK's parser instead throws a FormatException on an
                // unknown member unless AcceptUnknownMembers is set.
                if (p == null || jp.Value.Type == JTokenType.Null) continue;   // unknown members are ignored
                if (p.IsList)
                {
                    var list = FhirText.NewList(p.ItemType);
                    foreach (var item in jp.Value is JArray arr ? (IEnumerable<JToken>)arr : new[] { jp.Value })
                        list.Add(ReadValue(item, valueType, settings));
                    p.Property.SetValue(result, list);
                }
                else p.Property.SetValue(result, ReadValue(jp.Value, valueType, settings));
            }
            return result;
        }

        private static object ReadValue(JToken token, Type type, ParserSettings settings)
        {
            if (typeof(PrimitiveType).IsAssignableFrom(type))
            {
                var p = (PrimitiveType)FhirText.Create(type);
                p.ObjectValue = FhirText.Parse(Text(token), p.ValueType, settings);
                return p;
            }
            if (typeof(Base).IsAssignableFrom(type))
                return token is JObject o ? Read(o, type, settings) : throw new FormatException("Expected an object at " + token.Path);
            return FhirText.Parse(Text(token), type, settings);
        }

        private static string Text(JToken token)
        {
            if (!(token is JValue v)) throw new FormatException("Expected a primitive value at " + token.Path);
            return v.Value == null ? null : FhirText.Format(v.Value);
        }

        /// <summary>Every member present in pattern is present with the same value in value.</summary>
        internal static bool Match(JToken value, JToken pattern)
        {
            if (pattern is JObject po)
                return value is JObject vo && po.Properties().All(pp => Match(vo[pp.Name], pp.Value));
            if (pattern is JArray pa)
                return value is JArray va && va.Count == pa.Count && va.Zip(pa, Match).All(r => r);
            return JToken.DeepEquals(value, pattern);
        }
    }

    /// <summary>FHIR XML: elements in http://hl7.org/fhir, primitives in value attributes, resources wrapped in their element.</summary>
    internal static class FhirXml
    {
        internal static readonly XNamespace Ns = "http://hl7.org/fhir";

        internal static XElement Write(Base instance, string name)
        {
            var e = new XElement(Ns + name);
            if (instance is PrimitiveType primitive)
            {
                var text = FhirText.Format(primitive.ObjectValue);
                if (!string.IsNullOrEmpty(text)) e.SetAttributeValue("value", text);
                return e;
            }
            foreach (var p in ElementProp.Of(instance.GetType()))
            {
                var v = p.Property.GetValue(instance);
                if (v == null) continue;
                if (p.XmlAttribute)
                {
                    var text = FhirText.Format(v);
                    if (!string.IsNullOrEmpty(text)) e.SetAttributeValue(p.Name, text);
                }
                else if (p.XHtml)
                {
                    if (v is string div && div.Length > 0) e.Add(XElement.Parse(div));
                }
                else
                {
                    foreach (var item in p.IsList ? ((IEnumerable)v).Cast<object>() : new[] { v })
                        if (item != null) e.Add(Item(p.NameFor(item), item));
                }
            }
            return e;
        }

        private static XElement Item(string name, object v)
        {
            if (v is Resource r) return new XElement(Ns + name, Write(r, r.TypeName));
            if (v is Base b)
            {
                var e = Write(b, name);
                return e.HasAttributes || e.HasElements ? e : null;
            }
            var text = FhirText.Format(v);
            return string.IsNullOrEmpty(text) ? null : new XElement(Ns + name, new XAttribute("value", text));
        }

        internal static Base Read(XElement e, Type declared, ParserSettings settings)
        {
            var type = declared;
            if (FhirText.IsResource(declared))
            {
                if (e.Name.Namespace != Ns) throw new FormatException("Element <" + e.Name + "> is not in the FHIR namespace");
                type = FhirText.ResourceClass(e.Name.LocalName, declared);
            }
            var result = FhirText.Create(type);
            if (result is PrimitiveType primitive)
            {
                primitive.ObjectValue = FhirText.Parse((string)e.Attribute("value"), primitive.ValueType, settings);
                return primitive;
            }
            foreach (var p in ElementProp.Of(type).Where(x => x.XmlAttribute))
            {
                var a = e.Attribute(p.Name);
                if (a != null) p.Property.SetValue(result, FhirText.Parse(a.Value, p.Property.PropertyType, settings));
            }
            var lists = new Dictionary<ElementProp, IList>();
            foreach (var child in e.Elements())
            {
                var p = ElementProp.Find(type, child.Name.LocalName, out var valueType);
                // As in the JSON reader, an element with no mapped property, or one outside the
                // FHIR namespace other than the XHTML div, is skipped without error. The SDK's XML
                // parser throws a FormatException for such an element unless AcceptUnknownMembers
                // is set.
                if (p == null || p.XmlAttribute || (child.Name.Namespace != Ns && !p.XHtml)) continue;   // unknown: ignored
                object v;
                if (p.XHtml) v = child.ToString(SaveOptions.DisableFormatting);
                else if (typeof(Resource).IsAssignableFrom(valueType))
                    v = Read(child.Elements().FirstOrDefault() ?? throw new FormatException("<" + child.Name.LocalName + "> holds no resource"), valueType, settings);
                else if (typeof(Base).IsAssignableFrom(valueType)) v = Read(child, valueType, settings);
                else v = FhirText.Parse((string)child.Attribute("value"), valueType, settings);

                if (p.IsList)
                {
                    if (!lists.TryGetValue(p, out var list)) lists[p] = list = FhirText.NewList(p.ItemType);
                    list.Add(v);
                }
                else p.Property.SetValue(result, v);
            }
            foreach (var kv in lists) kv.Key.Property.SetValue(result, kv.Value);
            return result;
        }
    }
}
