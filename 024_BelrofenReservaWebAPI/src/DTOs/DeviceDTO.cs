/*
 * Describes a registered device: network addresses, type, software version, room assignment,
 * timing and a capability map. BasicType derives a coarse category from the free-form Type string
 * each time it is read.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class DeviceDTO
    {
        public string Id { get; set; }

        /// <summary>
        /// Both dates default to the time of construction, so JSON that lacks cdate or mdate keeps
        /// that time instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Get-only, so it is written to JSON but ignored when reading. It lowercases Type first,
        /// and a null Type passes null through, which gives "Other".
        /// </summary>
        public string BasicType { get { return BasicTypeFromType(Type?.ToLower()); } }

        /// <summary>
        /// Checks the prefixes in a fixed order and returns the first match. For example,
        /// "Reserva-Edge 2" becomes "reserva-edge 2" and yields "Edge", while "tablet" or an empty
        /// string yields "Other".
        /// </summary>
        private static string BasicTypeFromType(string deviceType)
        {
            if (!string.IsNullOrEmpty(deviceType))
            {
                if (deviceType.StartsWith("ntb"))
                {
                    return "NTB";
                }
                if (deviceType.StartsWith("reserva-edge"))
                {
                    return "Edge";
                }
                if (deviceType.StartsWith("android"))
                {
                    return "Android";
                }
                if (deviceType.StartsWith("soc"))
                {
                    return "SOC";
                }
                if (deviceType.StartsWith("browser"))
                {
                    return "Browser";
                }
                if (deviceType.StartsWith("simulator"))
                {
                    return "Simulator";
                }
            }
            return "Other";
        }

        public string Version { get; set; }

        public string TimeZone { get; set; }

        public string UpTime { get; set; }

        public string Media { get; set; }

        public string RoomListId { get; set; }

        public string ResourceId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime LastSeen { get; set; }

        public DateTime PreviouslySeen { get; set; }

        public DeviceStatus Status { get; set; }

        public string UserAgent { get; set; }

        public Dictionary<string, bool> Capabilities { get; set; }
    }
}
