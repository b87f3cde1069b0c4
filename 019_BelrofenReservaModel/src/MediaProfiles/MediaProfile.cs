/*
 * Defines a named media settings profile that is serialized to JSON with camel-case names and can
 * be assigned to groups and tags. Equality and hashing combine the base entity's equality with the
 * profile's name, description, settings and both timestamps.
 */
using Newtonsoft.Json;
using Belrofen.Model;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.Model.MediaProfiles
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class MediaProfile : Entity<MediaProfile, string>, IEquatable<MediaProfile>, ITagAssignedItem, IGroupAssignedItem
    {
        public string Name { get; set; } = "Default";

        public string? Description { get; set; }

        public MediaSettings Settings { get; set; } = new MediaSettings();

        public IList<Group>? Groups { get; set; }
        public IList<Tag>? Tags { get; set; }

        /// <summary>
        /// Explicit short JSON names replace the camel-case names for both timestamps.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        public bool IsDefault { get; set; }

        public bool Equals(MediaProfile? other)
        {
            // Groups, Tags and IsDefault are not compared, so profiles differing only in those are
            // equal.
            return base.Equals(other) &&
                    Name == other!.Name &&
                    Description == other.Description &&
                    Settings == other.Settings &&
                    CreationDate == other.CreationDate &&
                    ModifiedDate == other.ModifiedDate;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as MediaProfile);
        }

        public override int GetHashCode()
        {
            // Hashes the same members that Equals compares, so equal profiles hash alike.
            return HashCode.Combine(base.GetHashCode(), Name, Description, Settings, CreationDate, ModifiedDate);
        }
    }
}
