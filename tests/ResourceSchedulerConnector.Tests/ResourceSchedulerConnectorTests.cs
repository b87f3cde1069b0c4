using Belrofen.Common.Encryption;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using ResourceSchedulerStandIn;

namespace ResourceSchedulerConnector.Tests;

/// <summary>
/// The Resource Scheduler connector against the stand-in SOAP server over HTTPS.
/// </summary>
public class ResourceSchedulerConnectorTests : IClassFixture<TrustedCertificate>
{
    /// <summary>
    /// Nine o'clock UTC tomorrow, computed once, so every booking lies in the future and starts on
    /// a whole hour.
    /// </summary>
    private static readonly DateTime Tomorrow9 = DateTime.UtcNow.Date.AddDays(1).AddHours(9);
    private readonly TrustedCertificate _certificate;

    public ResourceSchedulerConnectorTests(TrustedCertificate certificate)
    {
        _certificate = certificate;
    }

    [Fact]
    public Task PlugInLoadsUnlicensedAndRefusesTheConnector() => PlugIn.LoadsUnlicensedAndRefusesTheConnector("ResourceScheduler");

    [Fact]
    public async Task ConnectionTestListsRoomsAndFetchesEachOne()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);

        var result = await setup.Connector.Test();

        Assert.True(result.Success, string.Join("; ", result.Messages));
        Assert.Contains("Found 2 rooms", result.Messages);
        Assert.Contains("Test Complete: 2 succeeded out of 2", result.Messages);
    }

    [Fact]
    public async Task RoomsAreListedWithPrefixedSourceIds()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);

        var rooms = await setup.RoomsAsync();

        var boardroom = Assert.Single(rooms, r => r.SourceId == "rs-101");
        Assert.Equal("Boardroom", boardroom.Name);
        Assert.Equal("boardroom@example.com", boardroom.EmailAddress);
        Assert.Equal("rs-connection", boardroom.ConnectionId);
        Assert.Contains(rooms, r => r.SourceId == "rs-102" && r.Name == "Meeting Room");
    }

    [Fact]
    public async Task WrongPasswordMakesListingUnauthorised()
    {
        // The stored password differs from the one the server accepts, so listing throws the
        // unauthorised exception instead of returning an empty list.
        await using var setup = await StandInSetup.StartAsync(_certificate, password: "wrong");

        await Assert.ThrowsAsync<ConnectorActionUnauthorizedException>(() => setup.Connector.GetResources());
    }

    [Fact]
    public async Task RunReadsBookingsIntoTheEventStore()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var booking = new StandInReservation
        {
            Description = "Planning", Notes = "Quarterly", CreatedForUserName = "Ann", CreatedForUserEmail = "ann@example.com",
            Attendees = { new StandInAttendee { FullName = "Bob", EmailAddress = "bob@example.com" } },
            Start = Tomorrow9.ToString("yyyy-MM-dd HH:mm:ss"), StartUtc = Tomorrow9, TimeZoneId = "UTC",
            Duration = TimeSpan.FromMinutes(45).Ticks, ResourceIds = { 101 }
        };
        // Submit returns no errors for a valid booking; Duration is given in TimeSpan ticks, here
        // 45 minutes.
        Assert.Empty(setup.Scheduler.Submit(booking));
        var rooms = await setup.RoomsAsync();

        await setup.Connector.Run(rooms, CancellationToken.None);

        var boardroom = rooms.Single(r => r.SourceId == "rs-101");
        var ev = Assert.Single(setup.Events.GetEvents(boardroom.Id));
        // The event uid is derived from both the room id and the booking id, so the same booking
        // seen in another room would get a different uid.
        Assert.Equal(Crypto.Hash256(boardroom.Id, booking.Id.ToString()), ev.Uid);
        Assert.Equal("Planning", ev.Subject);
        Assert.Equal("Quarterly", ev.Description);
        Assert.Equal(Tomorrow9, ev.StartTime);
        Assert.Equal(Tomorrow9.AddMinutes(45), ev.EndTime);
        // The organiser comes from the created-for user and the invitees come from the attendees.
        Assert.Equal("ann@example.com", ev.Organiser.Email);
        Assert.Equal("bob@example.com", Assert.Single(ev.Invitees).Email);
        // The booking names only resource 101, so the other room gets no event.
        Assert.Empty(setup.Events.GetEvents(rooms.Single(r => r.SourceId == "rs-102").Id));
    }

    [Fact]
    public async Task BookingIsCreatedExtendedEndedAndCancelled()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var room = (await setup.RoomsAsync()).Single(r => r.SourceId == "rs-102");
        // The wire's wall-clock times do not follow the machine's culture (Finnish writes 09.00.00).
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");

        // A zone with an offset: the wall-clock start and Windows zone id must round-trip to the same instant.
        var created = await setup.Connector.CreateBooking(room, new CreateBookingRequest
        {
            Time = Tomorrow9, Duration = 30, Subject = "Stand-up", TimeZone = "Asia/Kolkata", User = "ann@example.com",
            Invitees = new List<Invitee> { new() { Name = "Ann", Email = "ann@example.com" } }
        });

        // A booking made through the connector is stored locally as BookedByReserva, with SourceId
        // holding the scheduler's reservation number.
        Assert.True(created.Succeeded, created.Message);
        var stored = setup.Events.Get(created.Uid);
        Assert.True(stored.BookedByReserva);
        var reservation = setup.Scheduler.Get(int.Parse(stored.SourceId));
        Assert.Equal(new[] { 102 }, reservation.ResourceIds);
        // Asia/Kolkata has a non-zero UTC offset, so a wrong conversion would move the stored
        // start away from 09:00 UTC.
        Assert.Equal(Tomorrow9, reservation.StartUtc);
        Assert.Equal("Ann", reservation.CreatedForUserName);

        // Duration sets the total length from the start, not extra minutes: 90 minutes gives an
        // end of 10:30 on both the server and the local event.
        var extended = await setup.Connector.ExtendBooking(new ExtendBookingRequest { Uid = created.Uid, Duration = 90 });
        Assert.True(extended.Succeeded, extended.Message);
        Assert.Equal(Tomorrow9.AddMinutes(90), setup.Scheduler.Get(reservation.Id).EndUtc);
        Assert.Equal(Tomorrow9.AddMinutes(90), setup.Events.Get(created.Uid).EndTime);

        // Ending a booking that has not begun keeps the one-minute minimum.
        var ended = await setup.Connector.EndBooking(new EndBookingRequest { Uid = created.Uid });
        Assert.True(ended.Succeeded, ended.Message);
        Assert.Equal(TimeSpan.FromMinutes(1).Ticks, setup.Scheduler.Get(reservation.Id).Duration);

        // Cancelling removes the reservation from the scheduler and the event from the local
        // store.
        var cancelled = await setup.Connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, cancelIfConfirmed: true);
        Assert.True(cancelled.Succeeded, cancelled.Message);
        Assert.Null(setup.Scheduler.Get(reservation.Id));
        Assert.Null(setup.Events.Get(created.Uid));
    }

    [Fact]
    public async Task ClashingBookingIsRefusedWithConflict()
    {
        await using var setup = await StandInSetup.StartAsync(_certificate);
        var room = (await setup.RoomsAsync()).Single(r => r.SourceId == "rs-101");
        var request = new CreateBookingRequest { Time = Tomorrow9, Duration = 60, Subject = "First", TimeZone = "UTC" };
        Assert.True((await setup.Connector.CreateBooking(room, request)).Succeeded);

        // Overlaps the second half of the first booking: 09:30–10:30 against 09:00–10:00.
        request.Time = Tomorrow9.AddMinutes(30);
        var clash = await setup.Connector.CreateBooking(room, request);

        Assert.False(clash.Succeeded);
        // The refusal comes back in the result as code 409 rather than as an exception.
        Assert.Equal(409, clash.Code);
        // Over the day, only the first booking exists for resource 101.
        Assert.Single(setup.Scheduler.ListByResource(101, Tomorrow9, Tomorrow9.AddDays(1)));
    }
}
