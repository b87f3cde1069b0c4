using LiteDB;
using Belrofen.Common;
using Belrofen.LiteDbSupport;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Semver;
using Serilog;

namespace Belrofen.Reserva.RoomFacilities.Data;

internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
{
    private const ushort DatabaseVersion = 15;

    private readonly string _connectionString;
    private readonly string _readOnlyConnectionString;
    
    private readonly bool _readOnly;

    private readonly MemoryStreamWithTimestamp _dbMem;

    private const string RoomCollection = "rooms";
    private const string FacilityCollection = "facilities";
    private const string IssuesCollection = "issues";
    private const string GroupCollection = "groups";
    private const string TagCollection = "tags";
    private const string ProfileCollection = "profiles";
    private const string MediaCollection = "media";
    private const string ThemeSettingsCollection = "themeSettings";

    private static readonly Dictionary<string, object> _locks = new();
    private static readonly object _lock = new();
    private static readonly HashSet<string> _initialised = new();

    private bool disposedValue;

    internal string DbFile { get; }

    static RoomFacilitiesDataStoreLiteDb()
    {
        // Register semantic versioning
        var mapper = BsonMapper.Global;
        // SemVersion is stored as a Major/Minor/Patch document; anything else, such as prerelease
        // text, is not kept and is lost on reading back.
        mapper.RegisterType<SemVersion>
        (
            ver => new BsonDocument()
            {
                ["Major"] = (int)ver.Major,
                ["Minor"] = (int)ver.Minor,
                ["Patch"] = (int)ver.Patch
            },
            bson =>
            {
                var doc = bson.AsDocument;
                return new SemVersion(doc["Major"].AsInt32, doc["Minor"].AsInt32, doc["Patch"].AsInt32);
            }
        );

        // DbRef stores only the ids of related records, so the referenced records must be saved in
        // their own collections.
        mapper.Entity<Room>()
            .DbRef(x => x.Facilities, FacilityCollection);
        mapper.Entity<Room>()
            .DbRef(x => x.ParentGroup, GroupCollection);

        mapper.Entity<Group>()
            .DbRef(x => x.ParentGroup, GroupCollection);
        
        mapper.Entity<RoomFacility>()
            .DbRef(x => x.Issues, IssuesCollection);
        
        mapper.Entity<MediaProfile>()
            .DbRef(x => x.Groups, GroupCollection);
        mapper.Entity<MediaProfile>()
            .DbRef(x => x.Tags, TagCollection);
        
        mapper.Entity<ThemeSettings>()
            .DbRef(x => x.Groups, GroupCollection);
        mapper.Entity<ThemeSettings>()
            .DbRef(x => x.Tags, TagCollection);
        
        // Ignored properties are not persisted and read back as their defaults.
        mapper.Entity<Room>()
            .Ignore(x => x.GroupNamePath)
            .Ignore(x => x.Capacity)
            .Ignore(x => x.EffectiveTimeZone)
            .Ignore(x => x.EffectiveWorkHours);

        mapper.Entity<RoomFacility>()
            .Ignore(x => x.ValidIssueTypes);

        mapper.Entity<Group>()
            .Ignore(x => x.GroupNamePath)
            .Ignore(x => x.ChildGroups);

        // Deprecated properties.
        mapper.Entity<Room>()
            .Ignore(x => x.DisplayName);
        mapper.Entity<Group>()
            .Ignore(x => x.DisplayName);
    }
    
    /// <summary>
    /// Paths are made absolute so that different spellings of one file share the same
    /// initialisation key.
    /// </summary>
    public RoomFacilitiesDataStoreLiteDb(string dbFile, bool readOnly = false)
    {
        if (string.IsNullOrEmpty(dbFile))
        {
            throw new ArgumentNullException(nameof(dbFile));
        }
        
        DbFile = Path.GetFullPath(dbFile);
        // Shared connection mode lets several instances open the same file in turn.
        _connectionString =
            $"filename={DbFile};Connection=shared";
        
        _readOnlyConnectionString = $"{_connectionString};ReadOnly=true";

        
        _readOnly = readOnly;
        
        InitDatabase();
    }

    public RoomFacilitiesDataStoreLiteDb()
    {
        _dbMem = new MemoryStreamWithTimestamp();
    }

    internal void InitDatabase()
    {
        // Serialises initialisation and checks across all instances; the static _initialised set
        // makes each database file run its upgrades only once per process.
        lock (Lock)
        {
            // The in-memory constructor leaves DbFile null, so all such instances share the empty
            // key.
            var key = DbFile ?? "";
            if (_initialised.Contains(key))
                return;

            // Read-only opens never create or upgrade the file; they only verify that it exists
            // and has a valid format.
            if (_readOnly)
            {
                if (!File.Exists(DbFile))
                {
                    throw new RoomFacilitiesDataStoreException(
                        "RoomFacility - Database not found: " + DbFile);
                }
                if (!LiteDBUtils.IsDatabaseVersionValid(DbFile))
                {
                    throw new RoomFacilitiesDataStoreException(
                        "RoomFacility - Invalid database format: " + DbFile);
                }            
            }
            else
            {
                // A new file is allowed and is created by GetDatabase below; an existing file with
                // the wrong format is refused rather than overwritten.
                if (File.Exists(DbFile) &&
                    !LiteDBUtils.IsDatabaseVersionValid(DbFile))
                {
                    throw new RoomFacilitiesDataStoreException(
                        "RoomFacility - Invalid database format: " + DbFile);
                }

                using var db = GetDatabase();
                var roomCollection = db.GetCollection<Room>(RoomCollection, BsonAutoId.Int32);
                var groupCollection = db.GetCollection<Group>(GroupCollection, BsonAutoId.Int32);
                var tagCollection = db.GetCollection<Tag>(TagCollection, BsonAutoId.Int32);
                var facilitiesCollection = db.GetCollection<RoomFacility>(FacilityCollection, BsonAutoId.Int32);
                var profileCollection = db.GetCollection<MediaProfile>(ProfileCollection, BsonAutoId.Int32);
                var mediaCollection = db.GetCollection<Media>(MediaCollection, BsonAutoId.Int32);
                var themeSettingsCollection = db.GetCollection<ThemeSettings>(ThemeSettingsCollection, BsonAutoId.Int32);
                var issuesCollection = db.GetCollection<AssetIssue>(IssuesCollection, BsonAutoId.Int32);


                // Upgrade steps are gated on UserVersion, so each runs only on databases older
                // than its step; UserVersion is raised only in the last block.
                if (db.UserVersion < 2)
                {
                    // Rename group with name "Data Sources" and no parent to "root" as RC 3.4 default root group was renamed from "Data Sources" to "root"
                    var ds = groupCollection.FindOne(g => g.Name == "Data Sources" && g.ParentGroup != null && string.IsNullOrEmpty(g.ParentGroup.Id));
                    if (ds != null)
                    {
                        ds.Name = Constants.DefaultRootRoomGroup;
                        groupCollection.Update(ds);
                    }
                }

                if (db.UserVersion < 11)
                {
                    // All re-saves share one transaction, so a failure leaves none of them
                    // half-applied.
                    db.BeginTrans();
                    // Need to trigger a re-save of all rooms, tags and groups so they will be written with Localised names.
                    foreach (var room in roomCollection.FindAll().ToList())
                    {
                        roomCollection.Update(room);
                    }
                    foreach (var group in groupCollection.FindAll().ToList())
                    {
                        groupCollection.Update(group);
                    }
                    foreach (var tag in tagCollection.FindAll().ToList())
                    {
                        tagCollection.Update(tag);
                    }
                    db.Commit();
                }
                if (db.UserVersion < 15)
                {
                    EnsureIndexes(roomCollection);
                    EnsureIndexes(groupCollection);
                    EnsureIndexes(tagCollection);
                    EnsureIndexes(facilitiesCollection);
                    EnsureIndexes(profileCollection);
                    EnsureIndexes(mediaCollection);
                    EnsureIndexes(themeSettingsCollection);
                    EnsureIndexes(issuesCollection);
                    // Sets the stored version to DatabaseVersion (15); raising that constant
                    // without a new block gated below it still skips existing work on newer files.
                    db.UserVersion = DatabaseVersion;
                }
            }

            _initialised.Add(key);
        }
    }

    /// <summary>
    /// Checks the data in the database to ensure it is consistent. 
    /// </summary>
    /// <param name="validConnectionIds">List of valid connection ids for connectors. If provided then rooms marked with connection id but not present
    /// will be deleted.</param>
    public void CheckData(IEnumerable<string>? validConnectionIds = null)
    {
        try
        {
            lock (Lock)
            {
                using var db = GetDatabase();

                // get all rooms
                var allRooms = GetRooms(db);
                
                // Seems like there was a bug where room facilities were not deleted with the Room. Check for these orphans and delete them
                Log.Debug("Tidy orphan rooms");

                // Likely cause of this would be that a connection was deleted and rooms were not removed.
                if (validConnectionIds != null && validConnectionIds.Any())
                {
                    // Rooms with no ConnectionId count as orphans too, so once any valid id list
                    // is given, every room without a connection is deleted.
                    var orphanConnectorRooms = allRooms
                        .Where(r => String.IsNullOrEmpty(r.ConnectionId) || !(validConnectionIds).Contains(r.ConnectionId))
                        .Select(r => r.Id)
                        .ToList();

                    if (orphanConnectorRooms.Any())
                    {
                        db.BeginTrans();
                        DeleteRooms(db, orphanConnectorRooms!);
                        db.Commit();
                        // Reload after each committed repair so later checks see the rows as they
                        // now stand, not the stale list.
                        allRooms = GetRooms(db);
                    }
                }
                
                Log.Debug("Check uninitialised rooms");
                // Lazy query over allRooms; ToList below takes a snapshot because InitialiseRoom
                // changes Initialised on the very objects being filtered.
                var uninitialisedRooms = allRooms.Where(r => r.Initialised == false);
                if (uninitialisedRooms.Any())
                {
                    // Attempt to initialise rooms that have initialisation failures.
                    db.BeginTrans();
                    foreach (var uninitialisedRoom in uninitialisedRooms.ToList())
                    {
                        if (uninitialisedRoom.Enabled)
                        {
                            InitialiseRoom(db, uninitialisedRoom);
                        }

                        // If still uninitialised, remove the facilities
                        if (!uninitialisedRoom.Initialised && uninitialisedRoom.Facilities != null && uninitialisedRoom.Facilities.Any())
                        {
                            DeleteFacilitiesInRoom(db, uninitialisedRoom.Id);
                        }
                    }
                    db.Commit();
                    allRooms = GetRooms(db); // likely this will have been updated.
                }

                Log.Debug("Check room aliases");
                // A stored Alias equal to Name marks records written by the old client; re-saving
                // through UpdateRoom rewrites them in the current shape.
                var roomsMissingAlias = allRooms.Where(r => r.Alias == r.Name);
                if (roomsMissingAlias.Any())
                {
                    // Deal with RC 3.5 location where Dx client had a boolean Alias flag and would serialise rooms with name only, unless it had an alias.
                    db.BeginTrans();
                    foreach (var room in roomsMissingAlias.ToList())
                    {
                        UpdateRoom(db, room);
                    }
                    db.Commit();
                    allRooms = GetRooms(db); // likely this will have been updated.
                }

                Log.Debug("Check room tags");
                var roomsMissingTags = allRooms.Where(r => !string.IsNullOrEmpty(r.DataSource) && !r.Tags.Any(t => t.Equals(r.DataSource, StringComparison.OrdinalIgnoreCase)));
                if (roomsMissingTags.Any())
                {
                    // Deal with RC 3.5 location where Tags were added for datasource.
                    db.BeginTrans();
                    foreach (var room in roomsMissingTags.ToList())
                    {
                        // FindTagByName can return null here despite the null-forgiving operator;
                        // a missing tag is created instead, so every room leaving this loop
                        // carries a tag named after its DataSource.
                        var tag = FindTagByName(db, room.DataSource)!;
                        if (tag != null)
                        {
                            if (string.IsNullOrEmpty(tag.Description)) // Just in case tag used for something else and does have description.
                            {
                                tag.Description = $"Tag for '{room.DataSource}' connector type";
                                UpdateTag(db, tag);
                            }
                        }
                        else
                        {
                            AddTag(db, new Tag()
                            {
                                Name = room.DataSource!,
                                Description = $"Tag for '{room.DataSource}' connector type"
                            });
                        }
                        // The tag is added by exact DataSource text, while the selection above
                        // compares case-insensitively, so a room is selected only when no tag
                        // matches in any casing.
                        room.Tags.Add(room.DataSource!);
                        UpdateRoom(db, room);
                    }
                    db.Commit();
                }

                Log.Debug("Check issues");
                var missingIssueFacility = GetIssues(db!, null, null)
                    .Where(i => string.IsNullOrEmpty(i.FacilityId));
                if (missingIssueFacility.Any())
                {
                    // Deal with RC 3.5. change of work inventory to no longer store facility id in issue, but instead collect from database.
                    db.BeginTrans();
                    foreach (var issue in missingIssueFacility.ToList())
                    {
                        // An issue that no facility references any more is left as it is.
                        var facility = FindFacilityForIssue(db, issue.Id);
                        if (facility == null)
                            continue;
                        issue.FacilityId = facility.Id;
                        UpdateIssue(db, issue);
                    }
                    db.Commit();
                }
                
                var allGroups = GetGroups(db);
                Log.Debug("Check group aliases");
                var groupsMissingAlias = allGroups.Where(r => r.Alias == r.Name);
                if (groupsMissingAlias.Any())
                {
                    // Deal with RC 3.5 location where Dx client had a boolean Alias flag and would serialise Groups with name only, unless it had an alias.
                    db.BeginTrans();
                    foreach (var group in groupsMissingAlias.ToList())
                    {
                        UpdateGroup(db, group);
                    }
                    db.Commit();
                }
                
                Log.Debug("Check theme settings");
                // The query is lazy, so each evaluation re-reads settings that are still unnamed;
                // SetNextSettingsName therefore checks candidate names only against other unnamed
                // settings, not against names already stored.
                var settingsMissingName = GetThemeSettings(db).OrderBy(s => s.CreationDate).Where(s => String.IsNullOrEmpty(s.Name));
                if (settingsMissingName.Any())
                {
                    var count = 1;
                    // Deal with RC 3.5.1 to give all settings a name.
                    db.BeginTrans();
                    foreach (var settings in settingsMissingName.ToList())
                    {
                        // The returned count is the number actually used, and the increment below
                        // moves past it. Example: if "Settings 1" is taken, this call returns 2,
                        // count becomes 3, and the next setting starts trying at "Settings 3".
                        count = SetNextSettingsName(count, settings, settingsMissingName);
                        UpdateThemeSettings(db, settings);
                        count++;
                    }
                    db.Commit();
                }

                // Check for multiple settings connected to same Media. In RC 3.5.1 if connection settings were changed it would force insertion of new settings.
                foreach (var settings in GetThemeSettings(db))
                {
                    var groups = settings.Groups != null ? settings.Groups.Distinct() : Enumerable.Empty<Group>();
                    var tags = settings.Tags != null ? settings.Tags.Distinct() : Enumerable.Empty<Tag>();
                    // A DbRef list shorter after Distinct means duplicate references; re-saving
                    // the record is what rewrites the list.
                    if (settings.Groups != null && groups.Count() < settings.Groups.Count ||
                        settings.Tags != null && tags.Count() < settings.Tags.Count)
                    {
                        db.BeginTrans();
                        UpdateThemeSettings(db, settings);
                        db.Commit();
                    }
                }

                // Check no duplicate settings in profiles
                Log.Debug("Check profiles");
                foreach (var profile in GetProfiles(db,null))
                {
                    var groups = profile.Groups != null ? profile.Groups.Distinct() : Enumerable.Empty<Group>();
                    var tags = profile.Tags != null ? profile.Tags.Distinct() : Enumerable.Empty<Tag>();
                    if (profile.Groups != null && groups.Count() < profile.Groups.Count ||
                        profile.Tags != null && tags.Count() < profile.Tags.Count)
                    {
                        db.BeginTrans();
                        UpdateProfile(db, profile);
                        db.Commit();
                    }
                }
            }
        }
        catch (LiteException exception)
        {
            throw new RoomFacilitiesDataStoreException("Error on checking room facility data in database: " + exception.Message, exception);
        }
    }

    /// <summary>
    /// Sets the next available default settings name depending on what's available in the repository.
    /// </summary>
    /// <param name="n">Count of names this will try.</param>
    /// <param name="settings">Settings to change</param>
    /// <param name="allSettings">List of settings that have been set.</param>
    /// <returns>First count/n int that can be used which doesn't match any other setting in database.</returns>
    private int SetNextSettingsName(int n, ThemeSettings settings, IEnumerable<ThemeSettings> allSettings)
    {
        var name = $"Settings {n}";
        if (allSettings.Any(s => name.Equals(s.Name, StringComparison.OrdinalIgnoreCase)))
        {
            // Try again:
            return SetNextSettingsName(n + 1, settings, allSettings);
        }

        settings.Name = name;
        return n;
    }

    private void EnsureIndexes(ILiteCollection<Room> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.Id, true);
        collection.EnsureIndex(d => d.Name);
        collection.EnsureIndex(d => d.Alias);
        collection.EnsureIndex(d => d.Enabled);
    }

    private void EnsureIndexes(ILiteCollection<Group> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.Id, true);
        collection.EnsureIndex(d => d.Name);
        collection.EnsureIndex(d => d.Alias);
    }
    private void EnsureIndexes(ILiteCollection<Tag> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.Id, true);
        collection.EnsureIndex(d => d.Name, true);
    }
    /// <summary>
    /// Only RoomId is indexed for facilities, with no unique Id index as the other collections
    /// have.
    /// </summary>
    private  void EnsureIndexes(ILiteCollection<RoomFacility> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.RoomId);
    }

    private  void EnsureIndexes(ILiteCollection<MediaProfile> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.Id, true);
        // Profile names must be unique within the collection.
        collection.EnsureIndex(d => d.Name, true);
    }

    private  void EnsureIndexes(ILiteCollection<Media> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.Id, true);
        collection.EnsureIndex(d => d.Name);
        collection.EnsureIndex(d => d.Version);
    }

    private  void EnsureIndexes(ILiteCollection<ThemeSettings> collection)
    {
        // This ensures that index is created if it doesn't exist, but if it does, it does not update it.
        // Should be fine until we change the indexes
        collection.EnsureIndex(d => d.Id, true);
        collection.EnsureIndex(d => d.MediaName);
        collection.EnsureIndex(d => d.MediaVersion);
    }

}
