/*
 * Describes a theme offered by a media package: name, description, logo size and background
 * limits, a thumbnail file id, a default flag and its capabilities.
 */
using Belrofen.Reserva.Model.MediaThemes;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// Lacks the camel-case attribute that ThemeDTO has, as does ThemeCapabilitiesDTO, so their
    /// property names follow the serializer's own settings even when nested.
    /// </summary>
    public class ImageRequirementsDTO
    {
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public string BackgroundColour { get; set; }
    }

    public class ThemeCapabilitiesDTO
    {
        public bool CustomStatusColours { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ThemeDTO
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public ImageRequirementsDTO LogoRequirements { get; set; }

        public string ThumbnailFileId { get; set; }

        public bool IsDefault { get; set; }

        public ThemeCapabilitiesDTO Capabilities { get; set; }
    }
}
