/*
 * Stores one customer's analytics data in a LiteDB database, backed either by a file opened in
 * shared mode (optionally read-only) or by an in-memory stream. Each customer gets its own set of
 * collections, named from the collection kind plus the customer ID. One config collection holds an
 * entry per customer with last-modified timestamps. Init must succeed before other calls, because
 * it resolves or creates the customer config and sets the collection names; in writable mode it
 * also builds indexes and stamps the database version. Write methods run inside a LiteDB
 * transaction and bump the matching config timestamp, which GetLastModified reads back so clients
 * can detect changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Model.Analytics;
using LiteDB;
using Serilog;

namespace Belrofen.Reserva.Analytics.Data;
internal class AnalyticsDataStoreLiteDb : IAnalyticsDataStore, IDisposable
{
    /// <summary>
    /// Picks which connection string the Database property opens and whether Init may create config
    /// entries, fix dates and build indexes.
    /// </summary>
    public bool _readOnly;
    /// <summary>
    /// Init compares this with the database's UserVersion; while the stored value is lower, Init
    /// ensures every index and then writes this value back, so the index pass runs once per file.
    /// </summary>
    private const ushort DatabaseVersion = 10;
    private readonly string _connectionString;
    private readonly string _readOnlyConnectionString;
    /// <summary>
    /// Guards only the lazy creation of _database; callers take _staticLock first and this second,
    /// and keeping that order everywhere avoids two threads waiting on each other.
    /// </summary>
    private readonly object _instanceLock = new();
    private readonly string _dbFile;
    private LiteDatabase? _database;
    /// <summary>
    /// Static, so one lock is shared by every instance in the process; it serializes all reads and
    /// writes even when several customers' stores point at the same file.
    /// </summary>
    private static readonly object _staticLock = new();
    /// <summary>
    /// Set only by the in-memory constructor; when present, Database opens over this stream and the
    /// file connection strings stay null.
    /// </summary>
    private readonly MemoryStream? _dbMem;

    public bool IsAvailable { get; private set; }
    /// <summary>
    /// Opens the connection on first use and reuses it afterwards. UtcDate makes LiteDB hand back
    /// DateTime values as UTC, which the UTC comparisons in the query methods depend on.
    /// </summary>
    private LiteDatabase Database
    {
        get
        {
            lock (_instanceLock)
            {
                if (_database == null)
                {
                    if (_dbMem != null)
                    {
                        _database = new LiteDatabase(_dbMem) { UtcDate = true };
                    }
                    else
                    {
                        _database = new LiteDatabase(_readOnly ? _readOnlyConnectionString : _connectionString) { UtcDate = true };
                    }
                }

                return _database;
            }
        }
    }
    /// <summary>
    /// May start empty; ConfigureCustomer replaces an empty value with the ID from the oldest
    /// stored config or, for a new writable database, a fresh GUID.
    /// </summary>
    private string CustomerId { get; set; }

    /// <summary>
    /// These names stay null until InitCollectionNames runs during Init, so data methods called
    /// before Init have no collection name to use.
    /// </summary>
    private string BookingCollection { get; set; } = null!;
    private string ResourceFaultCollection { get; set; } = null!;
    private string RoomDataCollection { get; set; } = null!;
    private string GroupCollection { get; set; } = null!;
    private string TagCollection { get; set; } = null!;
    private readonly string ConfigCollection = "config"; // this has no customer ID in details
    /// <summary>
    /// Filled as a side effect of GetAllRooms with the IDs of every stored room; it stays null
    /// until that method runs.
    /// </summary>
    public HashSet<string>? RoomIds { get; set; } = null;

    /// <summary>
    /// Runs once per process and changes the global mapper, so EventUid becomes the document _id
    /// for the event types. That makes the EventUid existence checks in LogEvents id lookups, and
    /// DisplayName is never stored or read back.
    /// </summary>
    static AnalyticsDataStoreLiteDb()
    {
        BsonMapper.Global.Entity<RoomEvent>().Id(x => x.EventUid);
        BsonMapper.Global.Entity<BookingEvent>().Id(x => x.EventUid);
        BsonMapper.Global.Entity<ResourceFaultEvent>().Id(x => x.EventUid);
        // Ignore display name as we don't want this as it's computed property and can change over time.
        BsonMapper.Global.Entity<AnalyticsRoom>().Ignore(x => x.DisplayName);
    }
    /// <summary>
    /// The file path is made absolute before it goes into the connection string. The read-only
    /// string is the shared-mode string with ReadOnly=true appended, so both modes open the same
    /// file.
    /// </summary>
    public AnalyticsDataStoreLiteDb(string customerId, bool readOnly, string dbFile)
    {
        CustomerId = customerId;
        _readOnly = readOnly;
        _dbFile = Path.GetFullPath(dbFile);
        _connectionString = "filename=" + _dbFile + ";Connection=shared";
        _readOnlyConnectionString = _connectionString + ";ReadOnly=true";
    }

    /// <summary>
    /// In-memory store: _readOnly stays false, so Init always takes the writable path and creates
    /// the customer config if it is missing; _dbFile stays null.
    /// </summary>
    public AnalyticsDataStoreLiteDb(string customerId)
    {
        CustomerId = customerId;
        _dbMem = new MemoryStream();
    }

    /// <summary>
    /// Must run after ConfigureCustomer, because that call can change CustomerId and every
    /// collection name is derived from it.
    /// </summary>
    private void InitCollectionNames()
    {
        BookingCollection = GetCollectionName(Collection.Booking);
        ResourceFaultCollection = GetCollectionName(Collection.ResourceFault);
        RoomDataCollection = GetCollectionName(Collection.RoomData);
        GroupCollection = GetCollectionName(Collection.Group);
        TagCollection = GetCollectionName(Collection.Tag);
    }

    /// <summary>
    /// Collections are specific to each customer as these can be merged together
    /// </summary>
    /// <param name="collection"></param>
    /// <returns></returns>
    private string GetCollectionName(Collection collection)
    {
        // Hyphens become underscores, so a customer ID "ab-12" with Collection.Booking yields the
        // camel-cased enum name followed by "_ab_12".
        string customerId = CustomerId.Replace('-', '_');
        return collection.ToString().CamelCaseString() + "_" + customerId;

    }

    /// <summary>
    /// Idempotent: once IsAvailable is true, later calls return straight away. Any exception leaves
    /// IsAvailable false, so Init can be called again. LiteException is wrapped as
    /// AnalyticsDataStoreException, while FileNotFoundException and the customer-ID exception pass
    /// through unchanged.
    /// </summary>
    public bool Init()
    {
        if (IsAvailable)
        {
            return true;
        }

        // Takes the static lock before the instance lock, the same order the data methods follow
        // when they reach the Database property.
        lock (_staticLock)
        lock (_instanceLock)
        {
            try
            {
                if (_readOnly == false)
                {
                    // open connection first
                    LiteDatabase database = Database;

                    // ensure customer config
                    var configEntries = database.GetCollection<ConfigEntry>(ConfigCollection, BsonAutoId.ObjectId);

                    // Fix for short period of time when CreationDate was not being set (and therefore was min value)
                    List<ConfigEntry> toFixList = configEntries.Find(c => c.CreationDate == default).ToList();
                    // The query was materialized with ToList, so it has finished before any entry
                    // is updated. Each affected entry gets its LastModified copied into
                    // CreationDate, which keeps GetConfig's oldest-first ordering meaningful.
                    foreach (ConfigEntry config in toFixList)
                    {
                        config.CreationDate = config.LastModified;
                        configEntries.Update(config);
                    }

                    // Resolves CustomerId and inserts a new config entry if none matches;
                    // InitCollectionNames depends on the final ID.
                    ConfigureCustomer();

                    // Initialise customer collection names
                    InitCollectionNames();

                    // At v9 we switched to per customer collections so do migration
                    if (database.UserVersion < DatabaseVersion)
                    {
                        // LiteDB creates collections on demand, so these calls only get handles
                        // that EnsureIndexes can build indexes on.
                        ILiteCollection<BookingEvent> bookingEvents = database.GetCollection<BookingEvent>(BookingCollection, BsonAutoId.ObjectId);
                        ILiteCollection<ResourceFaultEvent> faultEvents = database.GetCollection<ResourceFaultEvent>(ResourceFaultCollection, BsonAutoId.ObjectId);
                        ILiteCollection<AnalyticsRoom> rooms = database.GetCollection<AnalyticsRoom>(RoomDataCollection, BsonAutoId.ObjectId);
                        ILiteCollection<AnalyticsGroup> groups = database.GetCollection<AnalyticsGroup>(GroupCollection, BsonAutoId.ObjectId);
                        ILiteCollection<Tag> tags = database.GetCollection<Tag>(TagCollection, BsonAutoId.ObjectId);

                        // ensure all customer indexes
                        EnsureIndexes(bookingEvents);
                        EnsureIndexes(faultEvents);
                        EnsureIndexes(rooms);
                        EnsureIndexes(groups);
                        EnsureIndexes(tags);

                        // Ensure customer index
                        EnsureIndexes(configEntries);

                        // Written only after every index call succeeds; a LiteException before
                        // this point leaves the old version, so the next Init repeats the index
                        // pass.
                        database.UserVersion = DatabaseVersion;
                    }
                }
                else // readonly
                {
                    // Read-only mode writes nothing: the file must already exist, and
                    // ConfigureCustomer throws if the customer has no config instead of creating
                    // one.
                    if (_dbMem == null && !File.Exists(_dbFile))
                    {
                        throw new FileNotFoundException("Analytics file does not exist, cannot initialise", _dbFile);
                    }

                    ConfigureCustomer();
                    InitCollectionNames();
                }
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }

            // Logged only after the chosen branch succeeded; for the in-memory store the file
            // value is null.
            Log.Debug("AnalyticsLiteDb - {CustomerId} - {File}", CustomerId, _dbFile);
            IsAvailable = true;
        }
        return IsAvailable;
    }

    /// <summary>
    /// Inserts only events whose EventUid is not already stored, so sending the same batch twice
    /// adds nothing the second time. It returns the number inserted; for example, 5 events of which
    /// 2 exist insert 3 and return 3. A null input throws ArgumentNullException.
    /// </summary>
    public int LogEvents<T>(Collection collection, IEnumerable<T> eventsToLog) where T : RoomEvent
    {
        if (eventsToLog == null)
        {
            throw new ArgumentNullException(nameof(eventsToLog));
        }
        lock (_staticLock)
        {
            try
            {
                ILiteCollection<T> col = Database.GetCollection<T>(GetCollectionName(collection), BsonAutoId.ObjectId);
                Database.BeginTrans();
                int count = 0;
                foreach (T eventToLog in eventsToLog)
                {
                    if (col.Exists(e => e.EventUid == eventToLog.EventUid) == false)
                    {
                        col.Insert(eventToLog);
                        count++;
                    }
                }
                // The config timestamp changes only when something was inserted. It is written
                // inside the same transaction, so it commits together with the events.
                if (count > 0)
                {
                    SetModified(collection);
                }
                Database.Commit();
                return count;
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
            finally
            {
                // Undoes the open transaction after a failure; after Commit there is none to undo.
                Database.Rollback();
            }
        }
    }

    /// <summary>
    /// Syncs rooms by ID: existing rooms are updated one at a time, and new ones are collected and
    /// written with one InsertBulk call in batches of 5000. The return value is inserted plus
    /// updated, so 3 updated and 2 new rooms return 5. Every room's tags are registered first
    /// through UpdateTags.
    /// </summary>
    public int LogRoomData(IEnumerable<AnalyticsRoom> rooms)
    {
        if (rooms == null)
        {
            throw new ArgumentNullException(nameof(rooms));
        }
        int updatedRooms = 0;
        int insertedRooms = 0;
        lock (_staticLock)
        {
            try
            {
                ILiteCollection<AnalyticsRoom> col = Database.GetCollection<AnalyticsRoom>(RoomDataCollection, BsonAutoId.ObjectId);
                List<AnalyticsRoom> bulkInsert = new();
                Database.BeginTrans();
                foreach (AnalyticsRoom room in rooms)
                {
                    UpdateTags(room.Tags);
                    // Existence is checked against stored documents, so the insert list only holds
                    // rooms whose ID was not in the collection when the loop began.
                    if (col.Exists(r => r.Id == room.Id))
                    {
                        if (col.Update(room))
                        {
                            updatedRooms++;
                        }
                    }
                    else
                    {
                        bulkInsert.Add(room);
                    }
                }
                if (bulkInsert.Any())
                {
                    insertedRooms = col.InsertBulk(bulkInsert, 5000);
                }
                Database.Commit();
                return insertedRooms + updatedRooms;
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
            finally
            {
                // Undoes the open transaction after a failure; after Commit there is none to undo.
                Database.Rollback();
                // Runs in finally after the transaction has been ended, and marks the room data
                // modified only when a count is above zero.
                if (updatedRooms > 0 || insertedRooms > 0)
                {
                    Log.Debug("Updated {Updated} and inserted {Inserted} rooms in Analytics database", updatedRooms, insertedRooms);
                    SetModified(Collection.RoomData);
                }
            }
        }
    }

    /// <summary>
    /// Makes the stored groups mirror the input: every input group is upserted, and every stored
    /// group whose ID is absent from the input is deleted. For example, stored A, B, C with input
    /// B, D leaves B and D. An empty input deletes all stored groups. The return value counts only
    /// successful Upsert results, not deletions.
    /// </summary>
    public int LogGroupData(IEnumerable<AnalyticsGroup> groups)
    {
        if (groups == null)
        {
            throw new ArgumentNullException(nameof(groups));
        }
        int updatedGroups = 0;
        int deletedGroups = 0;
        lock (_staticLock)
        {
            try
            {
                ILiteCollection<AnalyticsGroup> col = Database.GetCollection<AnalyticsGroup>(GroupCollection, BsonAutoId.ObjectId);
                Database.BeginTrans();

                // upsert all
                foreach (AnalyticsGroup group in groups)
                {
                    UpdateTags(group.Tags);
                    if (col.Upsert(group))
                    {
                        updatedGroups++;
                    }
                }
                // go through all and find any that are not in list
                foreach (AnalyticsGroup group in col.FindAll())
                {
                    // The input is enumerated again once for each stored group, so it must be a
                    // sequence that can be read more than once.
                    if (groups.Any(g => g.Id == group.Id) == false)
                    {
                        if (col.Delete(group.Id))
                        {
                            deletedGroups++;
                        }
                    }
                }
                Database.Commit();
                return updatedGroups;
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
            finally
            {
                // Undoes the open transaction after a failure; after Commit there is none to undo.
                Database.Rollback();
                if (updatedGroups > 0 || deletedGroups > 0)
                {
                    Log.Debug("Inserted or updated {Count} groups and removed {RemoveCount} old groups in Analytics database", updatedGroups, deletedGroups);
                    SetModified(Collection.Group);
                }
            }
        }
    }

    /// <summary>
    /// Returns every event of the given kind, or only those whose UTC timestamp is on or after
    /// DateUtils.StartOfDay of fromDate. The list is built while the lock is still held, so the
    /// query runs under the lock.
    /// </summary>
    public IEnumerable<T> GetEvents<T>(Collection collection, DateTime? fromDate = null) where T : RoomEvent
    {
        IEnumerable<T>? result = null;
        lock (_staticLock)
        {
            try
            {
                ILiteCollection<T>? col = Database.GetCollection<T>(GetCollectionName(collection), BsonAutoId.ObjectId);
                if (fromDate != null)
                {
                    result = col.Find(e => e.TimeStamp.ToUniversalTime() >= DateUtils.StartOfDay(fromDate.Value, DateTimeKind.Utc));
                }
                else
                {
                    result = col.FindAll();
                }
                return result.ToList();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }

    }

    /// <summary>
    /// Besides returning all rooms, it replaces RoomIds with the set of their IDs; an empty
    /// collection gives an empty list and an empty set.
    /// </summary>
    public IEnumerable<AnalyticsRoom> GetAllRooms()
    {
        lock (_staticLock)
        {
            try
            {
                Log.Debug("AnalyticsLiteDb.GetAllRooms");
                if (Database.GetCollection<AnalyticsRoom>(RoomDataCollection, BsonAutoId.ObjectId).FindAll() is not IEnumerable<AnalyticsRoom> roomResults)
                {
                    return new List<AnalyticsRoom>();
                }

                RoomIds = new HashSet<string>(roomResults.OrderBy(r => r.Id).Select(r => r.Id));

                return roomResults.ToList();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// Updates an existing room only; LiteDB's Update returns false when no document has that ID,
    /// and then no timestamp changes. Tags are still registered in the same transaction and are
    /// committed.
    /// </summary>
    public void UpdateRoom(AnalyticsRoom roomData)
    {
        lock (_staticLock)
        {
            try
            {
                Database.BeginTrans();
                UpdateTags(roomData.Tags);
                if (Database.GetCollection<AnalyticsRoom>(RoomDataCollection, BsonAutoId.ObjectId).Update(roomData))
                {
                    SetModified(Collection.RoomData);
                }
                Database.Commit();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
            finally
            {
                // Undoes the open transaction after a failure; after Commit there is none to undo.
                Database.Rollback();
            }
        }
    }

    /// <summary>
    /// Returns null when no group has that ID.
    /// </summary>
    public AnalyticsGroup? GetGroup(string groupId)
    {
        lock (_staticLock)
        {
            try
            {
                return Database.GetCollection<AnalyticsGroup>(GroupCollection, BsonAutoId.ObjectId).FindById(groupId);
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// Returns null when no room has that ID.
    /// </summary>
    public AnalyticsRoom? GetRoom(string roomId)
    {
        lock (_staticLock)
        {
            try
            {
                return Database.GetCollection<AnalyticsRoom>(RoomDataCollection, BsonAutoId.ObjectId).FindById(roomId);
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    public IEnumerable<AnalyticsGroup> GetAllGroups()
    {
        lock (_staticLock)
        {
            try
            {
                Log.Debug("AnalyticsLiteDb.GetAllGroups");
                return Database.GetCollection<AnalyticsGroup>(GroupCollection, BsonAutoId.ObjectId).FindAll().ToList();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// Returns tag names as stored, with the spelling of the first occurrence UpdateTags saw.
    /// </summary>
    public IEnumerable<string> GetAllTags()
    {
        lock (_staticLock)
        {
            try
            {
                Log.Debug("AnalyticsLiteDb.GetAllTags");
                return Database.GetCollection<Tag>(TagCollection, BsonAutoId.ObjectId).FindAll().Select(t => t.Name).ToList();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// A null or empty room list means all rooms; otherwise an indexed Query.In on RoomUid narrows
    /// the set before the date filter runs in memory. Dates use overlap rules: a booking is kept
    /// when End is after fromDate and Start is at or before toDate. With from 10:00 and to 12:00, a
    /// booking from 09:00 to 10:00 is excluded, and one from 12:00 to 13:00 is included.
    /// </summary>
    public IEnumerable<BookingChunk> GetBookings(IEnumerable<string>? roomIds, DateTime? fromDate, DateTime? toDate)
    {
        lock (_staticLock)
        {
            try
            {
                BsonArray? bsonRoomIds = null;
                if (roomIds != null && roomIds.Any())
                {
                    bsonRoomIds = new BsonArray();
                    foreach (string roomId in roomIds)
                    {
                        bsonRoomIds.Add(roomId);
                    }
                }

                ILiteCollection<BookingEvent> col = Database.GetCollection<BookingEvent>(BookingCollection, BsonAutoId.ObjectId);
                IEnumerable<BookingEvent>? result;

                if (fromDate != null && toDate != null)
                {
                    if (bsonRoomIds == null)
                    {
                        result = col.Find(b => b.End.ToUniversalTime() > fromDate.Value && b.Start.ToUniversalTime() <= toDate.Value);
                    }
                    else
                    {
                        result = col.Find(Query.In(nameof(BookingEvent.RoomUid), bsonRoomIds))
                            .Where(b => b.End.ToUniversalTime() > fromDate.Value && b.Start.ToUniversalTime() <= toDate.Value);
                    }
                }
                else if (fromDate == null && toDate != null)
                {
                    if (bsonRoomIds == null)
                    {
                        result = col.Find(b => b.Start.ToUniversalTime() <= toDate.Value);
                    }
                    else
                    {
                        result = col.Find(Query.In(nameof(BookingEvent.RoomUid), bsonRoomIds))
                            .Where(b => b.Start.ToUniversalTime() <= toDate.Value);
                    }
                }
                else if (fromDate != null && toDate == null)
                {
                    if (bsonRoomIds == null)
                    {
                        result = col.Find(b => b.End.ToUniversalTime() > fromDate.Value);
                    }
                    else
                    {
                        result = col.Find(Query.In(nameof(BookingEvent.RoomUid), bsonRoomIds))
                            .Where(b => b.End.ToUniversalTime() > fromDate.Value);
                    }
                }
                else
                {
                    if (bsonRoomIds == null)
                    {
                        result = col.FindAll();
                    }
                    else
                    {
                        result = col.Find(Query.In(nameof(BookingEvent.RoomUid), bsonRoomIds));
                    }
                }
                if (result == null)
                {
                    return Enumerable.Empty<BookingChunk>();
                }

                // Sets Start and End on each returned BookingEvent to UTC, then wraps it in a
                // BookingChunk spanning those times; the list is built inside the lock.
                return result.Select(b =>
                    {
                        b.Start = b.Start.ToUniversalTime();
                        b.End = b.End.ToUniversalTime();
                        return new BookingChunk(b.Start, b.End) { BookingEvent = b };
                    }
                    ).ToList();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// Filters faults by room and by TimeReportedUtc, with both date bounds inclusive, then joins
    /// each fault to its room to add the time zone and display name. Faults whose room is not in
    /// the join list are dropped. When rooms is null, all stored rooms are used for the join; an
    /// empty rooms list queries every fault but matches none, so it returns nothing.
    /// </summary>
    public IEnumerable<RoomFault> GetRoomFaults(IEnumerable<AnalyticsRoom>? rooms, DateTime? fromDate, DateTime? toDate)
    {
        lock (_staticLock)
        {
            try
            {
                ILiteCollection<ResourceFaultEvent> col = Database.GetCollection<ResourceFaultEvent>(ResourceFaultCollection, BsonAutoId.ObjectId);

                BsonArray? bsonRoomIds = null;
                if (rooms != null && rooms.Any())
                {
                    bsonRoomIds = new BsonArray();
                    foreach (AnalyticsRoom room in rooms)
                    {
                        bsonRoomIds.Add(room.Id);
                    }
                }

                IEnumerable<ResourceFaultEvent>? results;
                if (fromDate != null && toDate != null)
                {
                    if (bsonRoomIds == null)
                    {
                        results = col.Find(f => f.TimeReportedUtc.ToUniversalTime() >= fromDate.Value && f.TimeReportedUtc.ToUniversalTime() <= toDate.Value);
                    }
                    else
                    {
                        results = col.Find(Query.In(nameof(RoomEvent.RoomUid), bsonRoomIds))
                            .Where(f => f.TimeReportedUtc.ToUniversalTime() >= fromDate.Value && f.TimeReportedUtc.ToUniversalTime() <= toDate.Value);
                    }
                }
                else if (fromDate == null && toDate != null)
                {
                    if (bsonRoomIds == null)
                    {
                        results = col.Find(f => f.TimeReportedUtc.ToUniversalTime() <= toDate.Value);
                    }
                    else
                    {
                        results = col.Find(Query.In(nameof(RoomEvent.RoomUid), bsonRoomIds))
                            .Where(f => f.TimeReportedUtc.ToUniversalTime() <= toDate.Value);
                    }
                }
                else if (fromDate != null && toDate == null)
                {
                    if (bsonRoomIds == null)
                    {
                        results = col.Find(f => f.TimeReportedUtc.ToUniversalTime() >= fromDate.Value);
                    }
                    else
                    {
                        results = col.Find(Query.In(nameof(RoomEvent.RoomUid), bsonRoomIds))
                            .Where(f => f.TimeReportedUtc.ToUniversalTime() >= fromDate.Value);
                    }
                }
                else
                {
                    if (bsonRoomIds == null)
                    {
                        results = col.FindAll();
                    }
                    else
                    {
                        results = col.Find(Query.In(nameof(RoomEvent.RoomUid), bsonRoomIds));
                    }
                }

                IEnumerable<RoomFault>? roomFaults = null;
                if (results != null)
                {
                    // GroupJoin followed by SelectMany over the joined rooms yields one RoomFault
                    // per fault and matching room, so a fault with no matching room produces no
                    // row.
                    roomFaults = results.GroupJoin(rooms ?? Database.GetCollection<AnalyticsRoom>(RoomDataCollection, BsonAutoId.ObjectId).FindAll(), f => f.RoomUid, r => r.Id, (f, rJoin) => new { f, rJoin })
                        .SelectMany(b => b.rJoin, (b, rItem) => new RoomFault
                        {
                            Id = b.f.EventUid,
                            TimeReportedUtc = b.f.TimeReportedUtc.ToUniversalTime(),
                            TimeZone = rItem.EffectiveTimeZone,
                            RoomId = b.f.RoomUid,
                            RoomName = rItem.DisplayName,
                            FacilityType = b.f.FacilityType,
                            IssueType = b.f.IssueType,
                            Reporter = b.f.Reporter
                        });
                }

                return roomFaults.ToList();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    #region private members

    /// <summary>
    /// With a non-empty CustomerId the config is looked up by that ID. With an empty one, GetConfig
    /// returns the oldest entry by CreationDate, and its CustomerId is adopted. If no config is
    /// found, read-only mode throws, and writable mode inserts a new entry with every timestamp set
    /// to now, generating a GUID first when the ID is empty.
    /// </summary>
    private ConfigEntry ConfigureCustomer()
    {
        ConfigEntry? config = GetConfig(CustomerId);

        if (config == null)
        {
            if (_readOnly)
            {
                // this probably is not pretty expected so throw exception rather than add a new config
                throw new AnalyticsDataStoreInvalidCustomerIdException("Customer config not found in database (read-only mode)", null);
            }
            // new customer ID

            DateTime now = DateTime.UtcNow;
            if (string.IsNullOrEmpty(CustomerId))
            {
                CustomerId = Guid.NewGuid().ToString();
            }

            ConfigEntry entry = new()
            {
                CustomerId = CustomerId,
                CreationDate = now,
                LastModified = now,
                BookingsLastModified = now,
                ResourceFaultsLastModified = now,
                RoomsLastModified = now,
                GroupsLastModified = now
            };

            Database.GetCollection<ConfigEntry>(ConfigCollection).Insert(entry);
            return entry;
        }

        if (string.IsNullOrEmpty(CustomerId))
        {
            // Reached only when the stored oldest entry was used; an entry with no CustomerId
            // cannot identify the collections, so it throws.
            CustomerId = config.CustomerId ?? throw new AnalyticsDataStoreInvalidCustomerIdException("Customer ID not set in analytics database config and not specified as override", null);
        }
        return config;
    }

    /// <summary>
    /// One overload per collection type, each called once from Init's migration block; LiteDB's
    /// EnsureIndex leaves an index alone if it already exists.
    /// </summary>
    private void EnsureIndexes(ILiteCollection<BookingEvent> collection)
    {
        collection.EnsureIndex(x => x.RoomUid);
        collection.EnsureIndex(x => x.Start);
        collection.EnsureIndex(x => x.End);
        collection.EnsureIndex(x => x.StartUtc);
        collection.EnsureIndex(x => x.EndUtc);
    }

    private void EnsureIndexes(ILiteCollection<ResourceFaultEvent> collection)
    {
        collection.EnsureIndex(x => x.RoomUid);
        collection.EnsureIndex(x => x.TimeReportedUtc);
    }

    private void EnsureIndexes(ILiteCollection<AnalyticsRoom> collection)
    {
        collection.EnsureIndex(x => x.Name);
        collection.EnsureIndex(x => x.DisplayName);
    }

    private void EnsureIndexes(ILiteCollection<AnalyticsGroup> collection)
    {
        collection.EnsureIndex(x => x.Name);
        collection.EnsureIndex(x => x.DisplayName);
    }

    /// <summary>
    /// Tag names are unique, so inserting a duplicate name fails with a LiteException.
    /// </summary>
    private void EnsureIndexes(ILiteCollection<Tag> collection)
    {
        collection.EnsureIndex(x => x.Name, unique: true);
    }

    /// <summary>
    /// One config entry per customer ID is enforced at the database level.
    /// </summary>
    private void EnsureIndexes(ILiteCollection<ConfigEntry> collection)
    {
        collection.EnsureIndex(x => x.CustomerId, unique: true);
    }

    /// <summary>
    /// Called only from methods that already hold the locks and, apart from LogRoomData and
    /// LogGroupData, from inside their open transaction. It sets the per-collection timestamp for
    /// Booking, ResourceFault, RoomData or Group; any other value throws
    /// ArgumentOutOfRangeException. A null value updates only LastModified. A missing config throws
    /// the customer-ID exception.
    /// </summary>
    private void SetModified(Collection? collection = null)
    {
        try
        {
            ConfigEntry? config = GetConfig(CustomerId);
            if (config != null)
            {
                DateTime now = DateTime.UtcNow;
                if (collection != null)
                {
                    switch (collection)
                    {
                        case Collection.Booking:
                            config.BookingsLastModified = now;
                            break;
                        case Collection.ResourceFault:
                            config.ResourceFaultsLastModified = now;
                            break;
                        case Collection.RoomData:
                            config.RoomsLastModified = now;
                            break;
                        case Collection.Group:
                            config.GroupsLastModified = now;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(collection), "Invalid collection value");
                    }
                }

                config.LastModified = now;
                Database.GetCollection<ConfigEntry>(ConfigCollection, BsonAutoId.ObjectId).Update(config);
            }
            else
            {
                throw new AnalyticsDataStoreInvalidCustomerIdException("Customer config not found in database", null);
            }
        }
        catch (LiteException e)
        {
            throw new AnalyticsDataStoreException(e.Message, e);
        }
    }

    /// <summary>
    /// Used to notify clients of data changes
    /// </summary>
    /// <param name="collection"></param>
    /// <returns></returns>
    public DateTime GetLastModified(Collection? collection)
    {
        lock (_staticLock)
        {
            try
            {
                Database.GetCollection<ConfigEntry>(ConfigCollection, BsonAutoId.ObjectId);
                ConfigEntry? config = GetConfig(CustomerId);
                if (config != null)
                {
                    if (collection != null)
                    {
                        switch (collection)
                        {
                            case Collection.Booking:
                                return config.BookingsLastModified.ToUniversalTime();
                            case Collection.ResourceFault:
                                return config.ResourceFaultsLastModified.ToUniversalTime();
                            case Collection.RoomData:
                                return config.RoomsLastModified.ToUniversalTime();
                            case Collection.Group:
                                return config.GroupsLastModified.ToUniversalTime();
                            default:
                                throw new ArgumentOutOfRangeException(nameof(collection), "Invalid collection value");
                        }
                    }

                    return config.LastModified.ToUniversalTime();
                }
                else
                {
                    throw new AnalyticsDataStoreInvalidCustomerIdException("Customer config not found in database", null);
                }
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// Gets config for the current customer operating on
    /// </summary>
    /// <returns></returns>
    /// <exception cref="AnalyticsDataStoreException"></exception>
    public ConfigEntry? GetConfig(string? customerId = null)
    {
        lock (_staticLock)
        {
            try
            {
                ILiteCollection<ConfigEntry> col = Database.GetCollection<ConfigEntry>(ConfigCollection);
                if (!string.IsNullOrEmpty(customerId))
                {
                    return col.FindById(customerId);
                }

                return col.FindAll().OrderBy(c => c.CreationDate).FirstOrDefault();
            }
            catch (LiteException e)
            {
                throw new AnalyticsDataStoreException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// Update tags as are found
    /// </summary>
    /// <param name="tags"></param>
    private void UpdateTags(IEnumerable<string>? tags)
    {
        if (tags == null || !tags.Any())
        {
            return;
        }
        ILiteCollection<Tag> col = Database.GetCollection<Tag>(TagCollection, BsonAutoId.ObjectId);
        foreach (var tagName in tags)
        {
            if (col.Exists(t => t.Name.Equals(tagName, StringComparison.OrdinalIgnoreCase)) == false)
            {
                col.Insert(new Tag { Id = ObjectId.NewObjectId().ToString(), Name = tagName });
            }
        }
    }
    #endregion

    #region IDisposable Support
    private bool disposedValue;

    /// <summary>
    /// Disposes the open connection only once; later calls do nothing. Setting _database to null
    /// means a later Database access would open a new connection.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _database?.Dispose();
                _database = null;
            }

            disposedValue = true;
        }
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Required for Dispose")]
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
    }
    #endregion
}
