/*
 * Defines the JSON for a room list: its id, name, last query state and a settings block whose
 * Rooms carry the room details.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Reserva.MediaAPI.DTOs;

namespace Belrofen.Reserva.MediaAPI.Responses.v1
{
    /// <summary>
    /// Every member except Rooms is obsolete; Locale and Resources are left out when null.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class RoomListSettings
    {
        [JsonProperty("show_setting_action")]
        [Obsolete]
        public bool ShowSettingsAction { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public string Locale { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public IEnumerable<string> Resources { get; set; }

        public IEnumerable<ResourceDTO> Rooms { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class RoomListsResponse
    {
        public string Id { get; set; }

        public string Name { get; set; }

        [JsonProperty("query_source")]
        public string QuerySource { get; set; }

        /// <summary>
        /// Serialized under the key license_failed, so the JSON key and the property name differ in
        /// spelling.
        /// </summary>
        [JsonProperty("license_failed")]
        public bool LicenceFailed { get; set; }

        [JsonProperty("last_update")]
        public DateTime LastUpdate { get; set; }

        [JsonProperty("last_result")]
        public bool LastResult { get; set; }

        [JsonProperty("last_status")]
        public string LastStatus { get; set; }

        public RoomListSettings Settings { get; set; }

        /// <summary>
        /// Starts as "default" unless a caller assigns another value.
        /// </summary>
        public string Api { get; set; } = "default";
    }
}
