/*
 * Exercises RoomFacilitiesData on a LiteDB file in a temp folder that is created for each test and
 * deleted after it. Open builds the store with a fresh in-memory cache. One test covers round
 * trips and the rules that protect related data. Another covers seeding, tidying and repair by
 * CheckData and TidyIssues. A third checks that an older database is upgraded when opened. Where a
 * test needs a state the store's API cannot make, it writes to the file through a separate shared
 * LiteDB connection.
 */
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.RoomFacilities.Data;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using LiteDB;

namespace RoomFacilities.Tests;

/// <summary>
/// xUnit creates a new instance for every test, so each test gets its own folder and database file.
/// </summary>
public class RoomFacilitiesDataTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "rf-tests-" + Guid.NewGuid());

    public RoomFacilitiesDataTests() => Directory.CreateDirectory(_dir);

    /// <summary>
    /// Runs after each test's `using` has disposed its store, so the file is no longer open.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    // As the programs build it: a DataStore from config, a shared cache.
    private RoomFacilitiesData Open(string file = "rooms.db") =>
        new RoomFacilitiesData(new DataStore { DataStoreType = DataStoreType.LiteDbFile, DataStoreName = Path.Combine(_dir, file) }, false, new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))));

    [Fact]
    public void RoomsGroupsTagsFacilitiesAndIssuesRoundTrip()
    {
        using var store = Open();
        var campus = store.AddGroup(new Group { Name = "Campus" });
        // East is a child of Campus, which gives the two-level group path used below.
        var east = store.AddGroup(new Group { Name = "East", Alias = "Science wing", ParentGroup = campus });
        var tag = store.AddTag(new Tag { Name = "AV" });
        store.AddRoom(new Room { Id = "r1", Name = "Lab 1", Enabled = true, Tags = new List<string> { "AV" }, ParentGroup = east });

        // A new enabled room gets its hidden room-type facility.
        var room = store.FindRoom("r1");
        // Adding an enabled room initialises it.
        Assert.True(room.Initialised);
        Assert.Contains(room.Facilities, f => f.Type == RoomFacility.FacilityType.RoomType);

        var screen = store.AddFacility(new RoomFacility { RoomId = "r1", Type = RoomFacility.FacilityType.Screen });
        // Seats carry the room's capacity; other facilities come one at a time.
        var seats = store.AddFacility(new RoomFacility { RoomId = "r1", Type = RoomFacility.FacilityType.Seat, Quantity = 10 });
        // Changing the seat quantity also changes the room's capacity.
        seats.Quantity = 12;
        store.UpdateFacility(seats);
        Assert.Equal(12, store.FindRoom("r1").Capacity);
        screen.Quantity = 2;
        // A screen's quantity above one is rejected on update.
        Assert.Throws<QuantityInvalidException>(() => store.UpdateFacility(screen));
        // Resets the in-memory object only; the stored screen still has quantity one.
        screen.Quantity = 1;
        var issue = store.AddIssue(new AssetIssue { FacilityId = screen.Id, Type = AssetIssue.IssueType.BlankScreen });
        Assert.Equal(issue.Id, Assert.Single(store.GetIssues("r1")).Id);
        // A second open issue of the same type on the same facility is refused.
        Assert.Throws<IssueAlreadyReportedException>(() => store.AddIssue(new AssetIssue { FacilityId = screen.Id, Type = AssetIssue.IssueType.BlankScreen }));

        // Names are joined with " > ", and the lower-case "campus" still matches, so this lookup
        // ignores case at least for the first segment.
        Assert.Equal(east.Id, store.FindGroupByName("campus > East").Id);
        // The query matches East through its alias, ignoring case.
        Assert.Equal(east.Id, Assert.Single(store.GetGroups(query: "science")).Id);
        // Rooms of child groups are found from the parent.
        Assert.Equal("r1", Assert.Single(store.GetRooms(parentGroupId: campus.Id, childGroups: true)).Id);

        // A tag in use is removed from its rooms.
        store.DeleteTag(tag.Id);
        Assert.Null(store.FindTagById(tag.Id));
        Assert.DoesNotContain("AV", store.FindRoom("r1").Tags);

        // A group with children is kept; deleting the child detaches its rooms and profiles.
        store.AddProfile(new MediaProfile { Name = "Lobby", Settings = new MediaSettings(), Groups = new List<Group> { east } });
        // Deletion is refused while Campus still has the East group under it.
        Assert.Throws<HasChildrenException>(() => store.DeleteGroup(campus.Id));
        store.DeleteGroup(east.Id);
        Assert.Null(store.FindRoom("r1").ParentGroup);
        Assert.Empty(store.GetProfiles().Single(p => p.Name == "Lobby").Groups);

        // The issue goes first, then its facility, then the room.
        store.DeleteIssue(issue.Id);
        store.DeleteFacility(screen.Id);
        store.DeleteRoom("r1");
        Assert.Null(store.FindRoom("r1"));
    }

    [Fact]
    public void CheckDataSeedsDefaultsAndTidyRemovesOldResolvedIssues()
    {
        // The file path is kept so the file can be edited directly while the store has it open.
        var file = Path.Combine(_dir, "rooms.db");
        using var store = Open();
        // Resetting with no Default theme yet adds it.
        store.ResetThemeSettings(false);
        // On an empty database this seeds one Default group, three profiles and, with the reset
        // above, a single default theme.
        store.CheckData();
        Assert.Equal("Default", Assert.Single(store.GetGroups()).Name);
        Assert.Equal(new[] { "Education", "Hospitality", "Standard" }, store.GetProfiles().Select(p => p.Name).OrderBy(n => n));
        Assert.True(Assert.Single(store.GetThemeSettings()).IsDefault);

        store.AddRoom(new Room { Id = "r1", Name = "Lab 1", Enabled = true });
        // The new room's only facility is its room-type facility, so Single finds it.
        var facilityId = store.FindRoom("r1").Facilities.Single().Id;
        var old = store.AddIssue(new AssetIssue { FacilityId = facilityId, Type = AssetIssue.IssueType.Other, Resolved = true });
        var recent = store.AddIssue(new AssetIssue { FacilityId = facilityId, Type = AssetIssue.IssueType.Other, Resolved = true });
        // Connection=shared lets this second connection open the file the store already uses.
        using (var db = new LiteDatabase($"filename={file};Connection=shared"))
        {
            var issues = db.GetCollection("issues");
            var doc = issues.FindById(old.Id);
            // Backdates only the first resolved issue, by two months. TidyIssues removes it and
            // keeps the other, which was resolved just now.
            doc["ModifiedDate"] = DateTime.UtcNow.AddMonths(-2);
            issues.Update(doc);
        }

        store.TidyIssues();
        Assert.Equal(recent.Id, Assert.Single(store.GetIssues("r1", includeResolved: true)).Id);

        // Issues of an older release carry no facility id: CheckData takes it from the facility
        // that lists the issue, and passes over an issue whose facility is gone.
        var screen = store.AddFacility(new RoomFacility { RoomId = "r1", Type = RoomFacility.FacilityType.Screen });
        var listed = store.AddIssue(new AssetIssue { FacilityId = screen.Id, Type = AssetIssue.IssueType.BlankScreen });
        var orphan = store.AddIssue(new AssetIssue { FacilityId = facilityId, Type = AssetIssue.IssueType.Other });
        using (var db = new LiteDatabase($"filename={file};Connection=shared"))
        {
            var issues = db.GetCollection("issues");
            foreach (var doc in new[] { issues.FindById(listed.Id), issues.FindById(orphan.Id) })
            {
                // Clearing FacilityId copies the shape of an older release's issue.
                doc["FacilityId"] = BsonValue.Null;
                issues.Update(doc);
            }
            // Deleting the room-type facility leaves the orphan issue with no facility that lists
            // it.
            db.GetCollection("facilities").Delete(facilityId);
        }
        store.CheckData();
        // The listed issue gets its facility id back from the screen. The orphan causes no
        // failure.
        Assert.Equal(screen.Id, store.FindIssue(listed.Id).FacilityId);
    }

    [Fact]
    public void OldDatabaseWithRoomsIsUpgradedOnOpen()
    {
        var file = Path.Combine(_dir, "old.db");
        // A plain connection, closed before the store opens the same file.
        using (var db = new LiteDatabase($"filename={file}"))
        {
            var rooms = db.GetCollection("rooms");
            // r2's creation time is 22 hours earlier than r1's, which fixes the order of the two
            // sorts below.
            rooms.Insert(new BsonDocument { ["_id"] = "r1", ["Name"] = "Lab 1", ["Enabled"] = true, ["CreationDate"] = new DateTime(2024, 1, 2, 10, 0, 0, DateTimeKind.Utc) });
            rooms.Insert(new BsonDocument { ["_id"] = "r2", ["Name"] = "Lab 2", ["Enabled"] = true, ["CreationDate"] = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc) });
            db.GetCollection("groups").Insert(new BsonDocument { ["_id"] = "g1", ["Name"] = "Campus" });
            // Marks the file with an older schema version than the store expects.
            db.UserVersion = 10;
        }

        using var store = Open("old.db");
        Assert.Equal("Lab 1", store.FindRoom("r1").Name);
        Assert.Equal(new[] { "r2", "r1" }, store.GetRooms(sortBy: SortOptions.LeastRecent).Select(r => r.Id));
        Assert.Equal(new[] { "r1", "r2" }, store.GetRooms(sortBy: SortOptions.MostRecent).Select(r => r.Id));
        // Read-only and shared, so it can check the file while the store still has it open.
        using var check = new LiteDatabase($"filename={file};Connection=shared;ReadOnly=true");
        // Opening the store has raised the stored version from 10 to 15.
        Assert.Equal(15, check.UserVersion);
    }
}
