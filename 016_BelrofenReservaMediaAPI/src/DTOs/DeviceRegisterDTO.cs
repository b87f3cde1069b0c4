/*
 * Request body for registering a device, carrying only its MAC address.
 */
using Newtonsoft.Json;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class DeviceRegisterDTO
    {
        public string MacAddress { get; set; }
    }
}
