/*
 * Adds a tag id and type to the sign-in credentials, so one request body both authenticates a user
 * and names the tag to link.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.MediaAPI.Requests
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class LinkTagRequest : AuthenticateRequest
    {
        public string TagId { get; set; }

        public string TagType { get; set; }
    }
}
