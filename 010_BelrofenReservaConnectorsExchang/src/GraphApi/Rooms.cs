/*
 * Lists room resources from Microsoft Graph and checks a room's calendar for free time. GetRooms
 * streams rooms page by page from the places endpoint. IsAvailable calls the getSchedule action
 * for one mailbox and tests its busy items against the requested window. Both use the
 * GraphServiceClient given to the constructor and send their first request through GraphApiHelper,
 * so sign-in failures become unauthorised-action errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.Calendar.GetSchedule;
using Belrofen.Model;

namespace Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi
{
    internal class Rooms
    {
        private readonly GraphServiceClient _client;

        public Rooms(GraphServiceClient client)
        { 
            _client = client;
        }

        /// <summary>
        /// Follows OdataNextLink until it is null. The large Top value keeps the number of page
        /// requests low.
        /// </summary>
        public async IAsyncEnumerable<Room> GetRooms([EnumeratorCancellation] CancellationToken token = default)
        {
            var requestBuilder = _client.Places.GraphRoom;
            RoomCollectionResponse page = await GraphApiHelper.RunApiActionAsync(async () => { return await requestBuilder.GetAsync(rc => rc.QueryParameters.Top = 99999, token); });
            bool done = false;

            while (!done)
            {
                foreach (var room in page.Value)
                {
                    // Cancellation is checked for every room, not only when a page is fetched.
                    token.ThrowIfCancellationRequested();
                    yield return room;
                }

                if (page.OdataNextLink != null)
                {
                    // The next-link URL replaces the builder's URL, and Top is not sent again.
                    page = await requestBuilder.WithUrl(page.OdataNextLink).GetAsync(cancellationToken: token);
                }
                else
                {
                    done = true;
                }
            }
        }

        public async Task<bool> IsAvailable(Resource resource, DateTime startTimeUtc, int durationMinutes, CancellationToken token)
        {
            // With durationMinutes of 30 and a start of 10:00, the window ends at 10:30.
            var endTimeUtc = startTimeUtc.AddMinutes(durationMinutes);
            // The request names the resource as its only schedule and sets the interval to the
            // whole duration. The reply is then matched back to the address, ignoring case.
            var scheduleInfo = (await GraphApiHelper.RunApiActionAsync(async () =>
                {
                    // K writes "Z" only for DateTimeKind.Utc values.
                    return (await _client.Users[resource.EmailAddress].Calendar.GetSchedule.PostAsGetSchedulePostResponseAsync(
                            new GetSchedulePostRequestBody
                            {
                                Schedules = new List<string> { resource.EmailAddress },
                                EndTime = new DateTimeTimeZone
                                {
                                    DateTime = endTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssK"),
                                    TimeZone = "UTC"
                                },
                                StartTime = new DateTimeTimeZone
                                {
                                    DateTime = startTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssK"),
                                    TimeZone = "UTC"
                                },
                                AvailabilityViewInterval = durationMinutes
                            },
                            rc => rc.Headers.Add("Prefer", "outlook.timezone=\"UTC\""),
                            token)).Value;
                }))
                .FirstOrDefault(i => i.ScheduleId.Equals(resource.EmailAddress, StringComparison.OrdinalIgnoreCase));

            // The room is free when no matching schedule or no items came back, or when no item
            // overlaps the window. Overlap is strict, so a meeting ending at 10:00 does not block
            // a 10:00 start. ToDateTimeUtc reads each item's times, either as UTC per the Prefer
            // header or in the item's own TimeZone.
            return scheduleInfo?.ScheduleItems == null || !scheduleInfo.ScheduleItems.Any(i =>
                    i.End.ToDateTimeUtc() > startTimeUtc && i.Start.ToDateTimeUtc() < endTimeUtc);
        }
    }
}
