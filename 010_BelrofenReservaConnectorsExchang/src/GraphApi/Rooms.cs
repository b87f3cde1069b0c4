using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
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
        /// Follows NextPageRequest until it is null. The large Top value keeps the number of page
        /// requests low.
        /// </summary>
        public async IAsyncEnumerable<Room> GetRooms([EnumeratorCancellation] CancellationToken token = default)
        {
            var requestBuilder = _client.Places.AppendSegmentToRequestUrl("microsoft.graph.room");
            var request = new RoomListRoomsCollectionRequest(requestBuilder, _client, default);
            IRoomListRoomsCollectionPage page = await GraphApiHelper.RunApiActionAsync(async () => { return await request.Top(99999).GetAsync(token); });
            bool done = false;

            while (!done)
            {
                foreach (var room in page)
                {
                    // Checked per room, so cancellation can stop the loop in the middle of a page.
                    token.ThrowIfCancellationRequested();
                    yield return room;
                }

                if (page.NextPageRequest != null)
                {
                    page = await page.NextPageRequest.GetAsync(token);
                }
                else
                {
                    done = true;
                }
            }
        }

        public async Task<bool> IsAvailable(Resource resource, DateTime startTimeUtc, int durationMinutes, CancellationToken token)
        {
            var endTimeUtc = startTimeUtc.AddMinutes(durationMinutes);
            var scheduleInfo = (await GraphApiHelper.RunApiActionAsync(async () =>
                {
                    // End comes before start because the builder takes its arguments in that
                    // order. K writes "Z" only for DateTimeKind.Utc values.
                    return await _client.Users[resource.EmailAddress].Calendar.GetSchedule(new[] { resource.EmailAddress },
                            new DateTimeTimeZone
                            {
                                DateTime = endTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssK"),
                                TimeZone = "UTC"
                            },
                            new DateTimeTimeZone
                            {
                                DateTime = startTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssK"),
                                TimeZone = "UTC"
                            },
                            durationMinutes)
                        .Request()
                        .Header("Prefer", "outlook.timezone=\"UTC\"")
                        .PostAsync(token);
                }))
                .FirstOrDefault(i => i.ScheduleId.Equals(resource.EmailAddress, StringComparison.OrdinalIgnoreCase));

            // No matching schedule or no items counts as free. The bounds are exclusive, so a
            // booking ending exactly at the start does not conflict.
            return scheduleInfo?.ScheduleItems == null || !scheduleInfo.ScheduleItems.Any(i =>
                    i.End.ToDateTimeUtc() > startTimeUtc && i.Start.ToDateTimeUtc() < endTimeUtc);
        }
    }
}
