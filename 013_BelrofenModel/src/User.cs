/*
 * Models a user account with a lower-cased username and email, a full name, an optional source id,
 * authentication tags and a credentials reference. The copy constructor makes a new tag list but
 * reuses the tag and credentials objects. Equals compares the identifiers case-insensitively,
 * compares the other fields exactly, and checks the tag sequences last. GetHashCode mirrors this
 * with case-insensitive hashing for the same identifiers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class User : Entity<User, string>, IEquatable<User>
    {
        #region Common (Alphabetical)

        private string _username;

        private string _email;

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        #endregion Common (Alphabetical)

        public User() { }

        /// <summary>
        /// Credentials is assigned by reference, so both users share one credentials object.
        /// AuthTags gets a new list holding the same UserTag instances, and a null or empty source
        /// list leaves the copy's AuthTags null.
        /// </summary>
        public User(User other) : base(other)
        {
            SourceId = other.SourceId;
            Username = other.Username;
            Email = other.Email;
            FullName = other.FullName;
            Credentials = other.Credentials;
            RemainingAuthAttempts = other.RemainingAuthAttempts;
            CreationDate = other.CreationDate;
            ModifiedDate = other.ModifiedDate;
            if (other.AuthTags != null && other.AuthTags.Any())
            {
                AuthTags = new List<UserTag>(other.AuthTags);
            }
        }

        /// <summary>
        /// If synchronized from a 3rd-party data source, this value is the
        /// origin id of the item.
        /// </summary>
        public string SourceId { get; set; }

        public string Username
        {
            get => _username;
            // Values are stored lower-case, so later case-insensitive comparisons on Username and
            // Email see normalised data; null is kept as null.
            set => _username = value?.ToLowerInvariant();
        }

        public string Email
        {
            get => _email;
            set => _email = value?.ToLowerInvariant();
        }

        public string FullName { get; set; }

        /// <summary>
        /// Used to hold the initial number of auth attempts remaining
        /// after a pin is changed.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? RemainingAuthAttempts { get; set; }

        /// <summary>
        /// Holds the authentication tag numbers assigned to this user.
        /// </summary>
        public IList<UserTag> AuthTags { get; set; }

        /// <summary>
        /// Holds the authentication credentials assigned to this user.
        /// </summary>
        public CredentialsRefBase Credentials { get; set; }

        public bool Equals(User other)
        {
            if (!base.Equals(other))
                return false;

            // String.Compare with OrdinalIgnoreCase returns 0 for two nulls and nonzero for null
            // against a value, so a missing SourceId matches only another missing one.
            if (String.Compare(SourceId, other.SourceId, StringComparison.OrdinalIgnoreCase) == 0
                && String.Compare(Username, other.Username, StringComparison.OrdinalIgnoreCase) == 0
                && String.Compare(Email, other.Email, StringComparison.OrdinalIgnoreCase) == 0
                && FullName == other.FullName
                && RemainingAuthAttempts.Equals(other.RemainingAuthAttempts)
                && Credentials == other.Credentials)
            {
                // Reached only when every scalar field matches; the tag lists are checked last.
                return EqualityHelper.NullableSequenceEqual(AuthTags, other.AuthTags);
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as User);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(SourceId, StringComparer.OrdinalIgnoreCase);
            hash.Add(Username, StringComparer.OrdinalIgnoreCase);
            hash.Add(Email, StringComparer.OrdinalIgnoreCase);
            hash.Add(FullName);
            hash.Add(RemainingAuthAttempts);
            hash.Add(Credentials);
            // Null and empty AuthTags add nothing, so they hash the same; tags are added in list
            // order.
            if (AuthTags != null) foreach (var authTag in AuthTags) hash.Add(authTag);
            return hash.ToHashCode();
        }
    }
}
