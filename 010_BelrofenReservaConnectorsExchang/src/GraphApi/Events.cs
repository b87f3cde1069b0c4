/*
 * Wraps the Graph calendar calls on one room mailbox: reading its calendar view for a time window,
 * and creating, re-ending and deleting a booking. Every request that returns events carries Prefer
 * outlook.timezone="UTC", so times come back in UTC, and times sent are written as
 * DateTimeTimeZone values in UTC. Creating a booking and extending one ask Rooms.IsAvailable first
 * and throw ConflictBookingException on a clash. Only ListEvents turns failures into a response
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi
{
    /// <summary>
    /// The calendar calls on a room's mailbox: its bookings in a window, and creating, changing and
    /// deleting one. Times are sent and asked for in UTC.
    /// </summary>
    internal class Events
    {
        /// <summary>
        /// Asks Graph to return event times in UTC rather than in the mailbox's own zone.
        /// </summary>
        private const string PreferUtc = "outlook.timezone=\"UTC\"";
        /// <summary>
        /// Carries no offset, because DateTimeTimeZone.TimeZone names the zone separately.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffff";

        private readonly GraphServiceClient _client;

        public Events(GraphServiceClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Formats the value as given without checking its Kind; a time of 14:30 becomes
        /// "…T14:30:00.0000000" with zone UTC.
        /// </summary>
        private static DateTimeTimeZone Utc(DateTime utc) => new DateTimeTimeZone { DateTime = utc.ToString(DateTimeFormat), TimeZone = "UTC" };

        /// <summary>
        /// All bookings of the mailbox between start and end, following every page; a failure is
        /// returned in the response, not thrown.
        /// </summary>
        public async Task<EventsResponse> ListEvents(string mailbox, DateTime startUtc, DateTime endUtc, CancellationToken token)
        {
            try
            {
                var events = new List<Event>();
                var requestBuilder = _client.Users[mailbox].Calendar.CalendarView;
                var page = await GraphApiHelper.RunApiActionAsync(async () => await requestBuilder.GetAsync(rc =>
                {
                    // The Z suffix marks both window bounds as UTC.
                    rc.QueryParameters.StartDateTime = startUtc.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    rc.QueryParameters.EndDateTime = endUtc.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    rc.Headers.Add("Prefer", PreferUtc);
                }, token));
                // Follows OdataNextLink until Graph stops sending one, so a view of several pages
                // is read whole. A next link already carries the query, so later pages only need
                // the Prefer header again.
                while (page != null)
                {
                    events.AddRange(page.Value ?? new List<Event>());
                    page = page.OdataNextLink == null ? null
                        : await requestBuilder.WithUrl(page.OdataNextLink).GetAsync(rc => rc.Headers.Add("Prefer", PreferUtc), token);
                }

                return new EventsResponse { Events = events, Success = true };
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                return new EventsResponse { Success = false, Error = ex.Message, Exception = ex };
            }
        }

        /// <summary>
        /// Books the room's own calendar after checking that it is free for the whole time;
        /// throws ConflictBookingException when it is not.
        /// </summary>
        public async Task<Event> CreateEvent(Resource resource, DateTime startUtc, int durationMinutes, string subject, string organiserEmail,
            IEnumerable<Invitee> invitees, CancellationToken token)
        {
            // The room must be free for the whole span from startUtc to startUtc plus
            // durationMinutes.
            if (!await new Rooms(_client).IsAvailable(resource, startUtc, durationMinutes, token))
            {
                throw new ConflictBookingException($"{resource.Name} is not free at {startUtc:u}");
            }

            // The organiser's display name is taken from the invitee whose email matches, ignoring
            // case, and stays null when none matches. An empty organiserEmail leaves Organizer
            // unset.
            var ev = new Event
            {
                Subject = subject,
                Start = Utc(startUtc),
                End = Utc(startUtc.AddMinutes(durationMinutes)),
                Location = new Location { DisplayName = resource.Name },
                Attendees = invitees?.Select(i => new Attendee
                {
                    EmailAddress = new EmailAddress { Name = i.Name, Address = i.Email },
                    Type = i.IsRequired ? AttendeeType.Required : AttendeeType.Optional
                }).ToList(),
                Organizer = string.IsNullOrEmpty(organiserEmail) ? null : new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = organiserEmail,
                        Name = invitees?.FirstOrDefault(i => string.Equals(i.Email, organiserEmail, StringComparison.OrdinalIgnoreCase))?.Name
                    }
                }
            };
            // Posted to the room mailbox's own calendar, so the room holds the booking rather than
            // an organiser's calendar.
            return await GraphApiHelper.RunApiActionAsync(async () =>
                await _client.Users[resource.EmailAddress].Calendar.Events.PostAsync(ev, rc => rc.Headers.Add("Prefer", PreferUtc), token));
        }

        /// <summary>
        /// Moves the booking's end; a later end is first checked to be free.
        /// </summary>
        public async Task<Event> UpdateEventEndTime(Resource resource, string id, DateTime oldEndUtc, DateTime newEndUtc, CancellationToken token)
        {
            // Only the added span is checked. With an old end of 11:00 and a new end of 11:20:30,
            // 21 minutes are checked from 11:00, rounded up so the partial minute is covered. An
            // earlier or equal end skips the check.
            if (newEndUtc > oldEndUtc && !await new Rooms(_client).IsAvailable(resource, oldEndUtc, (int)Math.Ceiling((newEndUtc - oldEndUtc).TotalMinutes), token))
            {
                throw new ConflictBookingException($"{resource.Name} is not free until {newEndUtc:u}");
            }

            // The PATCH sends only End, so the event's other fields are left as they are.
            return await GraphApiHelper.RunApiActionAsync(async () =>
                await _client.Users[resource.EmailAddress].Calendar.Events[id].PatchAsync(new Event { End = Utc(newEndUtc) },
                    rc => rc.Headers.Add("Prefer", PreferUtc), token));
        }

        public async Task CancelEvent(string mailbox, string id, CancellationToken token)
        {
            // Removes the event from the room's calendar by its Graph id.
            await GraphApiHelper.RunApiActionAsync(async () => await _client.Users[mailbox].Calendar.Events[id].DeleteAsync(cancellationToken: token));
        }
    }
}
