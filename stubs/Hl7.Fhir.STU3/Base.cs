// Stand-in for the FHIR STU3 SDK (Hl7.Fhir.STU3.Core), written for this project from the calls
// that Elvetia.Selrivo and Elvetia.FhirManager make. It is not the real SDK.
// This file: Base, Element, Resource, DomainResource, Extension, Meta, Narrative and the primitive types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Hl7.Fhir.Introspection;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json.Linq;

namespace Hl7.Fhir.Model
{
    /// <summary>Root of the model: the FHIR type name, in-memory annotations and comparisons.</summary>
    public abstract class Base
    {
        private readonly List<object> annotations = new List<object>();

        /// <summary>The FHIR type name ("Observation", "CodeableConcept", "dateTime").</summary>
        public string TypeName => ModelInfo.GetFhirTypeNameForType(GetType());

        /// <summary>Attaches an object to this instance. Annotations are never serialized.</summary>
        public void AddAnnotation(object annotation)
        {
            if (annotation == null) throw new ArgumentNullException(nameof(annotation));
            lock (annotations) annotations.Add(annotation);
        }

        /// <summary>The annotations that are instances of type, in the order they were added.</summary>
        public IEnumerable<object> Annotations(Type type)
        {
            lock (annotations) return annotations.Where(type.IsInstanceOfType).ToList();
        }

        /// <summary>The first annotation of type T, or default(T).</summary>
        public T Annotation<T>() => Annotations(typeof(T)).Cast<T>().FirstOrDefault();

        /// <summary>True when every element present in pattern has the same value here.</summary>
        public virtual bool Matches(Base pattern) =>
            pattern != null && TypeName == pattern.TypeName && FhirJson.Match(FhirJson.Write(this), FhirJson.Write(pattern));

        /// <summary>True when both have the same type and the same elements and values.</summary>
        public virtual bool IsExactly(Base other) =>
            other != null && TypeName == other.TypeName && JToken.DeepEquals(FhirJson.Write(this), FhirJson.Write(other));

        /// <summary>A copy of all FHIR elements (annotations are not copied).</summary>
        public Base DeepCopy() => FhirJson.Read(FhirJson.Write(this), GetType(), new ParserSettings());
    }

    /// <summary>Comparisons of repeating elements.</summary>
    public static class BaseListExtensions
    {
        public static bool Matches(this IEnumerable<Base> values, IEnumerable<Base> pattern) =>
            Compare(values, pattern, (a, b) => a.Matches(b));

        public static bool IsExactly(this IEnumerable<Base> values, IEnumerable<Base> other) =>
            Compare(values, other, (a, b) => a.IsExactly(b));

        private static bool Compare(IEnumerable<Base> a, IEnumerable<Base> b, Func<Base, Base, bool> same)
        {
            if (a == null || b == null) return a == null && b == null;
            var x = a.ToList(); var y = b.ToList();
            return x.Count == y.Count && x.Zip(y, (i, j) => i == null ? j == null : same(i, j)).All(r => r);
        }
    }

    public abstract class Element : Base
    {
        [FhirElement("extension")] public List<Extension> Extension { get; set; } = new List<Extension>();
    }

    public abstract class BackboneElement : Element
    {
    }

    public abstract class Resource : Base
    {
        [FhirElement("id")] public string Id { get; set; }
        [FhirElement("meta")] public Meta Meta { get; set; }

        public ResourceType ResourceType => (ResourceType)Enum.Parse(typeof(ResourceType), TypeName);
    }

    public abstract class DomainResource : Resource
    {
        [FhirElement("text")] public Narrative Text { get; set; }
        [FhirElement("contained")] public List<Resource> Contained { get; set; } = new List<Resource>();
        [FhirElement("extension")] public List<Extension> Extension { get; set; } = new List<Extension>();
    }

    /// <summary>The resource types of this model.</summary>
    public enum ResourceType
    {
        Bundle, CarePlan, Immunization, MessageHeader, Observation, OperationOutcome, Organization, Patient, Practitioner
    }

    [FhirType("Extension")]
    public class Extension : Element
    {
        public Extension() { }
        public Extension(string url, Element value) { Url = url; Value = value; }

        [FhirElement("url", XmlAttribute = true)] public string Url { get; set; }
        [FhirElement("value", Choice = true)] public Element Value { get; set; }
    }

    [FhirType("Meta")]
    public class Meta : Element
    {
        [FhirElement("versionId")] public string VersionId { get; set; }
        [FhirElement("lastUpdated")] public DateTimeOffset? LastUpdated { get; set; }
    }

    [FhirType("Narrative")]
    public class Narrative : Element
    {
        [FhirElement("status")] public NarrativeStatus? Status { get; set; }
        /// <summary>The XHTML div as text, e.g. &lt;div xmlns="http://www.w3.org/1999/xhtml"&gt;...&lt;/div&gt;.</summary>
        [FhirElement("div", XHtml = true)] public string Div { get; set; }
    }

    public enum NarrativeStatus { Generated, Extensions, Additional, Empty }

    // ---- primitive types -------------------------------------------------------------------

    /// <summary>A primitive value held as an element (choice values, *Element properties).</summary>
    public abstract class PrimitiveType : Element
    {
        public abstract object ObjectValue { get; set; }
        internal abstract Type ValueType { get; }
        public override string ToString() => FhirText.Format(ObjectValue);
    }

    public abstract class Primitive<T> : PrimitiveType
    {
        public T Value { get; set; }
        public override object ObjectValue { get => Value; set => Value = (T)value; }
        internal override Type ValueType => typeof(T);
    }

    [FhirType("string")] public class FhirString : Primitive<string> { public FhirString() { } public FhirString(string value) { Value = value; } }
    [FhirType("code")] public class Code : Primitive<string> { public Code() { } public Code(string value) { Value = value; } }
    [FhirType("uri")] public class FhirUri : Primitive<string> { public FhirUri() { } public FhirUri(string value) { Value = value; } }
    [FhirType("id")] public class Id : Primitive<string> { public Id() { } public Id(string value) { Value = value; } }
    [FhirType("markdown")] public class Markdown : Primitive<string> { public Markdown() { } public Markdown(string value) { Value = value; } }
    [FhirType("date")] public class Date : Primitive<string> { public Date() { } public Date(string value) { Value = value; } }
    [FhirType("boolean")] public class FhirBoolean : Primitive<bool?> { public FhirBoolean() { } public FhirBoolean(bool? value) { Value = value; } }
    [FhirType("integer")] public class Integer : Primitive<int?> { public Integer() { } public Integer(int? value) { Value = value; } }
    [FhirType("decimal")] public class FhirDecimal : Primitive<decimal?> { public FhirDecimal() { } public FhirDecimal(decimal? value) { Value = value; } }
    [FhirType("instant")] public class Instant : Primitive<DateTimeOffset?> { public Instant() { } public Instant(DateTimeOffset? value) { Value = value; } }
    [FhirType("base64Binary")] public class Base64Binary : Primitive<byte[]> { public Base64Binary() { } public Base64Binary(byte[] value) { Value = value; } }

    /// <summary>A FHIR dateTime, kept as its text: a year, year-month, date, or date and time with offset.</summary>
    [FhirType("dateTime")]
    public class FhirDateTime : Primitive<string>
    {
        public FhirDateTime() { }
        public FhirDateTime(string value) { Value = value; }
        public FhirDateTime(DateTimeOffset value) { Value = FhirText.Format(value); }
        /// <summary>A DateTime of kind Local or Unspecified is taken as local time.</summary>
        public FhirDateTime(DateTime value) : this(new DateTimeOffset(value)) { }

        /// <summary>The instant; text without an offset is read in defaultOffset (UTC when null). Null when the text is no dateTime.</summary>
        public DateTimeOffset? ToDateTimeOffset(TimeSpan? defaultOffset)
        {
            var s = Value?.Trim();
            if (string.IsNullOrEmpty(s)) return null;
            if (s.Length == 4) s += "-01-01"; else if (s.Length == 7) s += "-01";
            var hasOffset = s.Length > 10 && (s.EndsWith("Z") || s.LastIndexOfAny(new[] { '+', '-' }) > 10);
            if (hasOffset)
                return DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto) ? dto : (DateTimeOffset?)null;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt)
                ? new DateTimeOffset(DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), defaultOffset ?? TimeSpan.Zero)
                : (DateTimeOffset?)null;
        }

        /// <summary>The instant; throws FormatException when the text is no dateTime.</summary>
        public DateTimeOffset ToDateTimeOffset() =>
            ToDateTimeOffset(null) ?? throw new FormatException("'" + Value + "' is not a FHIR dateTime");

        /// <summary>The date and clock time as written (offset dropped), or null.</summary>
        public DateTime? ToDateTime() => ToDateTimeOffset(null)?.DateTime;
    }
}
