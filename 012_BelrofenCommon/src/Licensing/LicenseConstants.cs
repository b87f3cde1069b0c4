/*
 * Defines the token names used in license text, a sentinel for unlimited counts, and the patterns
 * for license file names. It also turns license properties into display labels and parses
 * eight-character dates. The LICENSE_PROPERTY_PARSE_INFO table pairs each token with its
 * LicenseProperty value, its LicensePropertyType and the number of values expected after it.
 * LicenseFeature reuses ParseDate and UNLIMITED_COUNT when it converts a token's text value. A new
 * feature has to be added in four places that the compiler does not link: the enum, a token
 * constant, a table row and a case in LicensePropertyAsPresentationName.
 */
using System;
using System.Globalization;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Holds only constants, the static parse table and two static helpers, so no instance is ever
    /// created and callers reach every member through the class name.
    /// </summary>
    public static class LicenseConstants
    {
        /// <summary>
        /// Each TOKEN_ string becomes the PropertyName of one row in LICENSE_PROPERTY_PARSE_INFO,
        /// so editing a value here changes the name that row holds for its LicenseProperty without
        /// touching the enum.
        /// </summary>
        public const String TOKEN_ACTIVATIONCODE = "ActivationCode";
        /// <summary>
        /// The Checksum row in the parse table is a STRING type with an expected value count of 13,
        /// the only row whose count is neither 0, 1 nor -1.
        /// </summary>
        public const String TOKEN_CHECKSUM = "Checksum";
        public const String TOKEN_SERIALNUMBER = "SerialNumber";
        public const String TOKEN_USER_TEXT = "UserText";
        /// <summary>
        /// Paired in the table with LicenseProperty.Expiry, whose name differs from this token; the
        /// value is of type DATE, which LicenseFeature converts with ParseDate.
        /// </summary>
        public const String TOKEN_EXPIRES = "Expires";

        /// <summary>
        /// Every connector token has a BOOLEAN table row with an expected value count of 0, so a
        /// connector is described by its name alone and carries no value.
        /// </summary>
        public const String TOKEN_SQL_CONNECTOR = "SQLConnector";
        public const String TOKEN_EXCHANGE_CONNECTOR = "ExchangeConnector";
        public const String TOKEN_SCIENTIA_CONNECTOR = "ScientiaConnector";
        public const String TOKEN_NFS_CONNECTOR = "NFSConnector";
        public const String TOKEN_NFS_EVENTS_CONNECTOR = "NFSEventsConnector";

        /// <summary>
        /// Like the connectors above, each of these connector tokens maps one to one to a
        /// LicenseProperty member of the same name.
        /// </summary>
        public const String TOKEN_EXCEL_CONNECTOR = "ExcelConnector";
        public const String TOKEN_GOOGLE_CALENDAR_CONNECTOR = "GoogleCalendarConnector";
        public const String TOKEN_XML_CONNECTOR = "XmlConnector";
        public const String TOKEN_TEXT_CONNECTOR = "TextConnector";
        public const String TOKEN_WEBCAPTURE_CONNECTOR = "WebCaptureConnector";
        public const String TOKEN_OPERA_CONNECTOR = "OperaConnector";
        public const String TOKEN_DELPHI_CONNECTOR = "DelphiConnector";
        public const String TOKEN_AMADEUS_CONNECTOR = "AmadeusConnector";
        public const String TOKEN_AVAYA_CONNECTOR = "AvayaConnector";
        public const String TOKEN_CISCO_CONNECTOR = "CiscoConnector";
        public const String TOKEN_CELCAT_CONNECTOR = "CelcatConnector";
        public const String TOKEN_GINGCO_CONNECTOR = "GingcoConnector";
        public const String TOKEN_RESOURCE_SCHEDULER_CONNECTOR = "ResourceSchedulerConnector";
        public const String TOKEN_FACILITOR_CONNECTOR = "FacilitorConnector";
        /// <summary>
        /// The demo connector is a BOOLEAN row like the other connectors; nothing in this file
        /// treats it differently.
        /// </summary>
        public const String TOKEN_DEMO_CONNECTOR = "DemoConnector";
        /// <summary>
        /// These two count limits are NUMBER rows with one value each; LicenseFeature accepts the
        /// word "unlimited" for them and stores UNLIMITED_COUNT.
        /// </summary>
        public const String TOKEN_MAX_ACTIVE_CONNECTIONS = "MaxActiveConnections";
        public const String TOKEN_MAX_OUTPUT_LOCATIONS = "MaxOutputLocations";
        /// <summary>
        /// The output tokens down to SAASMode are all BOOLEAN rows with no value.
        /// </summary>
        public const String TOKEN_XML_OUTPUT = "XmlOutput";
        /// <summary>
        /// Paired with LicenseProperty.EncryptedXmlOutput, so the enum member name and this token
        /// text differ.
        /// </summary>
        public const String TOKEN_ENCRYPT_XML_OUTPUT = "EncryptXmlOutput";
        public const String TOKEN_TEXT_OUTPUT = "TextOutput";
        public const String TOKEN_TEMPLATE_OUTPUT = "TemplateOutput";
        public const String TOKEN_FTP_LOCATION_OUTPUT = "FtpLocationOutput";
        public const String TOKEN_WEB_SERVICE_OUTPUT = "WebServiceOutput";
        public const String TOKEN_SAAS_MODE = "SAASMode";

        /// <summary>
        /// Description is a STRING row whose expected value count is -1, and the label method
        /// returns this constant as its display text.
        /// </summary>
        public const String TOKEN_DESCRIPTION = "Description";

        /// <summary>
        /// NFC authorisation and find-free-room are BOOLEAN rows with no value.
        /// </summary>
        public const String TOKEN_NFC_AUTHORISATION = "NfcAuthorisation";
        public const String TOKEN_FIND_FREE_ROOM = "FindFreeRoom";

        public const String TOKEN_ROOM_RESOURCES = "RoomResources";

        /// <summary>
        /// AmadeusProduction is a BOOLEAN row, while AmadeusCredentials below is a STRING row with
        /// one value.
        /// </summary>
        public const String TOKEN_AMADEUS_PRODUCTION = "AmadeusProduction";
        public const String TOKEN_AMADEUS_CREDENTIALS = "AmadeusCredentials";

        /// <summary>
        /// RoomAnalytics is the only row of type AGGREGATE_NUMBER; LicenseFeature parses it the
        /// same way as NUMBER, including the "unlimited" keyword.
        /// </summary>
        public const String TOKEN_ROOM_ANALYTICS = "RoomAnalytics";

        // Used to denote unlimited connections, outputs
        public const int UNLIMITED_COUNT = 9999999;

        /// <summary>
        /// The {0} placeholder is filled with String.Format to get a wildcard pattern; for example
        /// "abc" gives "*.abc.*.license", which matches "dce.abc.xyz.license" as built from
        /// LICENSE_FILE_FMT with "abc" and "xyz".
        /// </summary>
        public const String LICENSE_FILE_FILESPEC = "*.{0}.*.license";
        /// <summary>
        /// Filled as String.Format(LICENSE_FILE_FMT, a, b) to give "dce.a.b.license"; the first
        /// argument sits in the same dot-separated slot that LICENSE_FILE_FILESPEC fixes, so files
        /// built here match that pattern for the same first argument.
        /// </summary>
        public const String LICENSE_FILE_FMT = "dce.{0}.{1}.license";
        /// <summary>
        /// A bare file name with no extension and no placeholder, so it is used as it stands.
        /// </summary>
        public const String ACTIVATION_CODE_FILENAME = "activation_code";

        /// <summary>
        /// Returns a human-readable label for a LicenseProperty through one switch case per enum
        /// member. Most labels are the token text with spaces added, but some differ from the
        /// token: NFS, Gingco, the output types and Expiry. Checksum and Description return their
        /// token constants unchanged. Any value with no case, including an integer cast to
        /// LicenseProperty that the enum does not define, goes to the default branch. That branch
        /// returns the value's ToString and logs at debug level instead of throwing.
        /// </summary>
        public static String LicensePropertyAsPresentationName(LicenseProperty property)
        {
            // Every branch of the switch assigns result, so the empty starting value is never
            // returned.
            var result = "";

            switch (property)
            {
                case LicenseProperty.ActivationCode:
                    result = "Activation Code";
                    break;

                // The label is the token constant, so changing TOKEN_CHECKSUM also changes what is
                // displayed.
                case LicenseProperty.Checksum:
                    result = LicenseConstants.TOKEN_CHECKSUM;
                    break;

                case LicenseProperty.SerialNumber:
                    result = "Serial Number";
                    break;

                case LicenseProperty.UserText:
                    result = "User Text";
                    break;

                case LicenseProperty.SQLConnector:
                    result = "SQL Connector";
                    break;

                case LicenseProperty.ExcelConnector:
                    result = "Excel Connector";
                    break;

                case LicenseProperty.ExchangeConnector:
                    result = "Exchange Connector";
                    break;

                case LicenseProperty.ScientiaConnector:
                    result = "Scientia Connector";
                    break;

                case LicenseProperty.GoogleCalendarConnector:
                    result = "Google Calendar Connector";
                    break;

                case LicenseProperty.WebCaptureConnector:
                    result = "Web Capture Connector";
                    break;

                case LicenseProperty.XmlConnector:
                    result = "XML Connector";
                    break;

                case LicenseProperty.TextConnector:
                    result = "Text Connector";
                    break;

                case LicenseProperty.OperaConnector:
                    result = "OPERA Connector";
                    break;

                case LicenseProperty.DelphiConnector:
                    result = "Delphi Connector";
                    break;

                case LicenseProperty.AmadeusConnector:
                    result = "Amadeus Connector";
                    break;

                case LicenseProperty.AvayaConnector:
                    result = "Avaya Connector";
                    break;

                case LicenseProperty.CiscoConnector:
                    result = "Cisco Connector";
                    break;

                case LicenseProperty.CelcatConnector:
                    result = "Celcat Connector";
                    break;

                // The NFS labels add words that neither the token nor the enum name contain, so
                // searching for the label text will not find the token.
                case LicenseProperty.NFSConnector:
                    result = "NFS Rendezvous Workspace Connector";
                    break;

                case LicenseProperty.NFSEventsConnector:
                    result = "NFS Rendezvous Events Connector";
                    break;

                // The label "Gingco.Net/Estate Connector" is the only one here that contains
                // punctuation.
                case LicenseProperty.GingcoConnector:
                    result = "Gingco.Net/Estate Connector";
                    break;

                case LicenseProperty.DemoConnector:
                    result = "Demo Connector";
                    break;

                case LicenseProperty.ResourceSchedulerConnector:
                    result = "Resource Scheduler Connector";
                    break;

                case LicenseProperty.FacilitorConnector:
                    result = "Facilitor Connector";
                    break;

                case LicenseProperty.MaxOutputLocations:
                    result = "Max Output Locations";
                    break;

                case LicenseProperty.MaxActiveConnections:
                    result = "Max Active Connections";
                    break;

                // The plain and encrypted XML outputs are told apart only by the text in brackets,
                // so both labels must keep that suffix to stay distinct in a list.
                case LicenseProperty.XmlOutput:
                    result = "XML Output File (plain)";
                    break;

                case LicenseProperty.EncryptedXmlOutput:
                    result = "XML Output File (encrypted)";
                    break;

                case LicenseProperty.TextOutput:
                    result = "Text Output File";
                    break;

                case LicenseProperty.TemplateOutput:
                    result = "Template Output File";
                    break;

                // FtpLocationOutput is shown as an XML file sent to FTP, not under its token name.
                case LicenseProperty.FtpLocationOutput:
                    result = "XML Output File to FTP";
                    break;

                case LicenseProperty.WebServiceOutput:
                    result = "Web Service Output";
                    break;

                case LicenseProperty.SAASMode:
                    result = "SAAS Mode";
                    break;

                // As with Checksum, the label is tied to the token constant rather than written
                // out here.
                case LicenseProperty.Description:
                    result = LicenseConstants.TOKEN_DESCRIPTION;
                    break;

                // The label is "Expiry", after the enum member, while the token in license text is
                // "Expires".
                case LicenseProperty.Expiry:
                    result = "Expiry";
                    break;

                case LicenseProperty.NfcAuthorisation:
                    result = "NFC Authorisation";
                    break;

                case LicenseProperty.FindFreeRoom:
                    result = "Find Free Room";
                    break;

                case LicenseProperty.RoomResources:
                    result = "Room Resources";
                    break;

                case LicenseProperty.AmadeusProduction:
                    result = "Amadeus Production";
                    break;

                case LicenseProperty.AmadeusCredentials:
                    result = "Amadeus Credentials";
                    break;

                case LicenseProperty.RoomAnalytics:
                    result = "Room Analytics";
                    break;

                // A property with no case here still gets a label: enum ToString gives the member
                // name, or the number for an undefined value. So leaving out step 4 of the feature
                // checklist does not throw; it only shows the raw name.
                default:
                    result = property.ToString();
                    // Logged at debug level only, so an unmapped property shows up in diagnostics
                    // without interrupting the caller.
                    Serilog.Log.Debug("LicensePropertyAsString: Was not expecting case: '{Property}'", property);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Parses a date written as exactly eight digits, with the year in characters 0-3, the
        /// month in 4-5 and the day in 6-7. The result has DateTimeKind.Unspecified and no time
        /// part. A null argument throws NullReferenceException at the Length check. A string of any
        /// other length throws FormatException, and non-numeric pieces make Convert.ToUInt16 throw
        /// FormatException. Digits that make no calendar date, such as month 13, day 31 in a 30-day
        /// month or year 0000, make the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ParseDate(String date)
        {
            // The length test is the only format check before the substrings are taken; without it
            // Substring(6, 2) would throw ArgumentOutOfRangeException on short input instead of
            // this clearer FormatException.
            if (date.Length != 8)
            {
                throw new FormatException(
                    String.Format(CultureInfo.InvariantCulture, "Unsupported date format: {0}", date));
            }
            // Parsing into UInt16 caps each piece at 65535; the year stays a ushort and widens to
            // int when passed to the DateTime constructor.
            var year = Convert.ToUInt16(date.Substring(0, 4), CultureInfo.InvariantCulture);
            // Month and day are parsed as UInt16 too, then stored as int; range checking of their
            // values is left to the DateTime constructor.
            int month = Convert.ToUInt16(date.Substring(4, 2), CultureInfo.InvariantCulture);
            int day = Convert.ToUInt16(date.Substring(6, 2), CultureInfo.InvariantCulture);
            // The DateTime constructor checks the calendar, so February 30 or a zero month or day
            // fails here, not earlier.
            return new DateTime(year, month, day);
        }

        #region Internal structures used when parsing licenses

        // Adding a new feature:
        // 1. add value to LicenseProperty enum
        // 2. add constant string above
        // 3. add entry to LICENSE_PROPERTY_PARSE_INFO below
        // 4. add mapping to LicensePropertyAsPresentationName function (defined above)

        public static LicensePropertyParseInfo[] LICENSE_PROPERTY_PARSE_INFO = new[]
        {
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_ACTIVATIONCODE,
                licenseProperty: LicenseProperty.ActivationCode,
                licensePropertyType: LicensePropertyType.STRING,
                expectedValueCount: 1
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_CHECKSUM,
                licenseProperty: LicenseProperty.Checksum,
                licensePropertyType: LicensePropertyType.STRING,
                expectedValueCount: 13
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_SERIALNUMBER,
                licenseProperty: LicenseProperty.SerialNumber,
                licensePropertyType: LicensePropertyType.STRING,
                expectedValueCount: 1
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_USER_TEXT,
                licenseProperty: LicenseProperty.UserText,
                licensePropertyType: LicensePropertyType.STRING,
                expectedValueCount: 1
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_SQL_CONNECTOR,
                licenseProperty: LicenseProperty.SQLConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_EXCHANGE_CONNECTOR,
                licenseProperty: LicenseProperty.ExchangeConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_SCIENTIA_CONNECTOR,
                licenseProperty: LicenseProperty.ScientiaConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_NFS_CONNECTOR,
                licenseProperty: LicenseProperty.NFSConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_NFS_EVENTS_CONNECTOR,
                licenseProperty: LicenseProperty.NFSEventsConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_EXCEL_CONNECTOR,
                licenseProperty: LicenseProperty.ExcelConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_GOOGLE_CALENDAR_CONNECTOR,
                licenseProperty: LicenseProperty.GoogleCalendarConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_XML_CONNECTOR,
                licenseProperty: LicenseProperty.XmlConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_TEXT_CONNECTOR,
                licenseProperty: LicenseProperty.TextConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),

            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_WEBCAPTURE_CONNECTOR,
                licenseProperty: LicenseProperty.WebCaptureConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_OPERA_CONNECTOR,
                licenseProperty: LicenseProperty.OperaConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_DELPHI_CONNECTOR,
                licenseProperty: LicenseProperty.DelphiConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_AMADEUS_CONNECTOR,
                licenseProperty: LicenseProperty.AmadeusConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_AVAYA_CONNECTOR,
                licenseProperty: LicenseProperty.AvayaConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_CISCO_CONNECTOR,
                licenseProperty: LicenseProperty.CiscoConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_CELCAT_CONNECTOR,
                licenseProperty: LicenseProperty.CelcatConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_GINGCO_CONNECTOR,
                licenseProperty: LicenseProperty.GingcoConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_RESOURCE_SCHEDULER_CONNECTOR,
                licenseProperty: LicenseProperty.ResourceSchedulerConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_FACILITOR_CONNECTOR,
                licenseProperty: LicenseProperty.FacilitorConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_DEMO_CONNECTOR,
                licenseProperty: LicenseProperty.DemoConnector,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_MAX_ACTIVE_CONNECTIONS,
                licenseProperty: LicenseProperty.MaxActiveConnections,
                licensePropertyType: LicensePropertyType.NUMBER,
                expectedValueCount: 1
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_MAX_OUTPUT_LOCATIONS,
                licenseProperty: LicenseProperty.MaxOutputLocations,
                licensePropertyType: LicensePropertyType.NUMBER,
                expectedValueCount: 1
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_XML_OUTPUT,
                licenseProperty: LicenseProperty.XmlOutput,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_ENCRYPT_XML_OUTPUT,
                licenseProperty: LicenseProperty.EncryptedXmlOutput,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_TEXT_OUTPUT,
                licenseProperty: LicenseProperty.TextOutput,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_TEMPLATE_OUTPUT,
                licenseProperty: LicenseProperty.TemplateOutput,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_FTP_LOCATION_OUTPUT,
                licenseProperty: LicenseProperty.FtpLocationOutput,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_WEB_SERVICE_OUTPUT,
                licenseProperty: LicenseProperty.WebServiceOutput,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_SAAS_MODE,
                licenseProperty: LicenseProperty.SAASMode,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_NFC_AUTHORISATION,
                licenseProperty: LicenseProperty.NfcAuthorisation,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_FIND_FREE_ROOM,
                licenseProperty: LicenseProperty.FindFreeRoom,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_ROOM_RESOURCES,
                licenseProperty: LicenseProperty.RoomResources,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_AMADEUS_PRODUCTION,
                licenseProperty: LicenseProperty.AmadeusProduction,
                licensePropertyType: LicensePropertyType.BOOLEAN,
                expectedValueCount: 0
            ),

            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_AMADEUS_CREDENTIALS,
                licenseProperty: LicenseProperty.AmadeusCredentials,
                licensePropertyType: LicensePropertyType.STRING,
                expectedValueCount: 1
            ),

            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_ROOM_ANALYTICS,
                licenseProperty: LicenseProperty.RoomAnalytics,
                licensePropertyType: LicensePropertyType.AGGREGATE_NUMBER,  // NOTE: This is an 'aggregate' type
                expectedValueCount: 1
            ),

            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_EXPIRES,
                licenseProperty: LicenseProperty.Expiry,
                licensePropertyType: LicensePropertyType.DATE,
                expectedValueCount: 1
            ),
            new LicensePropertyParseInfo(
                licensePropertyNameString: TOKEN_DESCRIPTION,
                licenseProperty: LicenseProperty.Description,
                licensePropertyType: LicensePropertyType.STRING,
                expectedValueCount: -1 // Don't care how many
            ),
        };

        /// <summary>
        /// One row of LICENSE_PROPERTY_PARSE_INFO: the token text, the LicenseProperty it stands
        /// for, the value type and the expected value count. In the table every BOOLEAN row has
        /// count 0, and every NUMBER, AGGREGATE_NUMBER and DATE row has count 1. STRING rows have
        /// count 1, except Checksum with 13 and Description with -1, which that row marks as not
        /// caring how many. The token constants and enum values come in pairs, but nothing in this
        /// file checks that each enum member has a row.
        /// </summary>
        public struct LicensePropertyParseInfo
        {
            /// <summary>
            /// The token text, copied from a TOKEN_ constant in every row of the table.
            /// </summary>
            public String PropertyName { get; }
            public LicenseProperty Property { get; }
            /// <summary>
            /// Decides how LicenseFeature converts the text: BOOLEAN, NUMBER, AGGREGATE_NUMBER,
            /// DATE or STRING are the types the table uses.
            /// </summary>
            public LicensePropertyType PropertyType { get; }
            /// <summary>
            /// Holds the number of values that may follow the token, or -1 for any number; this
            /// struct only stores the value and does not check it.
            /// </summary>
            public int ExpectedValueCount { get; }

            /// <summary>
            /// All four get-only properties can be set only here, so a row never changes after it
            /// is built; a default-constructed struct would instead hold null and zero values.
            /// </summary>
            public LicensePropertyParseInfo(
                string licensePropertyNameString,
                LicenseProperty licenseProperty,
                LicensePropertyType licensePropertyType,
                int expectedValueCount
            )
            {
                PropertyName = licensePropertyNameString;
                Property = licenseProperty;
                PropertyType = licensePropertyType;
                ExpectedValueCount = expectedValueCount;
            }
        }

        #endregion
    }
}
