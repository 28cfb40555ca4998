// Stand-in for the FHIR STU3 SDK (Hl7.Fhir.STU3.Core), written for this project from the calls
// that Elvetia.Selrivo and Elvetia.FhirManager make. It is not the real SDK.
// This file: the complex data types the callers use.
using System.Collections.Generic;
using Hl7.Fhir.Introspection;

namespace Hl7.Fhir.Model
{
    /// <summary>
    /// Only use, system and value are modelled here; the SDK's Identifier also carries type, period
    /// and assigner.
    /// </summary>
    [FhirType("Identifier")]
    public class Identifier : Element
    {
        [FhirElement("use")] public IdentifierUse? Use { get; set; }
        [FhirElement("system")] public string System { get; set; }
        [FhirElement("value")] public string Value { get; set; }

        public enum IdentifierUse { Usual, Official, Temp, Secondary }
    }

    /// <summary>
    /// The SDK's Coding also has userSelected, which this stub leaves out.
    /// </summary>
    [FhirType("Coding")]
    public class Coding : Element
    {
        [FhirElement("system")] public string System { get; set; }
        [FhirElement("version")] public string Version { get; set; }
        [FhirElement("code")] public string Code { get; set; }
        [FhirElement("display")] public string Display { get; set; }
    }

    [FhirType("CodeableConcept")]
    public class CodeableConcept : Element
    {
        public CodeableConcept() { }
        public CodeableConcept(string system, string code, string text = null)
            : this(system, code, null, text) { }
        public CodeableConcept(string system, string code, string display, string text)
        {
            Coding.Add(new Coding { System = system, Code = code, Display = display });
            Text = text;
        }

        [FhirElement("coding")] public List<Coding> Coding { get; set; } = new List<Coding>();
        [FhirElement("text")] public string Text { get; set; }
    }

    [FhirType("Reference")]
    public class ResourceReference : Element
    {
        [FhirElement("reference")] public string Reference { get; set; }
        [FhirElement("identifier")] public Identifier Identifier { get; set; }
        [FhirElement("display")] public string Display { get; set; }
    }

    [FhirType("Period")]
    public class Period : Element
    {
        [FhirElement("start")] public FhirDateTime StartElement { get; set; }
        [FhirElement("end")] public FhirDateTime EndElement { get; set; }

        public string Start { get => StartElement?.Value; set => StartElement = value == null ? null : new FhirDateTime(value); }
        public string End { get => EndElement?.Value; set => EndElement = value == null ? null : new FhirDateTime(value); }
    }

    [FhirType("Timing")]
    public class Timing : Element
    {
        /// <summary>
        /// Only event is modelled here; the SDK's Timing also has repeat and code.
        /// </summary>
        [FhirElement("event")] public List<FhirDateTime> EventElement { get; set; } = new List<FhirDateTime>();
    }

    /// <summary>
    /// There is no comparator element here, unlike the SDK's Quantity, so a value cannot be marked
    /// as a less-than or greater-than bound.
    /// </summary>
    [FhirType("Quantity")]
    public class Quantity : Element
    {
        public Quantity() { }
        public Quantity(decimal value, string unit, string system = null) { Value = value; Unit = unit; System = system; }

        [FhirElement("value")] public decimal? Value { get; set; }
        [FhirElement("unit")] public string Unit { get; set; }
        [FhirElement("system")] public string System { get; set; }
        [FhirElement("code")] public string Code { get; set; }
    }

    /// <summary>A Quantity without comparator; on the wire it is a Quantity.</summary>
    public class SimpleQuantity : Quantity
    {
    }

    [FhirType("Range")]
    public class Range : Element
    {
        [FhirElement("low")] public SimpleQuantity Low { get; set; }
        [FhirElement("high")] public SimpleQuantity High { get; set; }
    }

    [FhirType("Ratio")]
    public class Ratio : Element
    {
        [FhirElement("numerator")] public Quantity Numerator { get; set; }
        [FhirElement("denominator")] public Quantity Denominator { get; set; }
    }

    [FhirType("HumanName")]
    public class HumanName : Element
    {
        [FhirElement("text")] public string Text { get; set; }
        [FhirElement("family")] public string Family { get; set; }
        [FhirElement("given")] public IEnumerable<string> Given { get; set; } = new List<string>();
    }

    [FhirType("Annotation")]
    public class Annotation : Element
    {
        /// <summary>author[x]: a ResourceReference or a FhirString.</summary>
        [FhirElement("author", Choice = true)] public Element Author { get; set; }
        [FhirElement("text")] public string Text { get; set; }
    }
}
