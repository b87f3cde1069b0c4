/*
 * An authentication tag of a user as the API sends it. AutoMapper fills it from UserTag and
 * formats the tag ID.
 */
using Newtonsoft.Json;
using System;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class UserAuthTagDTO
    {
        [JsonProperty("id")]
        public string TagId { get; set; }
        public string UserId { get; set; }
        public string TagTypeInternal { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Defaults to MIFARE Classic when a new DTO is created or the JSON leaves out type.
        /// </summary>
        [JsonProperty("type")]
        public string TagType { get; set; } = "MIFARE Classic";
    }
}
