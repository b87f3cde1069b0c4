/*
 * Models a device record. It holds persisted network, type, version and placement strings,
 * transient status timestamps and capability flags, and creation and modification times serialized
 * as cdate and mdate. GetMediaVersion parses a semantic version out of the Media string. Equals
 * compares the properties one by one with ordinal, case-sensitive string matches, and GetHashCode
 * adds the same set, so both leave Capabilities out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Semver;
using System;
using System.Collections.Generic;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Device : Entity<Device, string>, IEquatable<Device>
    {
        #region Persisted Properties

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        public string Type { get; set; }

        public string Version { get; set; }

        public string TimeZone { get; set; }

        public string UpTime { get; set; }

        public string Media { get; set; }

        public string RoomListId { get; set; }

        public string ResourceId { get; set; }

        #endregion Persisted Properties

        #region Transient Properties

        /// <summary>
        /// The time the device was logically started.
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// The last time the device's status was seen to be active.
        /// </summary>
        public DateTime? LastSeen { get; set; }

        /// <summary>
        /// The last time the device's status was seen prior to the last seen
        /// condition.
        /// </summary>
        public DateTime? PreviouslySeen { get; set; }

        public string UserAgent { get; set; }

        /// <summary>
        /// Not part of Equals or GetHashCode, so two devices that differ only in capabilities
        /// compare equal.
        /// </summary>
        public Dictionary<string, bool> Capabilities { get; set; }

        #endregion Transient Properties

        #region Common (Alphabetical)

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        #endregion Common (Alphabetical)

        /// <summary>
        /// Media is a capability made up of Apps and version number, this function
        /// extracts the properly formatted version number from it.
        /// </summary>
        public SemVersion GetMediaVersion()
        {
            // Null or empty Media yields null without splitting.
            if (!String.IsNullOrEmpty(Media))
            {
                // Only the segment after the first slash is parsed. For "Apps/1.4.0" the parts are
                // "Apps" and "1.4.0", and 1.4.0 is returned; "Apps/1.4.0/x" still parses "1.4.0"
                // and ignores the rest.
                var parts = Media.Split('/');
                // SemVersionStyles.Any lets the parser accept looser forms than strict semantic
                // versioning. A value with no slash, or a second segment that still fails to
                // parse, falls through to null.
                if (parts.Length > 1 && SemVersion.TryParse(parts[1], SemVersionStyles.Any, out var version))
                {
                    return version;
                }
            }
            return null;
        }

        /// <summary>
        /// Version and Media are compared as raw strings, not as parsed versions, so "1.0.0" and
        /// "v1.0.0" differ.
        /// </summary>
        public bool Equals(Device other)
        {
            return base.Equals(other)
                && IpAddress == other.IpAddress
                && MacAddress == other.MacAddress
                && Type == other.Type
                && TimeZone == other.TimeZone
                && Version == other.Version
                && UpTime == other.UpTime
                && StartTime == other.StartTime
                && LastSeen == other.LastSeen
                && PreviouslySeen == other.PreviouslySeen
                && UserAgent == other.UserAgent
                && Media == other.Media
                && RoomListId == other.RoomListId
                && ResourceId == other.ResourceId
                && CreationDate == other.CreationDate
                && ModifiedDate == other.ModifiedDate;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Device);
        }

        /// <summary>
        /// Capabilities is left out here as it is in Equals, which keeps equal devices hashing
        /// alike; adding fields in a different order from Equals does not affect that.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(IpAddress);
            hash.Add(MacAddress);
            hash.Add(Type);
            hash.Add(TimeZone);
            hash.Add(Version);
            hash.Add(UpTime);
            hash.Add(UserAgent);
            hash.Add(StartTime);
            hash.Add(LastSeen);
            hash.Add(PreviouslySeen);
            hash.Add(Media);
            hash.Add(RoomListId);
            hash.Add(ResourceId);
            hash.Add(CreationDate);
            hash.Add(ModifiedDate);
            return hash.ToHashCode();
        }
    }
}
