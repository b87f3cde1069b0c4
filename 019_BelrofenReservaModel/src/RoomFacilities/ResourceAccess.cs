/*
 * Access levels run from None to ReadWrite and are serialized as enum names, not numbers.
 */
using Newtonsoft.Json;

namespace Belrofen.Reserva.Model.RoomFacilities;

[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
public enum ResourceAccess
{
    None,
    FreeBusyOnly,
    ReadOnly,
    ReadWrite
}
