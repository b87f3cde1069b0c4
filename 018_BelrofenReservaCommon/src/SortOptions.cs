/*
 * Defines four sort orders; the later names are aliases that share those same values.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Belrofen.Reserva.Common;

/// <summary>
/// Serialized as camel-case strings rather than numbers.
/// </summary>
[JsonConverter(typeof(StringEnumConverter), true)]
public enum SortOptions
{
    AZ,
    ZA,
    MostRecent,
    LeastRecent,
    None = AZ,
    Name = AZ,
    Order = AZ,
    Descending = ZA,
    ModifiedDesc = MostRecent,
    ModifiedAsc = LeastRecent,
}
