/*
 * Abstract base for a credentials reference. Each subclass supplies CreateDefault to build a
 * BaseCredentials instance, and equality and hashing defer entirely to the Entity base, so
 * subclass fields play no part in comparisons.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public abstract class CredentialsRefBase : Entity<CredentialsRefBase, string>, IEquatable<CredentialsRefBase>
    {
        public abstract BaseCredentials CreateDefault();

        public override bool Equals(object obj)
        {
            return Equals(obj as CredentialsRefBase);
        }

        public bool Equals(CredentialsRefBase other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // Combine with a single value still re-mixes the base hash instead of returning it
            // unchanged.
            return HashCode.Combine(base.GetHashCode());
        }
    }
}
