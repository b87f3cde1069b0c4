using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using Belrofen.Reserva.Model.MediaThemes;

namespace Belrofen.Reserva.MediaAPI.Responses.v1
{
    /// <summary>
    /// Order fixes the property sequence in the JSON, so any checksum computed over it stays stable
    /// whatever the declaration order.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ThemeResponseBase
    {
        [JsonProperty("api_version", Order = 1)]
        public string ApiVersion { get; set; } = "1.0";

        [JsonProperty(Order = 2)]
        public string Api { get; set; } = "theme";

        public ThemeResponseBase()
        {
        }

        /// <summary>
        /// Copies only the base fields, which drops media, images and variables from a full theme.
        /// </summary>
        public ThemeResponseBase(ThemeResponseBase themeResponse)
        {
            ApiVersion = themeResponse.ApiVersion;
            Api = themeResponse.Api;
            Name = themeResponse.Name;
            LastModified = themeResponse.LastModified;
            Checksum = themeResponse.Checksum;
        }

        /// <summary>
        /// Name of this theme
        /// </summary>
        [JsonProperty(Order = 3)]
        public string Name { get; set; }

        /// <summary>
        /// Last modified date of this theme
        /// </summary>
        [JsonProperty("last_modified", Order = 4)]
        public DateTime LastModified { get; set; }

        /// <summary>
        /// Checksum for the whole theme.
        /// </summary>
        [JsonProperty(Order = 5)]
        public string Checksum { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ThemeVariables
    {
        /// <summary>
        /// Position of clock presented on the display.
        /// </summary>
        public Position? ClockPosition { get; set; }

        /// <summary>
        /// Object with definitions of colour state overrides.
        /// </summary>
        public StatusColourDefinition StatusColours { get; set; }
    }

    /// <summary>
    /// Full theme payload; optional parts are left out when null, and Order continues from the base
    /// so they follow its fields.
    /// </summary>
    public class ThemeResponse : ThemeResponseBase
    {
        /// <summary>
        /// Content of the media folder property files.
        /// </summary>
        [JsonProperty(Order = 6, NullValueHandling = NullValueHandling.Ignore)]
        public Detail Media { get; set; }

        /// <summary>
        /// Content of the theme folder property files.
        /// </summary>
        [JsonProperty(Order = 7, NullValueHandling = NullValueHandling.Ignore)]
        public Detail Theme { get; set; }

        [JsonProperty(Order = 8, NullValueHandling = NullValueHandling.Ignore)]
        public LanguageDetail Language { get; set; }

        /// <summary>
        /// Content of the images in the theme and media folders (if part of config)
        /// </summary>
        [JsonProperty(Order = 9, NullValueHandling = NullValueHandling.Ignore)]
        public IDictionary<string, ImageDetail> Images { get; set; }

        /// <summary>
        /// Theme variables will be consumed by the theme template and allow
        /// additional theme effects to be configured and presented by consuming
        /// clients.
        /// </summary>
        [JsonProperty(Order = 10, NullValueHandling = NullValueHandling.Ignore)]
        public ThemeVariables Variables { get; set; }

        /// <summary>
        /// Never serialised, so it has no effect on the payload or its checksum.
        /// </summary>
        [JsonIgnore]
        public bool IsDefault { get; set; }

        public class Detail
        {
            public string Name { get; set; }

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string Description { get; set; }

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string Version { get; set; }
        }

        public class LanguageDetail
        {
            [JsonProperty("primary_language")]
            public string PrimaryLanguage { get; set; }

            [JsonProperty("additional_language_list")]
            public IList<string> LanguageList { get; set; }
        }

        /// <summary>
        /// An image entry is sent either with inline data or by FileId; null fields are left out.
        /// </summary>
        public class ImageDetail
        {
            /// <summary>
            /// Image use, e.g. left_graphic, logo
            /// </summary>
            public string Use { get; set; }

            [JsonProperty("mime_type", NullValueHandling = NullValueHandling.Ignore)]
            public string MimeType { get; set; }

            [JsonProperty("base64_data", NullValueHandling = NullValueHandling.Ignore)]
            public string Base64Data { get; set; }

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string FileId { get; set; }

            [JsonProperty("mdate", NullValueHandling = NullValueHandling.Ignore)]
            public DateTime? ModifiedDate { get; set; }
        }

        /// <summary>
        /// Cleared first so the checksum covers the theme without any earlier checksum.
        /// </summary>
        public void GenerateChecksum()
        {
            Checksum = null;
            Checksum = JsonUtils.GenerateChecksum(this);
        }
    }
}
