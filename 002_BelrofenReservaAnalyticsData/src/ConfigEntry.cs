/*
 * A LiteDB document that holds, per customer id, a name, a creation time and last-modified times
 * for the entry, bookings, resource faults, rooms and groups. Equality and hashing compare all of
 * these plus the base Entity.
 */
using System;
using LiteDB;
using Belrofen.Model;

namespace Belrofen.Reserva.Analytics.Data
{
    public class ConfigEntry : Entity<ConfigEntry>, IEquatable<ConfigEntry>
    {
        /// <summary>
        /// BsonId makes the customer id the document key, so a collection holds at most one entry
        /// per customer id.
        /// </summary>
        [BsonId]
        public string CustomerId { get; set; }

        public string Name { get; set; }

        public DateTime LastModified { get; set; }

        public DateTime BookingsLastModified { get; set; }

        public DateTime ResourceFaultsLastModified { get; set; }

        public DateTime RoomsLastModified { get; set; }

        public DateTime GroupsLastModified { get; set; }

        /// <summary>
        /// Holds the UTC time of construction unless it is assigned.
        /// </summary>
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        #region Object

        public bool Equals(ConfigEntry other)
        {
            // DateTime == compares ticks only, so a UTC value and a local value with equal ticks
            // count as equal here.
            return
                base.Equals(other) &&
                CustomerId == other.CustomerId &&
                Name == other.Name &&
                LastModified == other.LastModified &&
                BookingsLastModified == other.BookingsLastModified &&
                ResourceFaultsLastModified == other.ResourceFaultsLastModified &&
                RoomsLastModified == other.RoomsLastModified &&
                GroupsLastModified == other.GroupsLastModified &&
                CreationDate == other.CreationDate;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ConfigEntry);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // Covers the same members as Equals, so equal entries give equal hashes.
            hashCode.Add(base.GetHashCode());
            hashCode.Add(CustomerId);
            hashCode.Add(Name);
            hashCode.Add(LastModified);
            hashCode.Add(BookingsLastModified);
            hashCode.Add(ResourceFaultsLastModified);
            hashCode.Add(RoomsLastModified);
            hashCode.Add(GroupsLastModified);
            hashCode.Add(CreationDate);
            return hashCode.ToHashCode();
        }

        #endregion
    }
}
