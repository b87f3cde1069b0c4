/*
 * Holds a named tag with a description and creation and modification times; names match regardless
 * of case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Tag : Entity<Tag, string>, IEquatable<Tag>
    {
        #region Common (Alphabetical)

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        #endregion Common (Alphabetical)

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Equals(Tag other)
        {
            // Name ignores case but Description is compared exactly, so "Lobby" and "LOBBY" match
            // only if their descriptions are identical.
            return base.Equals(other)
                && String.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                && Description == other.Description
                && CreationDate == other.CreationDate
                && ModifiedDate == other.ModifiedDate;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Tag);
        }

        public override int GetHashCode()
        {
            // Name is hashed with the same case-insensitive comparer that Equals uses, with null
            // giving 0, so "Lobby" and "LOBBY" hash alike.
            return HashCode.Combine(base.GetHashCode(), Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name), Description, CreationDate, ModifiedDate);
        }
    }
}
