/*
 * Tests the Exchange Graph connector over HTTPS against StandInServer. One TrustedCertificate
 * fixture is shared by every test in the class. Each test starts its own StandInSetup and disposes
 * it with await using, so tenant data, stores and the factory's endpoint settings never carry over
 * between tests. Tests put data straight into the Tenant's calendars, act through the connector,
 * and then check both those calendar objects and the event store.
 */
using Belrofen.Common.Encryption;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using GraphStandIn;

namespace ExchangeGraphConnector.Tests;

/// <summary>
/// The Exchange Graph connector against the stand-in Graph and sign-in server over HTTPS.
/// </summary>
public class ExchangeGraphConnectorTests : IClassFixture<TrustedCertificate>
{
    /// <summary>
    /// This is 09:00 UTC on the day after the process started, inside the window that Run reads.
    /// </summary>
    private static readonly DateTime Tomorrow9 = DateTime.UtcNow.Date.AddDays(1).AddHours(9);
    private readonly TrustedCertificate _certificate;

    public ExchangeGraphConnectorTests(TrustedCertificate certificate)
    {
        _certificate = certificate;
    }

    [Fact]
    public async Task RoomsAreListedAcrossPages()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);

        var rooms = await setup.RoomsAsync();

        // With RoomPageSize 2, the three rooms come back over two pages, and their order is kept.
        Assert.Equal(new[] { "r1", "r2", "r3" }, rooms.Select(r => r.SourceId));
        var huddle = rooms[2];
        Assert.Equal("Huddle", huddle.Name);
        Assert.Equal("huddle@example.com", huddle.EmailAddress);
        Assert.Equal("graph-connection", huddle.ConnectionId);
    }

    [Fact]
    public async Task RunReadsBookingsIntoTheEventStore()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var calendar = setup.Tenant.Calendar("meeting@example.com");
        var booking = new StandInEvent
        {
            Subject = "Planning", StartUtc = Tomorrow9, EndUtc = Tomorrow9.AddMinutes(45), OrganizerName = "Ann", OrganizerAddress = "ann@example.com",
            Attendees = { new StandInAttendee { Name = "Bob", Address = "bob@example.com", Type = "optional" } }
        };
        calendar.Add(booking);
        // This event is 30 days in the past, outside the window Run reads, so it never reaches the
        // store.
        calendar.Add(new StandInEvent { Subject = "Long gone", StartUtc = Tomorrow9.AddDays(-30), EndUtc = Tomorrow9.AddDays(-30).AddHours(1) });
        var rooms = await setup.RoomsAsync();

        await setup.Connector.Run(rooms, CancellationToken.None);

        var room = rooms.Single(r => r.SourceId == "r2");
        var ev = Assert.Single(setup.Events.GetEvents(room.Id));
        // The uid is a hash of the store room id and the Graph event id, so the same booking keeps
        // the same uid across runs.
        Assert.Equal(Crypto.Hash256(room.Id, booking.Id), ev.Uid);
        Assert.Equal("Planning", ev.Subject);
        Assert.Equal(Tomorrow9, ev.StartTime);
        Assert.Equal(Tomorrow9.AddMinutes(45), ev.EndTime);
        Assert.Equal("ann@example.com", ev.Organiser.Email);
        var invitee = Assert.Single(ev.Invitees);
        Assert.Equal("bob@example.com", invitee.Email);
        // The attendee type "optional" is read as IsRequired false.
        Assert.False(invitee.IsRequired);
        Assert.Empty(setup.Events.GetEvents(rooms.Single(r => r.SourceId == "r1").Id));
    }

    [Fact]
    public async Task BookingIsCreatedExtendedEndedAndCancelled()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var room = (await setup.RoomsAsync()).Single(r => r.SourceId == "r1");
        var calendar = setup.Tenant.Calendar("boardroom@example.com");

        var created = await setup.Connector.CreateBooking(room, new CreateBookingRequest
        {
            Time = Tomorrow9, Duration = 30, Subject = "Stand-up", TimeZone = "Europe/London", User = "ann@example.com",
            Invitees = new List<Invitee> { new() { Name = "Ann", Email = "ann@example.com", IsRequired = true } }
        });

        Assert.True(created.Succeeded, created.Message);
        var stored = setup.Events.Get(created.Uid);
        Assert.True(stored.BookedByReserva);
        var booking = Assert.Single(calendar);
        Assert.Equal(stored.SourceId, booking.Id);
        Assert.Equal(Tomorrow9, booking.StartUtc);
        // The organiser comes from the request's User, not from the service account.
        Assert.Equal("ann@example.com", booking.OrganizerAddress);

        var extended = await setup.Connector.ExtendBooking(new ExtendBookingRequest { Uid = created.Uid, Duration = 90 });
        Assert.True(extended.Succeeded, extended.Message);
        // Duration 90 is the total length from 09:00, so the booking now ends at 10:30.
        Assert.Equal(Tomorrow9.AddMinutes(90), booking.EndUtc);
        Assert.Equal(Tomorrow9.AddMinutes(90), setup.Events.Get(created.Uid).EndTime);

        // Ending a booking that has not begun keeps the one-minute minimum.
        var ended = await setup.Connector.EndBooking(new EndBookingRequest { Uid = created.Uid });
        Assert.True(ended.Succeeded, ended.Message);
        // The booking starts tomorrow, so ending it now would put the end before the start;
        // instead it ends at 09:01.
        Assert.Equal(Tomorrow9.AddMinutes(1), booking.EndUtc);

        var cancelled = await setup.Connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, cancelIfConfirmed: true);
        Assert.True(cancelled.Succeeded, cancelled.Message);
        Assert.Empty(calendar);
        Assert.Null(setup.Events.Get(created.Uid));
    }

    [Fact]
    public async Task ClashIsRefusedByAvailability()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var room = (await setup.RoomsAsync()).Single(r => r.SourceId == "r3");
        var request = new CreateBookingRequest { Time = Tomorrow9, Duration = 60, Subject = "First", TimeZone = "UTC" };
        var first = await setup.Connector.CreateBooking(room, request);
        Assert.True(first.Succeeded, first.Message);
        // This booking runs 10:00 to 10:30, directly after First, which runs 09:00 to 10:00, so it
        // is accepted.
        var second = await setup.Connector.CreateBooking(room, new CreateBookingRequest { Time = Tomorrow9.AddHours(1), Duration = 30, Subject = "Next", TimeZone = "UTC" });
        Assert.True(second.Succeeded, second.Message);

        // The first request is reused with only its time changed, so it now asks for 09:30 to
        // 10:30.
        request.Time = Tomorrow9.AddMinutes(30);
        var clash = await setup.Connector.CreateBooking(room, request);
        // A length of 75 would end First at 10:15, inside Next.
        var longer = await setup.Connector.ExtendBooking(new ExtendBookingRequest { Uid = first.Uid, Duration = 75 });

        Assert.Equal(409, clash.Code);
        Assert.Equal(409, longer.Code);
        // Both refusals left the room calendar at its two bookings.
        Assert.Equal(2, setup.Tenant.Calendar("huddle@example.com").Count);
        // First still ends at 10:00 in the store after the refused extension.
        Assert.Equal(Tomorrow9.AddHours(1), setup.Events.Get(first.Uid).EndTime);
    }

    [Fact]
    public async Task CancelOfABookingGoneFromExchangeFailsAndKeepsTheStoredEvent()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var room = (await setup.RoomsAsync()).Single(r => r.SourceId == "r2");
        var created = await setup.Connector.CreateBooking(room, new CreateBookingRequest { Time = Tomorrow9, Duration = 30, Subject = "Gone", TimeZone = "UTC" });
        // The booking is removed from the tenant only, so the store still holds it.
        setup.Tenant.Calendar("meeting@example.com").Clear();

        var cancelled = await setup.Connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, cancelIfConfirmed: true);

        // The failed delete is answered with 500, and the stored event is left in place.
        Assert.Equal(500, cancelled.Code);
        Assert.NotNull(setup.Events.Get(created.Uid));
    }

    [Fact]
    public async Task WrongClientSecretFailsTheConnectionTest()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate, secret: "wrong");

        var result = await setup.Connector.Test();

        Assert.False(result.Success);
        Assert.Contains(result.Messages, m => m.Contains("Authentication failure"));
        // Test reports the sign-in failure in its messages, while GetResources throws it as
        // ConnectorActionUnauthorizedException.
        await Assert.ThrowsAsync<ConnectorActionUnauthorizedException>(() => setup.Connector.GetResources(CancellationToken.None));
    }

    [Fact]
    public async Task ConnectionTestFetchesEachRoom()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);

        var result = await setup.Connector.Test();

        Assert.True(result.Success, string.Join("; ", result.Messages));
        Assert.Contains("Found 3 rooms", result.Messages);
        Assert.Contains("Test Complete: 3 succeeded out of 3", result.Messages);
    }

    [Fact]
    public Task PlugInLoadsUnlicensedAndRefusesTheConnector() => PlugIn.LoadsUnlicensedAndRefusesTheConnector("ExchangeGraph");
}
