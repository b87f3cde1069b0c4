/*
 * Holds what a player device reports about itself in its request headers. PlayerDeviceMiddleware
 * builds one per request, stores it in the request items and passes it to DevicesService for an
 * upsert. AutoMapper maps it to and from the Device model.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class DeviceDTO
    {
        public string Id { get; set; }

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        public string Type { get; set; }

        public string Version { get; set; }

        public string TimeZone { get; set; }

        public string UpTime { get; set; }

        public string Media { get; set; }

        public string RoomListId { get; set; }

        public string ResourceId { get; set; }

        public string AuthHash { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime LastSeen { get; set; }

        public DateTime PreviouslySeen { get; set; }

        public string UserAgent { get; set; }

        public Dictionary<string, bool> Capabilities { get; set; }

        /// <summary>
        /// Both dates default to the moment the object is created, in UTC. A DTO built from headers
        /// therefore carries the request time unless a value is set.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;
    }
}
