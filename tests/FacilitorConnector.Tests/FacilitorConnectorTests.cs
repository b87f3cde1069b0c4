/*
 * Tests the Facilitor connector against a StandInServer started by StandInSetup with four rooms,
 * where room 4 is a combination of rooms 2 and 3. Each test starts and disposes its own setup.
 * Some tests seed reservations through a separate FacilitorApiService, then check the event store,
 * and also check the server's own records through setup.Server.Get.
 */
using Belrofen.Common.Encryption;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.Facilitor.FacilitorApi;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;

namespace FacilitorConnector.Tests;

/// <summary>
/// The Facilitor connector against the stand-in Facilitor API.
/// </summary>
public class FacilitorConnectorTests
{
    /// <summary>
    /// This is 09:00 UTC on the day after the process started.
    /// </summary>
    private static readonly DateTime Tomorrow9 = DateTime.UtcNow.Date.AddDays(1).AddHours(9);

    [Fact]
    public async Task RoomsAreListedAcrossPagesWithCombinedRooms()
    {
        await using var setup = await StandInSetup.StartAsync();

        var rooms = await setup.RoomsAsync();

        // With a page size of 2, the four rooms come back over two pages, in order.
        Assert.Equal(new[] { "1", "2", "3", "4" }, rooms.Select(r => r.SourceId));
        Assert.Equal("Boardroom", rooms[0].Name);
        Assert.All(rooms, r => Assert.Equal("facilitor-connection", r.ConnectionId));
        // Only room 4, which is made of rooms 2 and 3, is marked IsCombo.
        Assert.Equal(new[] { "4" }, rooms.Where(r => r.IsCombo).Select(r => r.SourceId));
    }

    [Fact]
    public async Task RunReadsReservationsOfTheRoomAndItsCombinedRoomIntoTheEventStore()
    {
        await using var setup = await StandInSetup.StartAsync();
        // A separate API client uses the same key and server, so reservations can be made without
        // going through the connector. It is given a new memory cache of its own.
        var api = new FacilitorApiService("svc", StandInSetup.Key, setup.Server.Url, new HttpClient(),
            new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))));
        var own = await api.CreateEvent(2, Tomorrow9, Tomorrow9.AddMinutes(45), "Planning");
        // Room 4 includes room 2, so this reservation also occupies Room A.
        var combined = await api.CreateEvent(4, Tomorrow9.AddHours(2), Tomorrow9.AddHours(3), "All hands");
        // Room 1 is not part of room 2, so Run on Room A must not pick this reservation up.
        await api.CreateEvent(1, Tomorrow9, Tomorrow9.AddHours(1), "Elsewhere");
        var rooms = await setup.RoomsAsync();
        var roomA = rooms.Single(r => r.SourceId == "2");

        // Only Room A is passed to Run.
        await setup.Connector.Run(new[] { roomA }, CancellationToken.None);

        var events = setup.Events.GetEvents(roomA.Id).OrderBy(e => e.StartTime).ToList();
        // Room A gets its own reservation and the one on the combined room, ordered by start time,
        // and nothing from room 1.
        Assert.Equal(new[] { own.Id.ToString(), combined.Id.ToString() }, events.Select(e => e.SourceId));
        // The uid is a hash of the store room id and the Facilitor reservation id.
        Assert.Equal(Crypto.Hash256(roomA.Id, own.Id.ToString()), events[0].Uid);
        Assert.Equal("Planning", events[0].Subject);
        Assert.Equal(Tomorrow9, events[0].StartTime);
        Assert.Equal(Tomorrow9.AddMinutes(45), events[0].EndTime);
        // A single reservation is read from the list the API answers with.
        Assert.Equal("Planning", (await api.GetEvent(2, own.Id.Value)).Description);
    }

    [Fact]
    public async Task BookingIsCreatedConfirmedExtendedAndCancelled()
    {
        await using var setup = await StandInSetup.StartAsync();
        var room = (await setup.RoomsAsync()).Single(r => r.SourceId == "1");

        var created = await setup.Connector.CreateBooking(room, new CreateBookingRequest { Time = Tomorrow9, Duration = 30, Subject = "Stand-up" });

        Assert.True(created.Succeeded, created.Message);
        var stored = setup.Events.Get(created.Uid);
        Assert.True(stored.BookedByReserva);
        // SourceId holds the Facilitor reservation id as text.
        var id = int.Parse(stored.SourceId);
        var reservation = setup.Server.Get(id);
        Assert.Equal((1, Tomorrow9, Tomorrow9.AddMinutes(30), "Stand-up"), (reservation.ResRoom, reservation.From, reservation.To, reservation.Description));
        // A new booking is made with Option status.
        Assert.Equal((int)ReservationStatus.Option, reservation.Status);

        var confirmed = await setup.Connector.ConfirmBooking(new ConfirmBookingRequest { Uid = created.Uid });
        Assert.True(confirmed.Succeeded, confirmed.Message);
        // Confirming changes the status to Definitive.
        Assert.Equal((int)ReservationStatus.Definitive, setup.Server.Get(id).Status);

        var extended = await setup.Connector.ExtendBooking(new ExtendBookingRequest { Uid = created.Uid, Duration = 90 });
        Assert.True(extended.Succeeded, extended.Message);
        // Duration 90 is the total length from 09:00, so the reservation now ends at 10:30.
        Assert.Equal(Tomorrow9.AddMinutes(90), setup.Server.Get(id).To);
        Assert.Equal(Tomorrow9.AddMinutes(90), setup.Events.Get(created.Uid).EndTime);

        // The booking is confirmed, so a cancel that does not allow confirmed bookings is refused
        // with 400.
        Assert.Equal(400, (await setup.Connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, cancelIfConfirmed: false)).Code);
        var cancelled = await setup.Connector.CancelBooking(new CancelBookingRequest { Uid = created.Uid }, cancelIfConfirmed: true);
        Assert.True(cancelled.Succeeded, cancelled.Message);
        Assert.Null(setup.Server.Get(id));
        Assert.Null(setup.Events.Get(created.Uid));
    }

    [Fact]
    public async Task BookingACombinedRoomOverAReservedPartIsRefusedWithConflict()
    {
        await using var setup = await StandInSetup.StartAsync();
        var rooms = await setup.RoomsAsync();
        var request = new CreateBookingRequest { Time = Tomorrow9, Duration = 60, Subject = "First" };
        // Room 3 is booked from 09:00 to 10:00.
        Assert.True((await setup.Connector.CreateBooking(rooms.Single(r => r.SourceId == "3"), request)).Succeeded);

        request.Time = Tomorrow9.AddMinutes(30);
        // Room 4 includes room 3, so 09:30 to 10:30 overlaps that booking and is refused with 409.
        var clash = await setup.Connector.CreateBooking(rooms.Single(r => r.SourceId == "4"), request);

        Assert.False(clash.Succeeded);
        Assert.Equal(409, clash.Code);
    }

    [Fact]
    public async Task WrongApiKeyIsReportedByTheConnectionTest()
    {
        // The server still expects Key, but the credentials now carry a different key.
        await using var setup = await StandInSetup.StartAsync(key: "wrong");

        var result = await setup.Connector.Test();

        Assert.False(result.Success);
        Assert.Contains("Test Result Failed: Invalid API key", result.Messages);
    }
}
