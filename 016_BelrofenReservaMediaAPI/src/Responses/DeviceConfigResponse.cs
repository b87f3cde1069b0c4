/*
 * Bundles a device and its room for a client and stamps the result with a checksum computed from
 * the object's own JSON form.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using Belrofen.Reserva.MediaAPI.DTOs;

namespace Belrofen.Reserva.MediaAPI.Responses
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class DeviceConfigResponse
    {
        public DeviceDTO Device { get; set; }

        public ResourceDTO Room { get; set; }

        public string Checksum { get; set; }

        public void GenerateChecksum()
        {
            // Clearing the old value first keeps an earlier checksum out of the object being
            // hashed.
            Checksum = null;
            Checksum = JsonUtils.GenerateChecksum(this);
        }
    }
}
