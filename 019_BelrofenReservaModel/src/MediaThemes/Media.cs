/*
 * Describes a versioned media package: its name, description, semantic version, offered themes and
 * supported languages, with creation and modification timestamps. Properties use camelCase JSON
 * names, except the three with explicit JsonProperty names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;
using Semver;

namespace Belrofen.Reserva.Model.MediaThemes;

[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
public class Media : Entity<Media, string>
{
    public string Name { get; set; }
    public string Description { get; set; }
    public SemVersion Version { get; set; }
    public IEnumerable<Theme> Themes { get; set; }
    [JsonProperty("supported_languages")]
    public List<string> SupportedLanguages { get; set; }
    [JsonProperty("cdate")]
    public DateTime CreationDate { get; set; }
    [JsonProperty("mdate")]
    public DateTime ModifiedDate { get; set; }
}
