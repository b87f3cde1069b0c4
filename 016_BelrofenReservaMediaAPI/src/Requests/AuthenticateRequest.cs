/*
 * Holds sign-in credentials read from camelCase JSON; UsersService looks the user up by Email
 * first and falls back to Username when Email is empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.MediaAPI.Requests
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AuthenticateRequest
    {
        public string Username { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }
    }
}
