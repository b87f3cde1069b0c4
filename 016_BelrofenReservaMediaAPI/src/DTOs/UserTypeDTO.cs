/*
 * Lists user types. Newtonsoft writes each value as a string taken from its EnumMember value, so
 * Endpoint is serialized as "standard".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using Belrofen.Common;
using Belrofen.Model;


namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonConverter(typeof(StringEnumConverter), true)]
    public enum UserTypeDTO
    {
        /// <summary>
        /// Normal endpoint
        /// </summary>
        [EnumMember(Value = "standard")]
        Endpoint,
    }
}
