/*
 * Describes a theme sent with media: its logo size limits, an optional thumbnail and its
 * capability flags. The nested DTOs use explicit snake_case names. ThemeDTO itself is camel-cased
 * except for logo_requirements.
 */
using System;
using Newtonsoft.Json;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    public class ImageRequirementsDTO
    {
        [JsonProperty("max_width")]
        public int MaxWidth { get; set; }

        [JsonProperty("max_height")]
        public int MaxHeight { get; set; }

        [JsonProperty("background_colour")]
        public string BackgroundColour { get; set; }
    }

    public class ThemeCapabilitiesDTO
    {
        public Boolean CustomStatusColours { get; set; }
    }

    public class ThumbnailDataDTO
    {
        [JsonProperty("mime_type")]
        public string MimeType { get; set; }

        /// <summary>
        /// The thumbnail travels as Base64 text together with its MIME type.
        /// </summary>
        [JsonProperty("base64_data")]
        public string Base64Data { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class ThemeDTO
    {
        public string Name { get; set; }

        public string Description { get; set; }

        [JsonProperty("logo_requirements")]
        public ImageRequirementsDTO LogoRequirements { get; set; }

        public ThumbnailDataDTO Thumbnail { get; set; }

        public string ThumbnailFileId { get; set; }

        /// <summary>
        /// AutoMapper maps this to ThemeCapabilities in the model.
        /// </summary>
        public ThemeCapabilitiesDTO Capabilities { get; set; }
    }
}
