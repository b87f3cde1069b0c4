/*
 * Tests the analytics store end to end. A read-write instance writes rooms, groups, bookings and
 * faults to a LiteDB file in a per-test temporary folder. A second instance opened with Read scope
 * on the same file then reads usage, utilisation, reference data and faults back. Every store is
 * opened through Open with a TestLicence, so the licence decides whether the store is available
 * and how many rooms it keeps. The fixed UTC day and the 09:00-17:00 work hours from Room produce
 * the expected figures. One test instead calls Utils.GetRooms directly on an in-memory group tree.
 */
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Model.Analytics;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Shared.Tests;
using AnalyticsApi = Belrofen.Reserva.Analytics.Analytics;

namespace RoomFacilities.Tests;

public class AnalyticsTests : IDisposable
{
    /// <summary>
    /// UTC midnight of one day. Bookings are hour offsets from it, and queries pass it as both
    /// fromDate and toDate, so each query covers exactly that day.
    /// </summary>
    private static readonly DateTime Day = new DateTime(2025, 3, 4, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// xUnit creates a new class instance per test, so each test gets its own folder and its own
    /// database file.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "analytics-tests-" + Guid.NewGuid());

    public AnalyticsTests() => Directory.CreateDirectory(_dir);

    /// <summary>
    /// Runs after the test's using-declared stores have been disposed at the end of the test
    /// method, so the database file is no longer open when the folder is removed.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    // Opens the store as the worker does, past the licence check with the test's own licence manager.
    private AnalyticsApi Open(TestLicence licences, AnalyticsApi.Scope scope = AnalyticsApi.Scope.ReadWrite)
    {
        // Each instance gets its own memory cache. A reader therefore cannot see values cached by
        // the writer and must read the shared file.
        var analytics = new AnalyticsApi(new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())))) { LicensingManager = licences };
        // Writer and reader both use the same file name in the same folder, which is how a
        // Read-scope instance opened later sees the writer's data.
        analytics.Initialise(DataStoreType.LiteDb, scope, "customer-1", Path.Combine(_dir, "analytics.db"));
        return analytics;
    }

    // Work hours 09:00-17:00 inherited from the room's group (the room sets none of its own).
    private static AnalyticsRoom Room(string id)
    {
        // Every day of the week, weekends included, gets the same hours. Whatever weekday Day
        // falls on therefore has 8 work hours.
        var hours = Enum.GetValues<DayOfWeek>().ToDictionary(d => d, _ => new DateUtils.StartEndHours { Start = TimeSpan.FromHours(9), End = TimeSpan.FromHours(17) });
        // Both time zones are UTC, so booking times given in UTC line up with the work hours
        // unchanged.
        return new AnalyticsRoom { Id = id, Name = "Room " + id, AnalyticsEnabled = true, TimeZone = "UTC", EffectiveTimeZone = "UTC", EffectiveWorkHours = hours };
    }

    [Fact]
    public void UsageAndUtilisationOfRoomWithBookings()
    {
        // The large RoomLimit keeps the room cap out of the way. With RoomAnalytics licensed, the
        // store is expected to report itself available.
        using var writer = Open(new TestLicence(LicenseProperty.RoomAnalytics) { RoomLimit = 9999999 });
        Assert.True(writer.IsAvailable);
        writer.SetRooms(new[] { Room("r1") });
        // b1 runs 15:00-18:00, which is 180 minutes. b2 runs 14:00-15:00 but is cancelled.
        writer.LogBookings(new[]
        {
            new BookingEvent { EventUid = "b1", RoomUid = "r1", Organiser = "ann", StartUtc = Day.AddHours(15), EndUtc = Day.AddHours(18) },
            new BookingEvent { EventUid = "b2", RoomUid = "r1", Organiser = "bob", StartUtc = Day.AddHours(14), EndUtc = Day.AddHours(15), Cancelled = true },
        });

        // Read as the web API does: a read-only instance on the file the worker writes.
        using var analytics = Open(new TestLicence(LicenseProperty.RoomAnalytics) { RoomLimit = 9999999 }, AnalyticsApi.Scope.Read);
        var rooms = new[] { "r1" };
        var usage = analytics.GetRoomUsage(rooms, fromDate: Day, toDate: Day).ToList();
        var ann = Assert.Single(usage, u => u.Organiser == "ann");
        // Usage counts b1's full 180 minutes, including the 17:00-18:00 hour that lies outside
        // work hours.
        Assert.Equal(180, ann.SumDuration);
        Assert.Equal(1, ann.EventCount);
        // The cancelled booking's organiser still gets a row, but with an EventCount of 0.
        Assert.Equal(0, Assert.Single(usage, u => u.Organiser == "bob").EventCount);

        var summary = analytics.GetRoomMetricsSummary(rooms, fromDate: Day, toDate: Day);
        // TotalBookings leaves out the cancelled b2, which is counted separately in
        // CancelledBookings.
        Assert.Equal(1, summary.TotalBookings);
        Assert.Equal(1, summary.CancelledBookings);
        Assert.Equal(180, summary.Usage);
        Assert.Equal(25m, summary.Utilisation); // 2 of 8 work hours; 17:00-18:00 is outside

        var byHour = analytics.GetAvgUtilisationByHour(rooms, fromDate: Day, toDate: Day).ToDictionary(h => h.Hour, h => h.AvgUtilisation);
        // Hours 15 and 16 fall inside both b1 and work hours, giving 100. Hour 17 is booked but
        // outside work hours, giving 0. Hour 14 held only the cancelled booking, giving 0.
        Assert.Equal(100m, byHour[15]);
        Assert.Equal(100m, byHour[16]);
        Assert.Equal(0m, byHour[17]);
        Assert.Equal(0m, byHour[14]);
    }

    [Fact]
    public void UtilisationForRangeWithNoBookingsIsZero()
    {
        using var analytics = Open(new TestLicence(LicenseProperty.RoomAnalytics) { RoomLimit = 9999999 });
        analytics.SetRooms(new[] { Room("r1") });

        var rooms = new[] { "r1" };
        // With no bookings, every hourly bucket is 0, the one-day range yields a single monthly
        // bucket of 0, and the summary counts no bookings.
        Assert.All(analytics.GetAvgUtilisationByHour(rooms, fromDate: Day, toDate: Day), h => Assert.Equal(0m, h.AvgUtilisation));
        Assert.Equal(0m, Assert.Single(analytics.GetAvgUtilisationByMonth(rooms, fromDate: Day, toDate: Day)).AvgUtilisation);
        Assert.Equal(0, analytics.GetRoomMetricsSummary(rooms, fromDate: Day, toDate: Day).TotalBookings);
    }

    [Fact]
    public void ReferenceDataAndFaultsReachTheReader()
    {
        using var writer = Open(new TestLicence(LicenseProperty.RoomAnalytics) { RoomLimit = 9999999 });
        writer.SetGroups(new[] { new AnalyticsGroup { Id = "g1", Name = "East" }, new AnalyticsGroup { Id = "g2", Name = "West" } });
        // The second call lists only g1. The reader later sees only g1, so each SetGroups call
        // replaces the whole set; SetRooms at 91 is expected to behave the same way.
        writer.SetGroups(new[] { new AnalyticsGroup { Id = "g1", Name = "East" } });
        writer.SetRooms(new[] { Room("r1"), Room("r2") });
        writer.SetRooms(new[] { Room("r1") });
        writer.LogResourceFault(new ResourceFaultEvent { EventUid = "f1", RoomUid = "r1", TimeReportedUtc = Day.AddHours(10), FacilityType = "screen", IssueType = "blankScreen" });

        using var reader = Open(new TestLicence(LicenseProperty.RoomAnalytics) { RoomLimit = 9999999 }, AnalyticsApi.Scope.Read);
        Assert.Equal("g1", Assert.Single(reader.GetGroups()).Id);
        Assert.Equal("r1", Assert.Single(reader.GetRooms()).Id);
        var fault = Assert.Single(reader.GetRoomFaults(fromDate: Day, toDate: Day));
        // The fault's RoomId and IssueType are read back from the RoomUid and IssueType that were
        // logged.
        Assert.Equal(("r1", "blankScreen"), (fault.RoomId, fault.IssueType));
    }

    [Fact]
    public void GroupFilterReachesRoomsInEveryChildGroup()
    {
        // A campus with 1,200 buildings (one level deep); the last building holds the room.
        var groups = new List<AnalyticsGroup> { new AnalyticsGroup { Id = "campus" } };
        // Creates 1,200 sibling groups under campus. The room sits in the last one, so the filter
        // must reach every child and not just the first few.
        groups.AddRange(Enumerable.Range(0, 1200).Select(i => new AnalyticsGroup { Id = "b" + i, ParentGroupId = "campus" }));
        var room = Room("r1");
        room.ParentGroupId = "b1199";

        // Filters by the group id "campus" alone; the room is expected to be found even though its
        // own parent is b1199.
        var found = Belrofen.Reserva.Analytics.Utils.GetRooms(new[] { room }, groups, null, new[] { "campus" }, null);
        Assert.Equal("r1", Assert.Single(found).Id);
    }

    [Fact]
    public void LicenceGatesTheStoreAndLimitsRooms()
    {
        // A TestLicence with no features leaves RoomAnalytics unlicensed, and the store reports
        // itself unavailable.
        using (var unlicensed = Open(new TestLicence()))
        {
            Assert.False(unlicensed.IsAvailable);
        }

        using var analytics = Open(new TestLicence(LicenseProperty.RoomAnalytics) { RoomLimit = 1 });
        analytics.SetRooms(new[] { Room("r1"), Room("r2") });
        // With RoomLimit 1, only one of the two rooms passed in is kept.
        Assert.Single(analytics.GetRooms());
    }
}
