using System;
using System.IO;

namespace FlussiAcnVeneto.tools
{
    public static class TableTags
    {
        /// <summary>
        /// Names of the practitioner's stored options, prefixes of the references and of the
        /// server's locations, and where the company agreement files are found.
        /// </summary>
        public static class K
        {
            /// <summary>
            /// The tag that every option of the practitioner's references starts with.
            /// </summary>
            public const string PractitionerMGR = "FLUSSI_MGR";

            public const string PractitionerMGR_Practitioner = PractitionerMGR + "_PRACTITIONER";

            public const string PractitionerMGR_PractitionerMGI = PractitionerMGR + "_MGI";

            public const string PractitionerMGR_Organization = PractitionerMGR + "_ORGANIZATION";

            /// <summary>
            /// A reference with this prefix is not yet on the server: it goes in the bundle as its full url.
            /// </summary>
            public const string PractitionerResourcePrefix = "urn:uuid:";

            public const string OrganizationResourcePrefix = "urn:uuid:";

            public const string ObservationResourcePrefix = "Observation/";

            public const string MessageBundleResponsePrefix = "MessageHeader/";

            public const string MilleFhirPractitionerTag = "Practitioner/";

            public const string MilleFhirMessageHeaderTag = "MessageHeader/";

            public const string FlussiResponseTag_MessageHeader = "MessageHeader/";

            /// <summary>
            /// The three characters that a decrypted .flussi file starts with, before its XML.
            /// </summary>
            public const string FlussiXmlPreamble = "FL1";

            /// <summary>
            /// The folder of the .flussi files, beside the program.
            /// </summary>
            public static string FlussiAlimentateFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlussiAlimentate");

            /// <summary>
            /// The RC4 key of the .flussi files, from the host's settings.
            /// </summary>
            public static string SicurezzaSanitariaRCKey => DAO.Millewin.ManagerProxy.getInstance().PropertiesManager.getResourceForRegion("Flussi", "SicurezzaSanitaria", "RCKey");
        }
    }
}
