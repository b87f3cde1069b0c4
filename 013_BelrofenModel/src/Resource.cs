/*
 * Represents a resource record with a name, an optional alias, a contact address and tags, plus
 * the data source and connection it came from. DisplayName is derived from Name and Alias rather
 * than stored, and the copy constructor relies on that derivation. Equality compares every stored
 * property, and hashing adds each tag in list order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Resource : Entity<Resource, string>, IEquatable<Resource>
    {
        #region Common (Alphabetical)

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// If synchronized from a 3rd-party data source, this value is the
        /// origin id of the item.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SourceId { get; set; }

        /// <summary>
        /// If created from a connection, this value is the connection id
        /// it was created from.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ConnectionId { get; set; }

        #endregion Common (Alphabetical)

        public string Name { get; set; }

        public string Alias { get; set; }

        /// <summary>
        /// Reading prefers a non-empty Alias over Name. Writing stores an alias only when it
        /// differs from Name: with Name "Room A", setting "Board" sets Alias to "Board", and
        /// setting "Room A" clears Alias to null.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!String.IsNullOrEmpty(Alias))
                    return Alias;
                else
                    return Name;
            }
            set
            {
                if (value != Name)
                    Alias = value;
                else
                    Alias = null;
            }
        }

        public string Description { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new resource has non-null Tags unless null is assigned.
        /// </summary>
        public IList<string> Tags { get; set; } = new List<string>();

        public bool SyncResource { get; set; }

        public Resource() { }

        /// <summary>
        /// Name is copied before DisplayName so that the setter compares against the new Name. An
        /// alias that is empty or equal to the name therefore ends up null in the copy. Tags gets
        /// its own list so edits don't reach the source, and a null source list leaves the copy's
        /// empty list in place.
        /// </summary>
        public Resource(Resource other) : base(other)
        {
            Name = other.Name;
            DisplayName = other.DisplayName;
            Description = other.Description;
            ConnectionId = other.ConnectionId;
            SourceId = other.SourceId;
            EmailAddress = other.EmailAddress;
            if (other.Tags != null) Tags = new List<string>(other.Tags);
            SyncResource = other.SyncResource;
            CreationDate = other.CreationDate;
            ModifiedDate = other.ModifiedDate;
        }

        public bool Equals(Resource other)
        {
            if (!base.Equals(other))
                return false;

            return Name == other.Name
                && Alias == other.Alias
                && Description == other.Description
                && ConnectionId == other.ConnectionId
                && SourceId == other.SourceId
                && EmailAddress == other.EmailAddress
                && SyncResource == other.SyncResource
                && CreationDate == other.CreationDate
                && ModifiedDate == other.ModifiedDate
                && EqualityHelper.NullableSequenceEqual(Tags, other.Tags);
        }

        public override bool Equals(object other)
        {
            return Equals(other as Resource);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(Name);
            hash.Add(Alias);
            hash.Add(Description);
            hash.Add(ConnectionId);
            hash.Add(SourceId);
            hash.Add(EmailAddress);
            hash.Add(SyncResource);
            hash.Add(CreationDate);
            hash.Add(ModifiedDate);
            // Null and empty Tags add nothing, so they hash the same; tags are added in list
            // order.
            if (Tags != null) foreach(var tag in Tags) hash.Add(tag);
            return hash.ToHashCode();
        }
    }
}
