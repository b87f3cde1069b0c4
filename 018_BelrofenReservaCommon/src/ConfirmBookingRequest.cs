/*
 * JSON body that confirms the event named by the inherited Uid and names the acting User, in camel
 * case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

#nullable enable

namespace Belrofen.Reserva.Common
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ConfirmBookingRequest:BaseEventRequest
    {
        public string? User { get; set; }
    }
}
