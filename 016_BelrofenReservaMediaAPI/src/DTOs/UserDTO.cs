/*
 * Defines a Newtonsoft-serialized user record with camel-cased member names and nulls set to be
 * skipped; the dates serialize as cdate and mdate.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonObject(
        NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy),
        ItemNullValueHandling = NullValueHandling.Ignore
    )]
    public class UserDTO
    {
        public string? Id { get; set; }
        public string? SourceId { get; set; }
        public string? Email { get; set; }
        public string? Name { get; set; }
        public UserTypeDTO? Type { get; set; }
        public IEnumerable<UserAuthTagDTO>? Tags { get; set; }
        /// <summary>
        /// Recomputed from Tags on each read, so it is null whenever Tags is null and cannot be set
        /// on its own; as a public getter it is serialized as well.
        /// </summary>
        public IEnumerable<string?>? TagIds => Tags?.Select(t=>t.TagId);
        [JsonProperty("cdate")]
        public System.DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public System.DateTime ModifiedDate { get; set; }
    }
}
