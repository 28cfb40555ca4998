using System;
using System.Collections.Generic;

namespace Elvetia.Selrivo
{
    public enum TerminologySystems
    {
        DiagnosiFine,
        ICPC2,
        Ppip,
        PrestazioneSanitaria,
        ServiceSpecialization
    }

    public enum Versions
    {
        FlussoSpecialistica
    }

    public partial class Flussi
    {
        /// <summary>
        /// The final diagnosis in a note is written as "[code] description".
        /// </summary>
        private const string DiagFinPrefix = "[";

        private const string DiagFinSuffix = "]";

        /// <summary>
        /// The code systems of the activities' codings, and the versions of the flows.
        /// </summary>
        private static readonly Dictionary<Enum, string> systems = new Dictionary<Enum, string>
        {
            { TerminologySystems.DiagnosiFine, "http://codesystems.example/fhir/CodeSystem/diagnosiFine" },
            { TerminologySystems.ICPC2, "http://codesystems.example/fhir/CodeSystem/icpc2" },
            { TerminologySystems.Ppip, "http://codesystems.example/fhir/CodeSystem/ppip" },
            { TerminologySystems.PrestazioneSanitaria, "http://codesystems.example/fhir/CodeSystem/prestazioneSanitaria" },
            { TerminologySystems.ServiceSpecialization, "http://codesystems.example/fhir/CodeSystem/serviceSpecialization" },
            { Versions.FlussoSpecialistica, "1" }
        };
    }
}
