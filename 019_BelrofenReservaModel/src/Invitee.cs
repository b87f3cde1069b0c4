using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;
using System;

namespace Belrofen.Reserva.Model
{
    /// <summary>
    /// An attendee on a booking. Two invitees with the same NameEmail content still differ when
    /// IsRequired differs.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Invitee : NameEmail, IEquatable<Invitee>
    {
        /// <summary>
        /// Determines if the invitee is required to attend the meeting for the meeting to occur.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Determines if objects are same object or have same content.
        /// </summary>
        public bool Equals(Invitee? other)
        {
            // The null-conditional keeps a null argument from throwing here. The result for null
            // then rests on base.Equals.
            return base.Equals(other) && IsRequired == other?.IsRequired;
        }

        /// <summary>
        /// Determines if objects are same object or have same content.
        /// </summary>
        public override bool Equals(object? obj) => Equals(obj as Invitee);

        /// <summary>
        /// Calculates hash of member properties for equality check.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(IsRequired);
            return hash.ToHashCode();
        }
    }
}
