/*
 * Result of creating a user: the new Id, whether an email server is active, and a temporary
 * password string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CreatedUserDTO
    {
        public string Id { get; set; }

        public bool EmailServerActive { get; set; }

        public string TempPassword { get; set; }
    }
}
