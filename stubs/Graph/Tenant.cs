// Stand-in for a Microsoft 365 tenant as Microsoft Graph shows it: one registered app, the room mailboxes and
// the events of each mailbox's calendar, all in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace GraphStandIn
{
    public class StandInRoom
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
    }

    public class StandInAttendee
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Type { get; set; } = "required";
    }

    public class StandInEvent
    {
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public string Subject { get; set; }
        public string BodyPreview { get; set; }
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public string Location { get; set; }
        public string OrganizerName { get; set; }
        public string OrganizerAddress { get; set; }
        public List<StandInAttendee> Attendees { get; set; } = new();
    }

    public class Tenant
    {
        private readonly ConcurrentDictionary<string, DateTime> _tokens = new();
        private readonly ConcurrentDictionary<string, List<StandInEvent>> _calendars = new(StringComparer.OrdinalIgnoreCase);

        public string TenantId { get; set; } = "standin-tenant";
        public string ClientId { get; set; } = "standin-app";
        public string ClientSecret { get; set; } = "standin-secret";
        public List<StandInRoom> Rooms { get; } = new();

        /// <summary>
        /// Most rooms sent in one page, whatever $top asks for.
        /// </summary>
        public int RoomPageSize { get; set; } = 100;

        /// <summary>
        /// Graph's default page size of a calendar view.
        /// </summary>
        public int EventPageSize { get; set; } = 10;

        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>
        /// A new access token for the app, or null when the tenant, app id or secret is wrong.
        /// </summary>
        public string IssueToken(string tenantId, string clientId, string clientSecret)
        {
            if (tenantId != TenantId || clientId != ClientId || clientSecret != ClientSecret)
            {
                return null;
            }
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            _tokens[token] = DateTime.UtcNow.Add(TokenLifetime);
            return token;
        }

        public bool IsValidToken(string token) =>
            token != null && _tokens.TryGetValue(token, out var expires) && expires > DateTime.UtcNow;

        /// <summary>
        /// The calendar of a room mailbox (created on first use), or null for an unknown mailbox.
        /// </summary>
        public List<StandInEvent> Calendar(string mailbox)
        {
            if (!Rooms.Any(r => string.Equals(r.EmailAddress, mailbox, StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }
            return _calendars.GetOrAdd(mailbox, _ => new List<StandInEvent>());
        }

        /// <summary>
        /// Events of the calendar that overlap [startUtc, endUtc), by start time.
        /// </summary>
        public List<StandInEvent> Between(List<StandInEvent> calendar, DateTime startUtc, DateTime endUtc)
        {
            lock (calendar)
            {
                return calendar.Where(e => e.StartUtc < endUtc && e.EndUtc > startUtc).OrderBy(e => e.StartUtc).ToList();
            }
        }
    }
}
