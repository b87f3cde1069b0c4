/*
 * Holds an image's maximum width and height and its background colour, serialized under snake_case
 * JSON names.
 */
using Newtonsoft.Json;

namespace Belrofen.Reserva.Model.MediaThemes;

public class ImageRequirements
{
    [JsonProperty("max_width")]
    public int MaxWidth { get; set; }
    [JsonProperty("max_height")]
    public int MaxHeight { get; set; }
    [JsonProperty("background_colour")]
    public string BackgroundColour { get; set; }
}
