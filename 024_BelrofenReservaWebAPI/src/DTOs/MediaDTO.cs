/*
 * Describes a media package by name and version, with the themes it offers as ThemeDTO entries and
 * its supported languages.
 */
using Belrofen.Reserva.Model.MediaThemes;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class MediaDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public IEnumerable<ThemeDTO> Themes { get; set; }

        public List<string> SupportedLanguages { get; set; }

        /// <summary>
        /// Unlike DeviceDTO, these dates have no default, so an unset value serializes as
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
    }
}
