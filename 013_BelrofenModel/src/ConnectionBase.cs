/*
 * Describes a configured data-source connection that is serialized to camel-case JSON with a fixed
 * property order, validated through data annotations, and labelled for the UI through field
 * descriptions. An instance created as ConnectionBase itself reports ConnectorLoaded and Enabled
 * as false; only subclass instances can report them true. Equality and hashing cover the same set
 * of properties, so equal connections always produce equal hash codes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ConnectionBase
        : Entity<ConnectionBase>, IEquatable<ConnectionBase>
    {
        /// <summary>
        /// Raw value written by the Enabled setter; the getter reports it only for subclass
        /// instances.
        /// </summary>
        private bool _enabled;

        #region Persisted Properties

        /// <summary>
        /// Id column will be the unique identifier of the item.
        /// </summary>
        [IgnoreField]
        [JsonProperty(Order = 1)]
        public string Id { get; set; }

        [IgnoreField]
        [JsonProperty(Order = 2)]
        public virtual string ConnectionType { get; set; } = "Unknown";

        [IgnoreField]
        [JsonProperty(Order = 3)]
        public virtual Guid ConnectionTypeGuid { get; set; }

        /// <summary>
        /// True only when the runtime type derives from ConnectionBase, so a plain ConnectionBase
        /// instance always reads false.
        /// </summary>
        [IgnoreField]
        [JsonProperty(Order = 4)]
        public bool ConnectorLoaded => GetType().IsSubclassOf(typeof(ConnectionBase));

        [IgnoreField]
        [JsonProperty(Order = 5)]
        public virtual bool IsLicensed => false;

        [FieldDescription("Connection name")]
        [Required]
        [StringLength(255)]
        [JsonProperty(Order = 6)]
        public string Name { get; set; }

        [FieldDescription("Connection description")]
        [StringLength(255)]
        [JsonProperty(Order = 7)]
        public string Description { get; set; }

        /// <summary>
        /// Setting true on a plain ConnectionBase is stored but read back as false, so such an
        /// instance can never report itself enabled; on a subclass the stored value passes through
        /// unchanged.
        /// </summary>
        [FieldDescription("If true, connection is enabled for use")]
        [JsonProperty(Order = 8)]
        public bool Enabled { get => GetType().IsSubclassOf(typeof(ConnectionBase)) && _enabled; set => _enabled = value; }

        [FieldDescription("Resources to be synced with data source if applicable")]
        [JsonProperty(Order = 9)]
        public ResourcesToSync SyncResources { get; set; }

        /// <summary>
        /// Seconds from 5 up to 86400, which is one day; null passes Range validation, so leaving
        /// the interval unset is allowed.
        /// </summary>
        [FieldDescription("Connection polling interval (seconds)")]
        [Range(5, 86400)]
        public virtual int? PollingInterval { get; set; }

        [FieldDescription("Resource sync interval (TimeSpane)")]
        public virtual TimeSpan? ResourceSyncInterval { get; set; }

        #endregion Persisted Properties

        #region Common (Alphabetical)

        [JsonProperty("cdate")]
        [IgnoreField]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        [IgnoreField]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        #endregion Common (Alphabetical)

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ConnectionBase);
        }

        /// <summary>
        /// Enabled is compared through its getter, so a base instance and a subclass instance whose
        /// stored flags are both true are unequal.
        /// </summary>
        public bool Equals(ConnectionBase other)
        {
            return base.Equals(other)
                && ConnectionType == other.ConnectionType
                && ConnectionTypeGuid == other.ConnectionTypeGuid
                && Id == other.Id
                && Name == other.Name
                && Description == other.Description
                && Enabled == other.Enabled
                && SyncResources == other.SyncResources
                && PollingInterval == other.PollingInterval
                && ResourceSyncInterval == other.ResourceSyncInterval
                && CreationDate == other.CreationDate
                && ModifiedDate == other.ModifiedDate;
        }

        /// <summary>
        /// Adds the same properties that Equals compares, so connections that compare equal also
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(ConnectionType);
            hash.Add(ConnectionTypeGuid);
            hash.Add(Id);
            hash.Add(Name);
            hash.Add(Description);
            hash.Add(Enabled);
            hash.Add(SyncResources);
            hash.Add(PollingInterval);
            hash.Add(ResourceSyncInterval);
            hash.Add(CreationDate);
            hash.Add(ModifiedDate);
            return hash.ToHashCode();
        }
    }
}
