/*
 * A named tag with an id and a description.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TagDTO
    {
        public string Id { get; set; }
        /// <summary>
        /// Both dates default to construction time, so a tag built in code or read without cdate or
        /// mdate carries the current UTC time.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
