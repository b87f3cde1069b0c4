using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

#nullable enable

namespace Belrofen.Reserva.Common
{
    /// <summary>
    /// Base result for connector actions; callers should test Succeeded rather than Code.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ConnectorActionResponse
    {
        public bool Succeeded { get; set; }

        /// <summary>
        /// Message is left out of the JSON when it is null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? Message { get; set; }

        /// <summary>
        /// http error code, not used to convey success/failure of call (use Succeeded for that)
        /// </summary>
        public int Code { get; set; }
    }

    /// <summary>
    /// ItemNullValueHandling is set on this type, and Message keeps its own null-skipping rule from
    /// the base class.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CreateBookingResponse:ConnectorActionResponse
    {
        public string? Uid { get; set; }
        
        public string? RoomId { get; set; }
    }
}
