/*
 * Links a tag identifier and a tag type to a user, with an optional alternate tag type name for an
 * external system. The tag type defaults to a fixed string until it is set. Equals and GetHashCode
 * compare only the four string properties, all ignoring case, on top of the base comparison.
 * Creation and modification times are copied by the copy constructor but play no part in equality.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UserTag : Entity<UserTag, string>, IEquatable<UserTag>
    {
        #region Common (Alphabetical)

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        #endregion Common (Alphabetical)

        public UserTag()
        { }

        /// <summary>
        /// Copies each property, including the times, onto a new instance built through
        /// base(other).
        /// </summary>
        public UserTag(UserTag other) : base(other)
        {
            TagId = other.TagId;
            UserId = other.UserId;
            TagType = other.TagType;
            TagTypeInternal = other.TagTypeInternal;
            CreationDate = other.CreationDate;
            ModifiedDate = other.ModifiedDate;
        }

        public string TagId { get; set; }

        public string UserId { get; set; }

        public string TagType { get; set; } = "MIFARE Classic";

        /// <summary>
        /// Some tag type names are specific to an external control system.
        /// This holds the corresponding tag type name used when calling
        /// that system's REST API.
        /// </summary>
        public string TagTypeInternal { get; set; }

        public bool Equals(UserTag other)
        {
            // Case is ignored for every field, so tag ids "ab12" and "AB12" are equal; two nulls
            // also compare equal.
            return
                base.Equals(other)
                && (String.Compare(TagId, other.TagId, StringComparison.OrdinalIgnoreCase) == 0)
                && (String.Compare(UserId, other.UserId, StringComparison.OrdinalIgnoreCase) == 0)
                && (String.Compare(TagType, other.TagType, StringComparison.OrdinalIgnoreCase) == 0)
                && (String.Compare(TagTypeInternal, other.TagTypeInternal, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UserTag);
        }

        public override int GetHashCode()
        {
            HashCode hash = new HashCode();
            hash.Add(base.GetHashCode());
            // Each string is hashed with the same case-insensitive comparer used in Equals, so
            // tags that are equal there also hash alike.
            hash.Add(TagId, StringComparer.OrdinalIgnoreCase);
            hash.Add(UserId, StringComparer.OrdinalIgnoreCase);
            hash.Add(TagType, StringComparer.OrdinalIgnoreCase);
            hash.Add(TagTypeInternal, StringComparer.OrdinalIgnoreCase);
            return hash.ToHashCode();
        }
    }
}
