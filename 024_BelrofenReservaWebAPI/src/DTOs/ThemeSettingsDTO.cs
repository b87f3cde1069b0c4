/*
 * Saved theme settings: the selected media name, version and theme, the languages with a primary
 * one, clock position, status colours, logo id, a default flag, and group and tag lists.
 */
using Belrofen.Reserva.Model.MediaThemes;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// Has no camel-case attribute, so every name except cdate and mdate follows the serializer's
    /// settings.
    /// </summary>
    public class ThemeSettingsDTO
    {
        public string Id { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string MediaName { get; set; }

        public string MediaVersion { get; set; }

        public string SelectedTheme { get; set; }

        public IList<string> Languages { get; set; }

        public string PrimaryLanguage { get; set; }

        /// <summary>
        /// Nullable, so an unset clock position is null.
        /// </summary>
        public Position? ClockPosition { get; set; }

        public StatusColourDefinition StatusColours { get; set; }

        public string LogoId { get; set; }

        public bool IsDefault { get; set; }

        public IList<string> Groups { get; set; }

        public IList<string> Tags { get; set; }
    }
}
