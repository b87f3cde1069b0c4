/*
 * Describes one player media package with its themes and languages. AutoMapper maps it into the
 * Media model.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class MediaDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public IEnumerable<ThemeDTO> Themes { get; set; }

        /// <summary>
        /// Sent as supported_languages, which overrides the camel-case naming strategy.
        /// </summary>
        [JsonProperty("supported_languages")]
        public List<string> SupportedLanguages { get; set; }
    }
}
