/*
 * Models a theme: its description, logo size limits, thumbnail file id, default flag and
 * capabilities. A StatusColourDefinition carries three status colour strings and can be cloned
 * through its copy constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.Model.MediaThemes;

[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
public class StatusColourDefinition
{
    public StatusColourDefinition()
    {
    }

    /// <summary>
    /// Copies the three strings. Strings are immutable, so later changes to either object leave the
    /// other unchanged. A null argument throws NullReferenceException.
    /// </summary>
    public StatusColourDefinition(StatusColourDefinition other)
    {
        Available = other.Available;
        Occupied  = other.Occupied;
        Starting  = other.Starting;
    }

    public string Available { get; set; }
    public string Occupied  { get; set; }
    public string Starting  { get; set; }
}

public class ThemeCapabilities
{
    public bool CustomStatusColours { get; set; }
}

[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
public class Theme
{
    public string Name { get; set; }
    public string Description { get; set; }
    public ImageRequirements LogoRequirements { get; set; }
    public string ThumbnailFileId { get; set; }
    public bool IsDefault { get; set; }
    public ThemeCapabilities Capabilities { get; set; }
}
