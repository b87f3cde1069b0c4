/*
 * JSON body that extends the event named by the inherited Uid by Duration and names the acting
 * User.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

#nullable enable

namespace Belrofen.Reserva.Common
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ExtendBookingRequest: BaseEventRequest
    {
        public int Duration { get; set; }
        public string? User { get; set; }
    }
}
