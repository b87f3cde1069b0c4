/*
 * Shared base of RoomDTO and GroupDTO, holding identity, names, email address, tags, a sync flag,
 * the owning connection id and dates.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ResourceDTO
    {
        /// <summary>
        /// Json.NET sorts properties by Order and treats a missing Order as -1. These six values
        /// count up from int.MinValue, so they are written first, ahead even of the properties that
        /// RoomDTO and GroupDTO add.
        /// </summary>
        [JsonProperty(Order = int.MinValue)]
        public string Id { get; set; }

        [JsonProperty(Order = int.MinValue + 1)]
        public string SourceId { get; set; }

        [JsonProperty(Order = int.MinValue + 2)]
        public string Name { get; set; }

        [JsonProperty(Order = int.MinValue + 3)]
        public string DisplayName { get; set; }

        [JsonProperty(Order = int.MinValue + 4)]
        public string Description { get; set; }

        [JsonProperty(Order = int.MinValue + 5)]
        public string EmailAddress { get; set; }

        public IList<string> Tags { get; set; }

        public bool SyncResource { get; set; }

        public string ConnectionId { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
    }
}
