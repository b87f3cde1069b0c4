// Stand-in for a Resource Scheduler server's own data: its resources and their reservations, held in memory.
namespace ResourceSchedulerStandIn
{
    public class StandInResource
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string EmailAddress { get; set; }
        public bool IsCombo { get; set; }
    }

    public class StandInAttendee
    {
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
    }

    public class StandInReservation
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public bool IsPrivate { get; set; }
        public string CreatedForUserName { get; set; }
        public string CreatedForUserEmail { get; set; }
        public string BookingSource { get; set; }
        public List<StandInAttendee> Attendees { get; set; } = new();
        /// <summary>
        /// Local wall-clock start "yyyy-MM-dd HH:mm:ss" in TimeZoneId, as the client sent it; StartUtc is that instant.
        /// </summary>
        public string Start { get; set; }
        public DateTime StartUtc { get; set; }
        public long Duration { get; set; }
        public string TimeZoneId { get; set; }
        public List<int> ResourceIds { get; set; } = new();
        public DateTime EndUtc => StartUtc.AddTicks(Duration);
    }

    public record BrokenRule(string Property, string Description, string RuleName);

    /// <summary>
    /// Resources are fixed at start; reservations are created, changed and deleted through the
    /// service, and a reservation may not overlap another one of the same resource.
    /// </summary>
    public class Scheduler
    {
        private readonly object _lock = new();
        private readonly Dictionary<int, StandInReservation> _reservations = new();
        private int _lastId;

        public Scheduler(IEnumerable<StandInResource> resources)
        {
            Resources = resources.ToList();
        }

        public IReadOnlyList<StandInResource> Resources { get; }

        public StandInResource FindResource(int id) => Resources.FirstOrDefault(r => r.Id == id);

        public IEnumerable<StandInResource> FindResources(string description) =>
            Resources.Where(r => string.IsNullOrEmpty(description) || (r.Description ?? "").Contains(description, StringComparison.OrdinalIgnoreCase));

        public IList<StandInReservation> ListByResource(int resourceId, DateTime startUtc, DateTime endUtc)
        {
            lock (_lock)
            {
                return _reservations.Values
                    .Where(r => r.ResourceIds.Contains(resourceId) && r.StartUtc < endUtc && r.EndUtc > startUtc)
                    .OrderBy(r => r.StartUtc)
                    .ToList();
            }
        }

        public StandInReservation Get(int id)
        {
            lock (_lock)
            {
                return _reservations.GetValueOrDefault(id);
            }
        }

        public List<BrokenRule> Assign(StandInReservation reservation, int resourceId)
        {
            if (FindResource(resourceId) == null)
            {
                return new List<BrokenRule> { new("ResourceId", $"Resource {resourceId} does not exist", "ResourceExists") };
            }
            if (!reservation.ResourceIds.Contains(resourceId))
            {
                reservation.ResourceIds.Add(resourceId);
            }
            return new List<BrokenRule>();
        }

        /// <summary>
        /// Stores a new reservation (Id 0, which gets the next id) or replaces an existing one,
        /// unless a rule is broken.
        /// </summary>
        public List<BrokenRule> Submit(StandInReservation reservation)
        {
            var rules = new List<BrokenRule>();
            if (reservation.Duration <= 0)
            {
                rules.Add(new("Duration", "Duration must be greater than zero", "DurationRequired"));
            }
            if (reservation.ResourceIds.Count == 0)
            {
                rules.Add(new("Resources", "No resource is assigned", "ResourceRequired"));
            }

            lock (_lock)
            {
                if (reservation.Id != 0 && !_reservations.ContainsKey(reservation.Id))
                {
                    rules.Add(new("Id", $"Reservation {reservation.Id} does not exist", "ReservationExists"));
                }
                foreach (var resourceId in reservation.ResourceIds)
                {
                    var clash = _reservations.Values.FirstOrDefault(r => r.Id != reservation.Id && r.ResourceIds.Contains(resourceId)
                                                                         && r.StartUtc < reservation.EndUtc && r.EndUtc > reservation.StartUtc);
                    if (clash != null)
                    {
                        rules.Add(new("IsAvailable", $"Resource {resourceId} is booked by reservation {clash.Id} at that time", "ResourceAvailable"));
                    }
                }
                if (rules.Count > 0)
                {
                    return rules;
                }

                if (reservation.Id == 0)
                {
                    reservation.Id = ++_lastId;
                }
                _reservations[reservation.Id] = reservation;
            }
            return rules;
        }

        public bool Delete(int id)
        {
            lock (_lock)
            {
                return _reservations.Remove(id);
            }
        }
    }
}
