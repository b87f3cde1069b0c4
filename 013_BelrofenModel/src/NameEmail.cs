/*
 * Pairs a display name with an email address that is stored lower-cased. Equality ignores case and
 * treats null like an empty string for both parts.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Belrofen.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class NameEmail : Entity<NameEmail>, IEquatable<NameEmail>
    {
        private string _email;

        public NameEmail()
        {}

        /// <summary>
        /// Copies Name and Email through their setters; other must not be null.
        /// </summary>
        public NameEmail(NameEmail other)
        {
            Name = other.Name;
            Email = other.Email;
        }

        public string Name { get; set; }

        public string Email
        {
            get => _email;
            // A value set in mixed case is read back entirely lower-case, and null stays null.
            set => _email = value?.ToLowerInvariant();
        }

        public bool Equals(NameEmail other)
        {
            if (base.Equals(other))
            {
                // Null and empty names match each other here, and names that differ only in case
                // are equal.
                if (String.Equals(Name ?? "", other.Name ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    return String.Equals(Email ?? "", other.Email ?? "", StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NameEmail);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(Name, StringComparer.OrdinalIgnoreCase);
            hash.Add(Email, StringComparer.OrdinalIgnoreCase);
            return hash.ToHashCode();
        }
    }
}
