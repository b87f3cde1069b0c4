using Belrofen.Model;

namespace Belrofen.Reserva.Model.Notifications
{
    /// <summary>
    /// This entity holds simplified information about an event (id, start and subject). 
    /// </summary>
    public class EventInfo : Entity<EventInfo, string>, IEquatable<EventInfo>
    {
        public string? EventSubject { get; set; }
        public DateTime? EventStart { get; set; }

        /// <summary>
        /// Event IANA time zone
        /// </summary>
        public string? TimeZone { get; set; }

        /// <summary>
        /// Equal only when the base entity and subject, start and time zone all match. A null start
        /// equals only another null start.
        /// </summary>
        public bool Equals(EventInfo? other)
        {
            return base.Equals(other) &&
                   EventSubject == other!.EventSubject &&
                   EventStart == other.EventStart &&
                   TimeZone == other.TimeZone;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as EventInfo);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(base.GetHashCode(), EventSubject, EventStart, TimeZone);
        }
    }
}
