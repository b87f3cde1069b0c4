/*
 * Tests of the demo connector against a temporary LiteDB event store. They cover the room list,
 * Run writing generated bookings whose uids stay the same across runs, creating, extending,
 * confirming, ending and cancelling bookings, refusal of clashing bookings, and local changes
 * surviving a later Run. The constructor builds and initialises the connector, then gives each
 * room a store id derived from its source id, as the room sync would. Dispose closes the event
 * store before deleting the folder that holds its file.
 */
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Common.Licensing;
using Belrofen.Reserva.Connectors.DemoConnector;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model.RoomFacilities;

namespace DemoConnector.Tests
{
    /// <summary>
    /// Begins behind the descriptor's licence check: the connector is built as
    /// DemoDescriptor.CreateConnector builds it, against a temporary LiteDB event store.
    /// </summary>
    public sealed class DemoConnectorTests : IDisposable
    {
        /// <summary>
        /// This folder is also the connector's data folder; Run writes its calendar to
        /// demo/&lt;connection id&gt;.json inside it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly EventData _events;
        private readonly Belrofen.Reserva.Connectors.DemoConnector.DemoConnector _connector;
        private readonly List<Room> _rooms;

        public DemoConnectorTests()
        {
            Directory.CreateDirectory(_folder);
            _events = new EventData(DataStoreType.LiteDb, Path.Combine(_folder, "events.db"));
            var connection = new DemoConnection { Id = "demo-connection", Name = "Demo" };
            _connector = new Belrofen.Reserva.Connectors.DemoConnector.DemoConnector(connection, _events, _folder);
            // The constructor blocks on the async calls, because an xUnit constructor cannot
            // await.
            _connector.Initialise(CancellationToken.None).GetAwaiter().GetResult();
            // As the room sync stores them: each room gets its own store id.
            _rooms = _connector.GetResources(CancellationToken.None).GetAwaiter().GetResult().OfType<Room>().ToList();
            foreach (var room in _rooms)
            {
                // Events are stored under room.Id, so every room needs its id before Run or
                // CreateBooking.
                room.Id = "room-" + room.SourceId;
            }
        }

        public void Dispose()
        {
            _events.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ListsTheDemoRoomsOfTheConnection()
        {
            Assert.Equal(5, _rooms.Count);
            Assert.All(_rooms, r => Assert.Equal("demo-connection", r.ConnectionId));
            // The five demo rooms have distinct source ids, so the derived store ids are distinct
            // too.
            Assert.Equal(5, _rooms.Select(r => r.SourceId).Distinct().Count());

            var test = await _connector.Test();
            Assert.True(test.Success);
            Assert.Contains("Found 5 rooms", test.Messages);
        }

        [Fact]
        public async Task RunWritesTheRoomsBookingsAndKeepsThemStable()
        {
            await _connector.Run(_rooms, CancellationToken.None);

            var first = _events.GetEvents(_rooms[0].Id).ToList();
            Assert.NotEmpty(first);
            Assert.All(first, e => Assert.Equal(_rooms[0].Id, e.RoomId));
            // Bookings reach near both ends of the connector's range, from Start to End.
            Assert.Contains(first, e => e.StartTime < _connector.Start.AddDays(1));
            Assert.Contains(first, e => e.EndTime > _connector.End.AddDays(-1));

            // A second run reads the same calendar: same bookings, same uids.
            await _connector.Run(_rooms, CancellationToken.None);
            // The same uids on the second run show that the bookings come from the saved calendar
            // file, not from fresh generation.
            Assert.Equal(first.Select(e => e.Uid).OrderBy(u => u), _events.GetEvents(_rooms[0].Id).Select(e => e.Uid).OrderBy(u => u));
            Assert.True(File.Exists(Path.Combine(_folder, "demo", "demo-connection.json")));
        }

        [Fact]
        public async Task CreateThenExtendThenEndABookingSurvivesTheNextRun()
        {
            var room = _rooms[1];
            // Booked before the first run: the demo meetings then filled in leave its slot alone.
            var now = DateTime.UtcNow;
            // The start is the current minute less five, so the booking is in progress; whole
            // minutes keep the end times exactly comparable.
            var start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Utc).AddMinutes(-5);
            var created = await _connector.CreateBooking(room, new CreateBookingRequest { Time = start, Duration = 30, Subject = "Walk-in", User = "ann@example.com" });
            Assert.True(created.Succeeded);
            Assert.Equal(room.Id, created.RoomId);
            var ev = _events.Get(created.Uid);
            Assert.True(ev.BookedByReserva);
            Assert.Equal(start.AddMinutes(30), ev.EndTime);
            await _connector.Run(_rooms, CancellationToken.None);
            // After Run, no generated meeting overlaps the hour from start. That hour also covers
            // the later extension to 60 minutes.
            Assert.DoesNotContain(_events.GetEvents(room.Id), e => e.Uid != created.Uid && e.StartTime < start.AddMinutes(60) && e.EndTime > start);

            // Duration is the new total length: 60 puts the end at start + 60, not at start + 30 +
            // 60.
            Assert.True((await _connector.ExtendBooking(new ExtendBookingRequest { Uid = created.Uid, Duration = 60 })).Succeeded);
            Assert.Equal(start.AddMinutes(60), _events.Get(created.Uid).EndTime);

            Assert.True((await _connector.ConfirmBooking(new ConfirmBookingRequest { Uid = created.Uid })).Succeeded);
            // The store keeps whole milliseconds.
            var before = DateTime.UtcNow.AddMilliseconds(-1);
            Assert.True((await _connector.EndBooking(new EndBookingRequest { Uid = created.Uid })).Succeeded);
            var ended = _events.Get(created.Uid).EndTime;
            Assert.InRange(ended.Value, before, DateTime.UtcNow);

            // The calendar holds the change: a run keeps the booking, its end and the local flags.
            await _connector.Run(_rooms, CancellationToken.None);
            ev = _events.Get(created.Uid);
            Assert.Equal(ended, ev.EndTime);
            Assert.True(ev.Confirmed);
            Assert.True(ev.BookedByReserva);
            Assert.Equal("Walk-in", ev.Subject);
        }

        [Fact]
        public async Task ClashesAreRefusedAndCancelRespectsConfirmation()
        {
            var room = _rooms[2];
            // A fixed evening slot, 20:00 UTC today, the same for every room used below.
            var start = DateTime.UtcNow.Date.AddHours(20);
            var first = await _connector.CreateBooking(room, new CreateBookingRequest { Time = start, Duration = 60, AutoConfirm = true });
            var next = await _connector.CreateBooking(room, new CreateBookingRequest { Time = start.AddHours(1), Duration = 30 });
            Assert.True(first.Succeeded && next.Succeeded);

            // A booking from +30 to +90 minutes overlaps both existing bookings, so it is refused
            // with code 409.
            var clash = await _connector.CreateBooking(room, new CreateBookingRequest { Time = start.AddMinutes(30), Duration = 60 });
            Assert.False(clash.Succeeded);
            Assert.Equal(409, clash.Code);
            // Another room is free at that time.
            Assert.True((await _connector.CreateBooking(_rooms[3], new CreateBookingRequest { Time = start.AddMinutes(30), Duration = 60 })).Succeeded);

            // Extending to 90 minutes would run into next, which starts at +60, so the request
            // gets 409 and the end stays at +60.
            var extend = await _connector.ExtendBooking(new ExtendBookingRequest { Uid = first.Uid, Duration = 90 });
            Assert.Equal(409, extend.Code);
            Assert.Equal(start.AddMinutes(60), _events.Get(first.Uid).EndTime);

            // The booking was auto-confirmed. Cancelling with false gives 400; with true it
            // succeeds and deletes the event, after which EndBooking finds nothing and gives 404.
            Assert.Equal(400, (await _connector.CancelBooking(new CancelBookingRequest { Uid = first.Uid }, false)).Code);
            Assert.True((await _connector.CancelBooking(new CancelBookingRequest { Uid = first.Uid }, true)).Succeeded);
            Assert.Null(_events.Get(first.Uid));
            Assert.Equal(404, (await _connector.EndBooking(new EndBookingRequest { Uid = first.Uid })).Code);

            // The freed slot can be booked again, and a run does not bring the cancelled one back.
            Assert.True((await _connector.CreateBooking(room, new CreateBookingRequest { Time = start, Duration = 60 })).Succeeded);
            await _connector.Run(_rooms, CancellationToken.None);
            // Two bookings in the evening window: the new one at start and next at +60. Run does
            // not bring back the cancelled booking.
            Assert.Equal(2, _events.GetEvents(room.Id).Count(e => e.StartTime >= start && e.StartTime < start.Date.AddDays(1)));
        }
    }
}
