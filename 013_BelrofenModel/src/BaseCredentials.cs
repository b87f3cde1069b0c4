using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Belrofen.Model
{
    /// <summary>
    /// Base of all stored credentials. The concrete kinds (user, key) live in Belrofen.Common.Credentials
    /// and are stored together in one collection.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public abstract class BaseCredentials : Entity<BaseCredentials, string>
    {
        protected BaseCredentials()
        { }

        protected BaseCredentials(BaseCredentials other) : base(other)
        {
            Context = other.Context;
            CreationDate = other.CreationDate;
            ModifiedDate = other.ModifiedDate;
            if (other.Roles != null) Roles = new List<string>(other.Roles);
        }

        /// <summary>
        /// What the credentials belong to (e.g. a connection or the mail server).
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Roles assigned to the credentials (kept by older releases).
        /// </summary>
        public IList<string> Roles { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Keeps the secrets of the stored credentials where these carry none.
        /// </summary>
        public abstract void MergeSecrets(BaseCredentials existing);
    }
}
