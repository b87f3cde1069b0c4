/*
 * Json.NET writes the values as camelCase strings, so Start becomes start.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Belrofen.Reserva.Model.MediaThemes;

[JsonConverter(typeof(StringEnumConverter), true)]
public enum Position
{
    Start,
    End
}
