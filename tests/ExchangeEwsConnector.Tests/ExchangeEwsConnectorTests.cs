/*
 * Drives the Exchange EWS connector through listing, reading, booking and the connection test, and
 * checks each result both in the event store and in what EWS itself holds. Every test gets a
 * server registered by ExchangeServerStandIn.At for a url of its own, with two room lists, and a
 * temporary folder holding a LiteDB event store and a file credentials store; Dispose deletes that
 * folder. Connect must come first: it builds and initialises the connector, reads its rooms and
 * gives each one the store id that Run and the booking calls expect. BookAsUser puts meetings into
 * room calendars from outside the connector, and RoomCopy reads a booking back from the room
 * mailbox.
 */
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.ExchangeEws;
using Belrofen.Reserva.Connectors.ExchangeEws.Ews;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Microsoft.Exchange.WebServices.Data;
using EwsConnector = Belrofen.Reserva.Connectors.ExchangeEws.ExchangeEwsConnector;

namespace ExchangeEwsConnector.Tests
{
    /// <summary>
    /// Begins behind the descriptor's licence check: the connector is built as
    /// ExchangeEwsDescriptor.CreateConnector builds it, on an Exchange stand-in of its own (one per
    /// service url) and a temporary LiteDB event store.
    /// </summary>
    public sealed class ExchangeEwsConnectorTests : IDisposable
    {
        /// <summary>
        /// Boardroom sits in both room lists set up in the constructor, and the listing test
        /// expects it only once.
        /// </summary>
        private const string Boardroom = "boardroom@example.com";
        private const string Huddle = "huddle@example.com";
        /// <summary>
        /// This is 10:00 UTC on the day after the test process started. Meetings at this time fall
        /// inside the window Run reads, while one 30 days later falls outside it.
        /// </summary>
        private static readonly DateTime Tomorrow10 = DateTime.UtcNow.Date.AddDays(1).AddHours(10);

        /// <summary>
        /// A new folder for each test instance, so stores from different tests never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// The random path segment gives each test its own server, because the server is looked up
        /// by url.
        /// </summary>
        private readonly Uri _url = new Uri($"https://exchange.example.com/{Guid.NewGuid():N}/EWS/Exchange.asmx");
        private readonly EventData _events;
        private readonly CredentialsData _credentials;

        public ExchangeEwsConnectorTests()
        {
            Directory.CreateDirectory(_folder);
            _events = new EventData(DataStoreType.LiteDb, Path.Combine(_folder, "events.db"));
            _credentials = new CredentialsData(DataStoreType.File, Path.Combine(_folder, "credentials.db"));
            var server = ExchangeServerStandIn.At(_url);
            server.AddRoom("rooms@example.com", Boardroom, "Boardroom");
            server.AddRoom("rooms@example.com", Huddle, "Huddle");
            server.AddRoom("floor2@example.com", Boardroom, "Boardroom");
        }

        public void Dispose()
        {
            // The event store is disposed before the recursive delete, so its database file is
            // released first.
            _events.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The initialised connector and its rooms, each with a store id as the room sync gives it.
        /// </summary>
        private async Task<(EwsConnector Connector, List<Room> Rooms)> Connect(bool useImpersonation = false)
        {
            // Only the returned id goes into the connection; the connector reads the username and
            // password back from _credentials.
            var credentialsId = _credentials.AddCredentials(new UserCredentials { Username = "svc-rooms@example.com", Password = "secret", Context = "ews" });
            var connection = new ExchangeEwsConnection
            {
                Id = "ews-connection",
                Name = "Exchange",
                Url = _url.AbsoluteUri,
                UseImpersonation = useImpersonation,
                Credentials = new CredentialsRef<UserCredentials> { Id = credentialsId }
            };
            // The connection is built here with UseImpersonation set to the given value, so
            // booking calls can be run both with and without impersonation.
            var connector = new EwsConnector(connection, _events, _credentials);
            // Initialise has to finish before GetResources, Run or any booking call is made.
            await connector.Initialise();
            // OfType keeps only the resources that are rooms.
            var rooms = (await connector.GetResources()).OfType<Room>().ToList();
            foreach (var room in rooms)
            {
                room.Id = "room-" + room.SourceId;
            }
            return (connector, rooms);
        }

        /// <summary>
        /// A meeting booked from Outlook: saved in the organiser's calendar, the room's copy booked
        /// by the server.
        /// </summary>
        private async Task BookAsUser(string organiser, string room, DateTime start, int minutes, string subject)
        {
            // The service uses UTC, so Start and End are stored as UTC and compare directly with
            // Tomorrow10.
            var service = new ExchangeService(TimeZoneInfo.Utc) { Url = _url, Credentials = new WebCredentials(organiser, "pw") };
            var appointment = new Appointment(service) { Subject = subject, Start = start, End = start.AddMinutes(minutes) };
            // The room is added as a resource, so the invitation reaches the room mailbox, not the
            // organiser's calendar alone.
            appointment.Resources.Add(room);
            await appointment.Save(WellKnownFolderName.Calendar, SendInvitationsMode.SendOnlyToAll);
        }

        /// <summary>
        /// The room mailbox's copy of a booking made here, as EWS holds it (null when gone).
        /// </summary>
        private async Task<Appointment> RoomCopy(string room, string persistentId)
        {
            // The caller is a separate admin account. The FolderId names the room mailbox, so this
            // reads the room's calendar rather than the caller's own.
            var service = new ExchangeService(TimeZoneInfo.Utc) { Url = _url, Credentials = new WebCredentials("admin@example.com", "pw") };
            // The persistent id is the event's SourceId. ItemView(2) fetches at most two matches,
            // and only the first is used.
            var found = await service.FindItems(new FolderId(WellKnownFolderName.Calendar, room), new SearchFilter.IsEqualTo(PropertySets.PersistentId, persistentId), new ItemView(2));
            // The item is bound again with fuller properties, because the tests read End and
            // ConfirmedByReserva from it.
            return found.TotalCount == 0 ? null : await Appointment.Bind(service, found.Items[0].Id, PropertySets.BasicAppointmentProperties);
        }

        [Fact]
        public Task PlugInLoadsUnlicensedAndRefusesTheConnector() => PlugIn.LoadsUnlicensedAndRefusesTheConnector("ExchangeEws");

        [Fact]
        public async Task ListsTheRoomsOfEveryRoomListOnceAndTestsEach()
        {
            var (connector, rooms) = await Connect();

            // Two rooms come back in this order, even though there are three list entries.
            Assert.Equal(new[] { Boardroom, Huddle }, rooms.Select(r => r.SourceId));
            Assert.All(rooms, r => Assert.Equal("ews-connection", r.ConnectionId));
            Assert.Equal("Huddle", rooms[1].Name);
            Assert.Equal(Huddle, rooms[1].EmailAddress);

            // Test lists the rooms and then checks each one, and reports a count of how many
            // passed.
            var test = await connector.Test();
            Assert.True(test.Success, string.Join("; ", test.Messages));
            Assert.Contains("Found 2 rooms", test.Messages);
            Assert.Contains("Test Complete: 2 succeeded out of 2", test.Messages);
        }

        [Fact]
        public async Task RunReadsEachRoomsCalendarInTheWindowIntoTheStore()
        {
            await BookAsUser("ann@example.com", Boardroom, Tomorrow10, 45, "Planning");
            await BookAsUser("ann@example.com", Huddle, Tomorrow10, 30, "One to one");
            // This meeting is 30 days out, outside the window Run reads, so it must not be stored.
            await BookAsUser("ann@example.com", Boardroom, Tomorrow10.AddDays(30), 30, "Beyond the window");
            var (connector, rooms) = await Connect();

            await connector.Run(rooms, CancellationToken.None);

            // Assert.Single also proves that the meeting 30 days out was left out.
            var ev = Assert.Single(_events.GetEvents("room-" + Boardroom));
            Assert.Equal("Planning", ev.Subject);
            Assert.Equal(Tomorrow10, ev.StartTime);
            Assert.Equal(Tomorrow10.AddMinutes(45), ev.EndTime);
            Assert.Equal("ann@example.com", ev.Organiser.Email);
            // BookedByReserva can be null, and comparing with true treats null the same as false
            // for a meeting booked from outside.
            Assert.False(ev.BookedByReserva == true);
            Assert.False(ev.Confirmed);
            Assert.Equal("One to one", Assert.Single(_events.GetEvents("room-" + Huddle)).Subject);

            // A second run reads the same calendar: the same event under the same uid.
            await connector.Run(rooms, CancellationToken.None);
            // The same uid after a second Run shows that Run matches the calendar item to the
            // stored event instead of adding a copy.
            Assert.Equal(ev.Uid, Assert.Single(_events.GetEvents("room-" + Boardroom)).Uid);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task BookingIsCreatedConfirmedChangedAndCancelledInTheRoomMailbox(bool useImpersonation)
        {
            var (connector, rooms) = await Connect(useImpersonation);
            var room = rooms.Single(r => r.SourceId == Boardroom);
            // This is the current minute minus five, with seconds dropped. For example, at
            // 14:37:42 UTC the start is 14:32:00, so the booking has already begun when EndBooking
            // is called later.
            var start = DateTime.UtcNow.Date.AddMinutes((int)DateTime.UtcNow.TimeOfDay.TotalMinutes - 5);

            var created = await connector.CreateBooking(room, new CreateBookingRequest
            {
                Time = start, Duration = 30, Subject = "Walk-in", User = "bob@example.com",
                Invitees = new List<Invitee> { new Invitee { Name = "Bob", Email = "bob@example.com" } }
            });
            Assert.True(created.Succeeded, created.Message);
            // RoomId is the store id assigned in Connect, not the room's email address.
            Assert.Equal(room.Id, created.RoomId);
            var ev = _events.Get(created.Uid);
            Assert.True(ev.BookedByReserva);
            Assert.Equal(start.AddMinutes(30), ev.EndTime);
            Assert.Contains(ev.Invitees, i => i.Email == "bob@example.com" && i.Name == "Bob");
            // SourceId holds the EWS persistent id, which RoomCopy uses to find the room mailbox's
            // copy.
            Assert.NotNull(await RoomCopy(Boardroom, ev.SourceId));

            // The room's calendar gives the booking back under the same uid.
            await connector.Run(rooms, CancellationToken.None);
            Assert.Equal("Walk-in", Assert.Single(_events.GetEvents(room.Id)).Subject);
            // Run matched its calendar item to the booking it created, so the uid did not change.
            Assert.Equal(created.Uid, _events.GetEvents(room.Id).Single().Uid);

            Assert.True((await connector.ConfirmBooking(new ConfirmBookingRequest { Uid = created.Uid })).Succeeded);
            Assert.True(_events.Get(created.Uid).Confirmed);
            // Confirming updates both the store and an extended property on the room mailbox's
            // copy.
            Assert.True((await RoomCopy(Boardroom, ev.SourceId)).TryGetProperty(PropertySets.ConfirmedByReserva, out bool confirmed) && confirmed);
            // A second confirm of the same booking is answered with 400.
            Assert.Equal(400, (await connector.ConfirmBooking(new ConfirmBookingRequest { Uid = created.Uid })).Code);

            // Duration is the new total length from the start, not an increase: the end moves from
            // start+30 to start+60.
            Assert.True((await connector.ExtendBooking(new ExtendBookingRequest { Uid = created.Uid, Duration = 60 })).Succeeded);
            Assert.Equal(start.AddMinutes(60), _events.Get(created.Uid).EndTime);
            Assert.Equal(start.AddMinutes(60), (await RoomCopy(Boardroom, ev.SourceId)).End);

            var before = DateTime.UtcNow;
            // Because the booking began five minutes ago, ending it sets the end to the present
            // moment, between before and now.
            Assert.True((await connector.EndBooking(new EndBookingRequest { Uid = created.Uid })).Succeeded);
            Assert.InRange((await RoomCopy(Boardroom, ev.SourceId)).End, before, DateTime.UtcNow);
            // The stored end matches the room copy's end to within a millisecond.
            Assert.Equal((await RoomCopy(Boardroom, ev.SourceId)).End, _events.Get(created.Uid).EndTime.Value, TimeSpan.FromMilliseconds(1));

            // Confirmed: cancelled only when the caller allows it, and then gone from the room.
            Assert.Equal(400, (await connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, false)).Code);
            Assert.True((await connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, true)).Succeeded);
            // A cancel removes the event from the store and the item from the room mailbox.
            Assert.Null(_events.Get(created.Uid));
            Assert.Null(await RoomCopy(Boardroom, ev.SourceId));
            // Once the booking is gone, a further cancel is answered with 404.
            Assert.Equal(404, (await connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, true)).Code);
        }

        [Fact]
        public async Task ABookingOrExtensionIntoAnotherMeetingIsRefused()
        {
            // This meeting runs from 10:00 to 11:00 tomorrow in Boardroom.
            await BookAsUser("ann@example.com", Boardroom, Tomorrow10, 60, "Planning");
            var (connector, rooms) = await Connect();
            var room = rooms.Single(r => r.SourceId == Boardroom);

            // A booking from 10:30 to 11:30 overlaps the meeting by 30 minutes, so it is refused
            // with 409.
            var clash = await connector.CreateBooking(room, new CreateBookingRequest { Time = Tomorrow10.AddMinutes(30), Duration = 60 });
            Assert.False(clash.Succeeded);
            Assert.Equal(409, clash.Code);
            // Back to back is no clash, nor is the same time in another room.
            Assert.True((await connector.CreateBooking(room, new CreateBookingRequest { Time = Tomorrow10.AddMinutes(60), Duration = 30 })).Succeeded);
            Assert.True((await connector.CreateBooking(rooms.Single(r => r.SourceId == Huddle), new CreateBookingRequest { Time = Tomorrow10.AddMinutes(30), Duration = 60 })).Succeeded);

            // This booking runs from 09:00 to 09:30, ending well before the meeting.
            var before = await connector.CreateBooking(room, new CreateBookingRequest { Time = Tomorrow10.AddMinutes(-60), Duration = 30 });
            Assert.True(before.Succeeded);
            // A length of 90 would run it to 10:30, into the meeting, so it is refused with 409
            // and the end stays at 09:30.
            var extend = await connector.ExtendBooking(new ExtendBookingRequest { Uid = before.Uid, Duration = 90 });
            Assert.Equal(409, extend.Code);
            Assert.Equal(Tomorrow10.AddMinutes(-30), _events.Get(before.Uid).EndTime);
            // A length of 60 ends it at exactly 10:00, where the meeting begins, and back to back
            // is allowed.
            Assert.True((await connector.ExtendBooking(new ExtendBookingRequest { Uid = before.Uid, Duration = 60 })).Succeeded);
        }
    }
}
