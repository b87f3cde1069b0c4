/*
 * Tests of the event store: ReplaceEvents swaps the events of the listed resources only, reports
 * what was deleted and added and raises NewEvents, and GetEvents filters by room, time window or
 * ended state. Event builds an event whose start and end are hours relative to now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model;

namespace DataStores.Tests
{
    public class EventDataTests
    {
        private static EventDetail Event(string uid, string room, int startHours, int endHours) => new EventDetail
        {
            Uid = uid, RoomId = room, Subject = uid, StartTime = DateTime.UtcNow.AddHours(startHours), EndTime = DateTime.UtcNow.AddHours(endHours)
        };

        [Fact]
        public void EventsAreReplacedPerResourceAndFiltered()
        {
            using var tmp = new TempDb();
            using var store = new EventData(DataStoreType.LiteDb, tmp.File("events.db"));
            var added = new List<EventDetail>();
            // Collects the events from every NewEvents raise, so its count shows how many were
            // reported as new.
            store.NewEvents += (s, e) => added.AddRange(e.Events);

            store.ReplaceEvents(new[] { "r1", "r2" }, new[] { Event("a", "r1", -3, -2), Event("b", "r1", 1, 2), Event("c", "r2", -2, -1) });
            Assert.Equal(3, added.Count);

            // Only r1 is listed, so a and b are deleted, d is added, and c in r2 stays.
            var changes = store.ReplaceEvents(new[] { "r1" }, new[] { Event("d", "r1", -1, 1) });
            Assert.Equal(new[] { "d" }, store.GetEvents("r1").Select(e => e.Uid));
            Assert.Equal(new[] { "a", "b" }, changes.Deleted.Select(e => e.Uid).OrderBy(u => u));
            Assert.Equal(new[] { "c" }, store.GetEvents("r2").Select(e => e.Uid));

            // A null room means all rooms. Here c ended an hour ago, while d runs from an hour ago
            // to an hour ahead, so it counts as not ended.
            Assert.Equal(new[] { "c" }, store.GetEvents((string)null, null, null, EventFilter.Ended).Select(e => e.Uid));
            Assert.Equal(new[] { "d" }, store.GetEvents((string)null, null, null, EventFilter.NotEnded).Select(e => e.Uid));
            // The window runs from 1.5 to 1.2 hours ago; it overlaps c (-2 to -1) but not d, which
            // starts at -1, after the window closes.
            Assert.Equal(new[] { "c" }, store.GetEvents(new[] { "r1", "r2" }, DateTime.UtcNow.AddHours(-1.5), DateTime.UtcNow.AddHours(-1.2)).Select(e => e.Uid));

            // Nothing to replace is not an error.
            Assert.Empty(store.ReplaceEvents(Array.Empty<string>(), Array.Empty<EventDetail>()).New);
        }
    }
}
