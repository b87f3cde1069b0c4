using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Events.Data
{
    /// <summary>
    /// Matches events by Uid only, so a stored event and its replacement count as the same event.
    /// </summary>
    internal class EventDetailIdComparer : IEqualityComparer<EventDetail>
    {
        public bool Equals(EventDetail x, EventDetail y) => x?.Uid == y?.Uid;

        public int GetHashCode(EventDetail obj) => obj?.Uid?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// Matches an event with the same Uid whose content differs, so Intersect of a new state with
    /// an old one gives the updated events.
    /// </summary>
    internal class EventDetailChangedComparer : IEqualityComparer<EventDetail>
    {
        public bool Equals(EventDetail x, EventDetail y) => x?.Uid == y?.Uid && !object.Equals(x, y);

        public int GetHashCode(EventDetail obj) => obj?.Uid?.GetHashCode() ?? 0;
    }
}
