// Stand-in for the FHIR STU3 SDK (Hl7.Fhir.STU3.Core), written for this project from the calls
// that Elvetia.Selrivo and Elvetia.FhirManager make. It is not the real SDK.
// This file: the attributes that map the model classes onto FHIR names, and ModelInfo.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Hl7.Fhir.Model;

namespace Hl7.Fhir.Introspection
{
    /// <summary>The FHIR name of a model class (resource, data type or primitive).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FhirTypeAttribute : Attribute
    {
        public FhirTypeAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Marks a property as a FHIR element and gives its name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FhirElementAttribute : Attribute
    {
        public FhirElementAttribute(string name) { Name = name; }
        public string Name { get; }
        /// <summary>A choice element name[x]: on the wire the name takes the value's type as suffix.</summary>
        public bool Choice { get; set; }
        /// <summary>Written as an XML attribute (Extension.url) rather than a child element.</summary>
        public bool XmlAttribute { get; set; }
        /// <summary>Narrative.div: XHTML kept as text.</summary>
        public bool XHtml { get; set; }
    }

    /// <summary>The FHIR code of an enum member, where it is not the member name in kebab case.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumLiteralAttribute : Attribute
    {
        public EnumLiteralAttribute(string literal) { Literal = literal; }
        public string Literal { get; }
    }

    /// <summary>One mapped property of a model class.</summary>
    internal sealed class ElementProp
    {
        internal ElementProp(PropertyInfo p)
        {
            var a = p.GetCustomAttribute<FhirElementAttribute>();
            Property = p; Name = a.Name; Choice = a.Choice; XmlAttribute = a.XmlAttribute; XHtml = a.XHtml;
            var t = p.PropertyType;
            if (t != typeof(string) && t != typeof(byte[]) && t.IsGenericType && typeof(IEnumerable).IsAssignableFrom(t))
                ItemType = t.GetGenericArguments()[0];
        }
        internal PropertyInfo Property { get; }
        internal string Name { get; }
        internal bool Choice { get; }
        internal bool XmlAttribute { get; }
        internal bool XHtml { get; }
        /// <summary>Element type of a repeating element; null when the element does not repeat.</summary>
        internal Type ItemType { get; }
        internal bool IsList => ItemType != null;

        /// <summary>The name on the wire for this value (choice elements get the type suffix).</summary>
        internal string NameFor(object value)
        {
            if (!Choice) return Name;
            var typeName = ((Base)value).TypeName;
            return Name + char.ToUpperInvariant(typeName[0]) + typeName.Substring(1);
        }

        private static readonly ConcurrentDictionary<Type, ElementProp[]> cache = new ConcurrentDictionary<Type, ElementProp[]>();

        /// <summary>The mapped properties of a type, base classes first, each class in declaration order.</summary>
        internal static ElementProp[] Of(Type type) => cache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (var x = t; x != null && x != typeof(object); x = x.BaseType) chain.Insert(0, x);
            return chain.SelectMany(x => x.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                          .Where(p => p.IsDefined(typeof(FhirElementAttribute), false))
                                          .OrderBy(p => p.MetadataToken))
                        .Select(p => new ElementProp(p)).ToArray();
        });

        /// <summary>Finds the property for a name on the wire, and the type its value has there.</summary>
        internal static ElementProp Find(Type type, string wireName, out Type valueType)
        {
            foreach (var p in Of(type))
            {
                if (!p.Choice && p.Name == wireName) { valueType = p.ItemType ?? p.Property.PropertyType; return p; }
                if (p.Choice && wireName.Length > p.Name.Length && wireName.StartsWith(p.Name, StringComparison.Ordinal))
                {
                    var suffix = wireName.Substring(p.Name.Length);
                    var t = ModelInfo.GetTypeForFhirType(suffix) ?? ModelInfo.GetTypeForFhirType(char.ToLowerInvariant(suffix[0]) + suffix.Substring(1));
                    if (t != null && typeof(Element).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        // Quantities in a choice come back as SimpleQuantity (a Quantity), which callers test for.
                        valueType = t == typeof(Quantity) ? typeof(SimpleQuantity) : t;
                        return p;
                    }
                }
            }
            valueType = null;
            return null;
        }
    }

    internal static class EnumCodes
    {
        internal static string ToCode(Enum value)
        {
            var name = value.ToString();
            var literal = value.GetType().GetField(name)?.GetCustomAttribute<EnumLiteralAttribute>();
            if (literal != null) return literal.Literal;
            return name.ToUpperInvariant() == name ? name : Regex.Replace(name, "(?<!^)([A-Z])", "-$1").ToLowerInvariant();
        }

        /// <summary>The member of enumType whose code is <paramref name="code"/>, or null.</summary>
        internal static object FromCode(Type enumType, string code) =>
            Enum.GetValues(enumType).Cast<Enum>().FirstOrDefault(v => ToCode(v) == code);
    }
}

namespace Hl7.Fhir.Model
{
    using Hl7.Fhir.Introspection;

    /// <summary>Finds model classes by FHIR name and back.</summary>
    public static class ModelInfo
    {
        private static readonly Dictionary<string, Type> byName = typeof(Base).Assembly.GetTypes()
            .Where(t => t.IsDefined(typeof(FhirTypeAttribute), false))
            .ToDictionary(t => t.GetCustomAttribute<FhirTypeAttribute>(false).Name);

        /// <summary>The model class for a FHIR type name ("Patient", "CodeableConcept", "dateTime"), or null.</summary>
        public static Type GetTypeForFhirType(string name) =>
            name != null && byName.TryGetValue(name, out var t) ? t : null;

        /// <summary>The FHIR type name of a model class; subclasses without a name of their own take their base's.</summary>
        public static string GetFhirTypeNameForType(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var a = t.GetCustomAttribute<FhirTypeAttribute>(false);
                if (a != null) return a.Name;
            }
            return null;
        }

        /// <summary>True when name is a resource type this model knows.</summary>
        public static bool IsKnownResource(string name) =>
            GetTypeForFhirType(name) is Type t && typeof(Resource).IsAssignableFrom(t);
    }
}
