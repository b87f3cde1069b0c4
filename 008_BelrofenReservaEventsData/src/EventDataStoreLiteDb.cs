/*
 * Stores room events and per-resource sync status in a LiteDB database, which is either a
 * shared-mode file or an in-memory stream. Public operations check their arguments and, for most
 * writes, the initialised and read-only flags, then take a process-wide lock and reach the
 * database through the lazily opened Database property. ReplaceEvents and MergeEvents delete a
 * room's stored events, insert the new set and call SetEventSyncState inside one transaction to
 * record added, deleted and updated counts. If they fail, they roll back and record the error
 * through SetEventSyncErrorState. LiteDB failures are rethrown wrapped in EventDataException.
 */
using LiteDB;

using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;

using Serilog;

namespace Belrofen.Reserva.Events.Data
{
    /// <summary>
    /// Implements IEventDataStore over two LiteDB collections: events keyed by Uid, and resource
    /// sync records keyed by resource id.
    /// </summary>
    internal class EventDataStoreLiteDb : IEventDataStore, IDisposable
    {
        /// <summary>
        /// Written to the database's UserVersion after the collection and index are created. A file
        /// whose UserVersion is below this value is set up again by InitDatabase.
        /// </summary>
        private const int DatabaseVersion = 1;
        private readonly string _connectionString;
        private readonly string _readOnlyConnectionString;
        private readonly bool _readOnly;
        private readonly string _dbFile;
        /// <summary>
        /// Non-null only for the parameterless constructor. Several methods test it to skip the
        /// file-existence checks that apply to the file-backed store.
        /// </summary>
        private readonly MemoryStream _dbMem;
        private const string EventsCollection = "events";
        private const string ResourceSyncCollection = "resourceSync";

        /// <summary>
        /// Checked by most write methods, which throw EventDataException while it is false.
        /// </summary>
        private bool _initialised;
        /// <summary>
        /// Opened on first use by the Database property and disposed by Dispose.
        /// </summary>
        private LiteDatabase _database;
        /// <summary>
        /// Guards only the lazy creation of _database and the initial setup in InitDatabase.
        /// </summary>
        private readonly object _instanceLock = new();
        /// <summary>
        /// Static, so every instance in the process serialises its data access through this one
        /// lock, even instances that use different files.
        /// </summary>
        private static readonly object _staticLock = new();

        static EventDataStoreLiteDb()
        {
            // Maps EventDetail.Uid to LiteDB's _id on the global mapper. This is why FindById,
            // Delete and Update in this class all take an event's Uid.
            BsonMapper.Global.Entity<EventDetail>().Id(x => x.Uid);
        }

        /// <summary>
        /// Opens or prepares a file-backed store. An empty or null path throws before any state is
        /// set.
        /// </summary>
        public EventDataStoreLiteDb(string dbFile, bool readOnly = false)
        {
            if (string.IsNullOrEmpty(dbFile))
            {
                throw new ArgumentNullException(nameof(dbFile));
            }

            // A relative path is resolved against the current directory now, so later File.Exists
            // calls and the connection string use the same absolute path.
            _dbFile = Path.GetFullPath(dbFile);
            _readOnly = readOnly;

            // see https://www.litedb.org/api/ for connection string options
            // Set connection type to shared to allow multiple processes to access the database
            _connectionString = "filename=" + _dbFile + ";Connection=shared";
            // Used only when readOnly is true. It keeps shared mode and adds the read-only flag.
            _readOnlyConnectionString = _connectionString + ";ReadOnly=true";

            // For a writable store this opens the database immediately, so directory or LiteDB
            // errors appear at construction time.
            InitDatabase();
        }

        /// <summary>
        /// Creates a store held entirely in a MemoryStream. It is marked initialised straight away
        /// without calling InitDatabase, so no RoomId index is created and no UserVersion is
        /// written for it.
        /// </summary>
        public EventDataStoreLiteDb()
        {
            _dbMem = new MemoryStream();

            _initialised = true;
        }

        /// <summary>
        /// Runs once per instance. For a writable file store it creates the target directory, then
        /// creates the events collection and its RoomId index if the stored UserVersion is older
        /// than DatabaseVersion.
        /// </summary>
        private void InitDatabase()
        {
            if (_initialised)
            {
                return;
            }

            // A read-only store skips directory creation and version setup, since it may not write
            // to the file.
            if (_readOnly)
            {
                _initialised = true;
                return;
            }

            lock (_instanceLock)
            {
                try
                {
                    // GetDirectoryName of a full file path gives its folder, for example C:\data
                    // for C:\data\events.db. The folder must exist before LiteDB can create the
                    // file.
                    string? dir = Path.GetDirectoryName(_dbFile);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir!);
                    }

                    // Reading UserVersion opens the database through the property, which creates
                    // the file if it is missing. A new file reports version 0, which is below 1,
                    // so setup runs.
                    if (Database.UserVersion < DatabaseVersion)
                    {
                        // Initialise a new database
                        ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);
                        EnsureIndexes(realTimeEvents);

                        // Marks the file as set up, so later instances that open the same file
                        // skip index creation.
                        Database.UserVersion = DatabaseVersion;
                    }
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to initialise database", ex);
                }

                // Reached only when setup succeeds. A LiteException leaves the flag false and
                // surfaces as EventDataException from the constructor.
                _initialised = true;
            }
        }

        /// <summary>
        /// Opens the database lazily under the instance lock. It uses the memory stream when there
        /// is one, and otherwise the file with the read-only or writable connection string.
        /// </summary>
        private LiteDatabase Database
        {
            get
            {
                lock (_instanceLock)
                {
                    if (_database == null)
                    {
                        // Both branches set UtcDate, so the memory and file stores return dates
                        // with the same kind.
                        if (_dbMem != null)
                        {
                            _database = new LiteDatabase(_dbMem)
                            {
                                // By default LiteDB will store dates using local time and the local time zone.
                                // Enable storing dates in UTC time to enable the database to be opened anywhere without confusion.
                                UtcDate = true
                            };
                        }
                        else
                        {
                            _database = new LiteDatabase(_readOnly ? _readOnlyConnectionString : _connectionString)
                            {
                                // By default LiteDB will store dates using local time and the local time zone.
                                // Enable storing dates in UTC time to enable the database to be opened anywhere without confusion.
                                UtcDate = true
                            };
                        }
                    }

                    return _database;
                }
            }
        }

        /// <summary>
        /// Inserts or replaces one event and returns its Uid. If the incoming event has no Uid, a
        /// new GUID string is written back onto the caller's object before the insert.
        /// </summary>
        public string Upsert(EventDetail eventToAdd)
        {
            if (eventToAdd == null)
            {
                throw new ArgumentNullException(nameof(eventToAdd));
            }

            if (string.IsNullOrEmpty(eventToAdd.RoomId))
            {
                throw new ArgumentNullException(nameof(eventToAdd.RoomId));
            }

            // Writes are refused before setup finishes, and on a read-only store, before any lock
            // is taken.
            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            if (_readOnly)
            {
                throw new EventDataException("Event database is in read-only mode", null);
            }

            lock (_staticLock)
            {
                try
                {
                    // Example: Uid "a1" already stored leads to Update and returns "a1". Uid "a1"
                    // not stored leads to an insert under "a1". An empty Uid gets a fresh GUID and
                    // is inserted.
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    // Insert/Update event
                    if (!string.IsNullOrEmpty(eventToAdd.Uid) && realTimeEvents.FindById(eventToAdd.Uid) != null)
                    {
                        // UID Already exists - update event
                        realTimeEvents.Update(eventToAdd);
                        return eventToAdd.Uid;
                    }

                    // No or unknown UID - add event
                    if (string.IsNullOrEmpty(eventToAdd.Uid))
                    {
                        // The Uid is set here so the returned id and the stored _id are the same
                        // value.
                        eventToAdd.Uid = Guid.NewGuid().ToString();
                    }
                    realTimeEvents.Insert(eventToAdd);

                    // return event
                    return eventToAdd.Uid;
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to add event to database", ex);
                }
            }
        }

        /// <summary>
        /// For each listed resource, replaces all its stored events with the matching entries from
        /// eventsToAdd, inside one transaction. It returns the combined new, updated and deleted
        /// lists. Events whose RoomId is not in resourceIds are ignored.
        /// </summary>
        public EventChangeLists ReplaceEvents(IEnumerable<string> resourceIds, IEnumerable<EventDetail> eventsToAdd)
        {
            if (resourceIds == null)
            {
                throw new ArgumentNullException(nameof(resourceIds));
            }
            if (eventsToAdd == null)
            {
                throw new ArgumentNullException(nameof(eventsToAdd));
            }

            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            if (_readOnly)
            {
                throw new EventDataException("Event database is in read-only mode", null);
            }

            lock (_staticLock)
            {
                try
                {
                    // Starts with empty lists so that Combine has targets even when resourceIds is
                    // empty. With no resources, the caller gets three empty lists.
                    EventChangeLists changeLists = new() { New = new List<EventDetail>(), Updated = new List<EventDetail>(), Deleted = new List<EventDetail>() };
                    // The deletes, inserts and sync-state upserts for all resources share this
                    // transaction, so a failure on any resource undoes all of them.
                    Database.BeginTrans();
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    foreach (string id in resourceIds)
                    {
                        // Snapshots the room's current events before deletion. SetEventSyncState
                        // compares this snapshot with the new set.
                        List<EventDetail> oldState = realTimeEvents.Find(e => e.RoomId == id).ToList();

                        // Delete existing events
                        realTimeEvents.DeleteMany(e => e.RoomId == id);

                        // Insert new events
                        IEnumerable<EventDetail> resourceEvents = eventsToAdd.Where(e => e.RoomId == id);
                        // resourceEvents is a deferred query over eventsToAdd. It is re-enumerated
                        // by Any, InsertBulk and SetEventSyncState, so eventsToAdd must give the
                        // same items each time. If a resource id appears twice, its second pass
                        // takes the first pass's inserted events as its old state.
                        if (resourceEvents.Any())
                        {
                            realTimeEvents.InsertBulk(resourceEvents);
                        }

                        // Writes a successful sync record for this room inside the same
                        // transaction, and merges its change lists into the running totals.
                        changeLists.Combine(SetEventSyncState(id, oldState, resourceEvents));
                    }

                    // Commits the event changes and sync records together.
                    Database.Commit();

                    return changeLists;
                }
                catch (LiteException ex)
                {
                    // The transaction is rolled back first. The failure is then recorded against
                    // every requested room, including rooms already processed in this call.
                    Database.Rollback();
                    SetEventSyncErrorState(resourceIds, ex.Message);
                    throw new EventDataException("Failed to update events in database", ex);
                }
                catch (Exception ex)
                {
                    Database.Rollback();
                    SetEventSyncErrorState(resourceIds, ex.Message);
                    throw;
                }
                finally
                {
                    // Runs on every exit path, after Commit as well, so no transaction stays open
                    // on this thread. After a successful commit there is nothing left for it to
                    // undo.
                    Database.Rollback();
                }
            }
        }

        /// <summary>
        /// A null resourceUid becomes a null id list, which returns events for every resource.
        /// </summary>
        public IEnumerable<EventDetail> GetEvents(string resourceUid = null, DateTime? start = null, DateTime? end = null, EventFilter eventFilter = EventFilter.None)
        {
            string[] ids = resourceUid != null ? new[] { resourceUid } : null;
            return GetEvents(ids, start, end, eventFilter);
        }

        /// <summary>
        /// Returns non-cancelled events, optionally limited to some resources, to a time window and
        /// to ended or not-ended events, ordered by start time.
        /// </summary>
        public IEnumerable<EventDetail> GetEvents(IEnumerable<string> resourceIds = null, DateTime? start = null, DateTime? end = null, EventFilter eventFilter = EventFilter.None)
        {
            // When the file does not exist, returns empty without touching Database, which would
            // otherwise create the file.
            if (_dbMem == null && !File.Exists(_dbFile))
            {
                return Enumerable.Empty<EventDetail>();
            }

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    DateTime now = DateTime.UtcNow;
                    // A null resourceIds matches every room. Otherwise RoomId must be in the list,
                    // so an empty list matches nothing.
                    ILiteQueryable<EventDetail> query = realTimeEvents.Query()
                        .Where(e => e.Cancelled == false)
                        .Where(e => resourceIds == null || resourceIds.Contains(e.RoomId));

                    if (start.HasValue)
                    {
                        // With the next filter this keeps events that overlap the window, and a
                        // missing time counts as open-ended. Example: window 10:00–11:00 keeps an
                        // event at 09:30–10:15, but drops one at 11:00–12:00 because its start is
                        // not before 11:00.
                        query = query.Where(e => e.EndTime == null || e.EndTime.Value.ToUniversalTime() > start.Value.ToUniversalTime());
                    }
                    if (end.HasValue)
                    {
                        // Both comparisons convert to UTC first, so local and UTC inputs give the
                        // same window.
                        query = query.Where(e => e.StartTime == null || e.StartTime.Value.ToUniversalTime() < end.Value.ToUniversalTime());
                    }

                    // EventFilter.None adds no condition, and any other value not handled below
                    // also leaves the query unchanged.
                    switch (eventFilter)
                    {
                        case EventFilter.NotEnded:
                            // Only the end is checked, so events that have not started yet also
                            // count. An event ending exactly at now matches both NotEnded and
                            // Ended.
                            query = query.Where(e => e.EndTime == null || e.EndTime.Value.ToUniversalTime() >= now);
                            break;
                        case EventFilter.Ended:
                            query = query.Where(e => e.EndTime != null && e.EndTime.Value.ToUniversalTime() <= now);
                            break;
                    }

                    // ToList runs the query while the lock is held, so the caller gets a finished
                    // list rather than a live cursor.
                    return query.OrderBy(e => e.StartTime, Query.Ascending).ToList();
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to fetch events from database", ex);
                }
            }
        }

        /// <summary>
        /// Looks up one event by Uid. It returns null when the file does not exist or the Uid is
        /// not stored.
        /// </summary>
        public EventDetail Get(string uid)
        {
            if (string.IsNullOrEmpty(uid))
            {
                throw new ArgumentNullException(nameof(uid));
            }

            // Avoids opening the database, which would create the file, just to answer a lookup.
            if (_dbMem == null && !File.Exists(_dbFile))
            {
                return null;
            }

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    return realTimeEvents.FindById(uid);
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to fetch event from database", ex);
                }
            }
        }

        /// <summary>
        /// Removes one event by Uid. An unknown Uid is not an error, because LiteDB's Delete just
        /// reports false, and the result is discarded here.
        /// </summary>
        public void DeleteEvent(string uid)
        {
            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            if (string.IsNullOrEmpty(uid))
            {
                throw new ArgumentNullException(nameof(uid));
            }

            if (_readOnly)
            {
                throw new EventDataException("Event database is in read-only mode", null);
            }

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    realTimeEvents.Delete(uid);
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to delete event from database", ex);
                }
            }
        }

        /// <summary>
        /// Loads one event, lets the caller's action change it, and writes it back, all in one
        /// transaction.
        /// </summary>
        public void UpdateEvent(string uid, Action<EventDetail> update)
        {
            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            if (string.IsNullOrEmpty(uid))
            {
                throw new ArgumentNullException(nameof(uid));
            }

            if (_readOnly)
            {
                throw new EventDataException("Event database is in read-only mode", null);
            }

            lock (_staticLock)
            {
                try
                {
                    // The read and the write share this transaction, so no other change to the
                    // event can fall between them inside this process.
                    Database.BeginTrans();
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    EventDetail ev = realTimeEvents.FindById(uid);
                    if (ev == null)
                    {
                        // Not a LiteException, so it passes the catch below unwrapped. The finally
                        // block still rolls back the open transaction.
                        throw new EventDataException("Event to modify not found", null);
                    }

                    // An exception from the caller's action also propagates as-is and leaves the
                    // stored event unchanged.
                    update(ev);
                    realTimeEvents.Update(ev);
                    Database.Commit();
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to delete event from database", ex);
                }
                finally
                {
                    // After a successful commit there is nothing to undo. After any failure it
                    // discards the open transaction.
                    Database.Rollback();
                }
            }
        }

        /// <summary>
        /// Replaces one resource's events with the given set. Before inserting, each incoming event
        /// whose Uid is already stored is passed to merge together with the stored copy, so the
        /// callback can carry data across. Incoming events are not filtered by RoomId; all of them
        /// are inserted.
        /// </summary>
        public EventChangeLists MergeEvents(string resourceUid, IEnumerable<EventDetail> events, Action<EventDetail, EventDetail> merge)
        {
            if (resourceUid == null)
            {
                throw new ArgumentNullException(nameof(resourceUid));
            }
            if (events == null)
            {
                throw new ArgumentNullException(nameof(events));
            }

            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            if (_readOnly)
            {
                throw new EventDataException("Event database is in read-only mode", null);
            }

            lock (_staticLock)
            {
                try
                {
                    Database.BeginTrans();
                    ILiteCollection<EventDetail> eventCol = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    List<EventDetail> oldState = eventCol.Find(e => e.RoomId == resourceUid).ToList();
                    // Keyed by Uid. Two stored events with the same Uid would make ToDictionary
                    // throw, and that failure is recorded through the general catch below.
                    Dictionary<string, EventDetail> idmap = oldState.ToDictionary(e => e.Uid);

                    // Copy in any information from existing events to merge
                    List<EventDetail> newState = events.Select(e =>
                    {
                        // Example: stored A and B, incoming A and C. merge runs for the incoming A
                        // with the stored A as its second argument. C is inserted unchanged, and B
                        // counts as deleted. An incoming event with a null Uid makes ContainsKey
                        // throw.
                        if (idmap.ContainsKey(e.Uid))
                        {
                            merge(e, idmap[e.Uid]);
                        }
                        return e;
                    }).ToList();

                    // Delete existing events
                    eventCol.DeleteMany(e => e.RoomId == resourceUid);

                    // Insert new events
                    if (newState.Any())
                    {
                        // The ToList above has already run every merge callback, so the old events
                        // can be deleted safely before the new ones go in.
                        eventCol.InsertBulk(newState);
                    }

                    // Compares the pre-delete snapshot with the merged set, and writes the success
                    // record inside the same transaction.
                    EventChangeLists changeLists = SetEventSyncState(resourceUid, oldState, newState);

                    Database.Commit();

                    return changeLists;
                }
                catch (LiteException ex)
                {
                    Database.Rollback();
                    SetEventSyncErrorState(new[] { resourceUid }, ex.Message);
                    throw new EventDataException("Failed to update events in database", ex);
                }
                catch (Exception ex)
                {
                    Database.Rollback();
                    SetEventSyncErrorState(new[] { resourceUid }, ex.Message);
                    throw;
                }
                finally
                {
                    Database.Rollback();
                }
            }
        }

        /// <summary>
        /// Returns whether the resource has an event running now, or null when the database file
        /// does not exist.
        /// </summary>
        public bool? HasCurrentEvent(string resourceUid)
        {
            if (string.IsNullOrEmpty(resourceUid))
            {
                throw new ArgumentNullException(nameof(resourceUid));
            }

            // Null here means the answer is unknown, which differs from false for a resource that
            // exists but has no current event.
            if (_dbMem == null && !File.Exists(_dbFile))
            {
                return null;
            }

            lock (_staticLock)
            {
                try
                {
                    DateTime now = DateTime.UtcNow;
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);
                    // Both ends are inclusive, and an event missing either time never counts.
                    // Example: at 10:00, an event from 09:00 to 10:00 counts as current.
                    return realTimeEvents.Exists(e => e.RoomId == resourceUid && e.StartTime != null &&
                                                      e.StartTime.Value.ToUniversalTime() <= now &&
                                                      e.EndTime != null &&
                                                      e.EndTime.Value.ToUniversalTime() >= now);
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to fetch events from database", ex);
                }
            }
        }

        /// <summary>
        /// Returns the stored sync record for one resource, or null if none has been written.
        /// </summary>
        public ResourceSyncState GetResourceSyncState(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentNullException(nameof(resourceId));
            }

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<ResourceSyncState> syncState = Database.GetCollection<ResourceSyncState>(ResourceSyncCollection, BsonAutoId.ObjectId);

                    return syncState.FindById(resourceId);
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to get resource sync state from database: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns every sync record when resourceIds is null. Otherwise it returns the records
        /// whose ids are in the list, and an empty list gives an empty result.
        /// </summary>
        public IEnumerable<ResourceSyncState> GetResourceSyncState(IEnumerable<string> resourceIds = null)
        {
            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<ResourceSyncState> syncState = Database.GetCollection<ResourceSyncState>(ResourceSyncCollection, BsonAutoId.ObjectId);

                    if (resourceIds == null)
                    {
                        return syncState.FindAll().ToList();
                    }

                    return syncState.Find(i => resourceIds.Contains(i.Id)).ToList();
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to get resource sync state from database: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Works out which events were added, deleted or updated between two snapshots of one
        /// resource. It stores the counts as a successful sync and returns the lists. It runs
        /// inside the caller's transaction when called from ReplaceEvents or MergeEvents.
        /// </summary>
        public EventChangeLists SetEventSyncState(string resourceId, IEnumerable<EventDetail> oldState, IEnumerable<EventDetail> newState, DateTime? syncTime = null)
        {
            if (oldState == null)
            {
                throw new ArgumentNullException(nameof(oldState));
            }
            if (newState == null)
            {
                throw new ArgumentNullException(nameof(newState));
            }
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentNullException(nameof(resourceId));
            }

            // A missing syncTime defaults to now in UTC. The same value is used for both the
            // result time and the success time.
            syncTime ??= DateTime.UtcNow;

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<ResourceSyncState> resSyncState = Database.GetCollection<ResourceSyncState>(ResourceSyncCollection, BsonAutoId.ObjectId);

                    // Except matches by Uid and yields distinct items. Example: old A, B and new
                    // A, C give New [C] and Deleted [B].
                    List<EventDetail> newEvents = newState.Except(oldState, new EventDetailIdComparer()).ToList();
                    List<EventDetail> deletedEvents = oldState.Except(newState, new EventDetailIdComparer()).ToList();
                    // Keeps the newState items that EventDetailChangedComparer matches to an
                    // oldState item. What counts as a match is decided by that comparer, not by
                    // Uid alone.
                    List<EventDetail> updatedEvents = newState.Intersect(oldState, new EventDetailChangedComparer()).ToList();

                    // Replaces the whole record, so any error text from an earlier failed sync is
                    // not carried over.
                    resSyncState.Upsert(new ResourceSyncState
                    {
                        Id = resourceId,
                        LastSyncResult = new SyncResult
                        {
                            Success = true,
                            Added = newEvents.Count,
                            Deleted = deletedEvents.Count,
                            Updated = updatedEvents.Count,
                            SyncTime = syncTime.Value
                        },
                        LastSyncSuccessTime = syncTime.Value
                    });

                    return new EventChangeLists
                    {
                        New = newEvents,
                        Updated = updatedEvents,
                        Deleted = deletedEvents
                    };
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to set resource sync state in database: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Marks each listed resource as failed at the current UTC time. It keeps each resource's
        /// previous success time so callers can still see when it last synced.
        /// </summary>
        public void SetEventSyncErrorState(IEnumerable<string> resourceIds, string error)
        {
            if (resourceIds == null)
            {
                throw new ArgumentNullException(nameof(resourceIds));
            }

            // A null error stays null, so the stored LastError is cleared rather than set to the
            // bare prefix.
            if (error != null)
            {
                error = "Event Sync: " + error;
            }

            lock (_staticLock)
            {
                try
                {
                    DateTime syncTime = DateTime.UtcNow;
                    ILiteCollection<ResourceSyncState> syncState = Database.GetCollection<ResourceSyncState>(ResourceSyncCollection, BsonAutoId.ObjectId);

                    var syncResult = new SyncResult
                    {
                        Success = false,
                        SyncTime = syncTime
                    };

                    Database.BeginTrans();

                    foreach (string resourceId in resourceIds)
                    {
                        // Null when the resource has no record yet, so a first-ever failure stores
                        // no success time.
                        DateTime? lastSyncSucessTime = syncState.FindById(resourceId)?.LastSyncSuccessTime;

                        // All resources in one call share the same SyncResult instance and time
                        // stamp.
                        syncState.Upsert(new ResourceSyncState
                        {
                            Id = resourceId,
                            LastSyncResult = syncResult,
                            LastSyncSuccessTime = lastSyncSucessTime,
                            LastError = error
                        });
                    }

                    Database.Commit();
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to set resource sync state in database: " + ex.Message, ex);
                }
                finally
                {
                    Database.Rollback();
                }
            }
        }

        /// <summary>
        /// Removes every stored event for one resource. The resource's sync record is left in
        /// place.
        /// </summary>
        public void DeleteEventsForResource(string resourceUid)
        {
            if (string.IsNullOrEmpty(resourceUid))
            {
                throw new ArgumentNullException(nameof(resourceUid));
            }

            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    // A resource with no events is not an error; nothing is deleted.
                    realTimeEvents.DeleteMany(e => e.RoomId == resourceUid);
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to check database", ex);
                }
            }
        }

        /// <summary>
        /// Removes events and sync records for any resource id not in validResourceUids, in one
        /// transaction.
        /// </summary>
        public void CheckData(IList<string> validResourceUids)
        {
            if (validResourceUids == null)
            {
                throw new ArgumentNullException(nameof(validResourceUids));
            }

            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            lock (_staticLock)
            {
                try
                {
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);
                    ILiteCollection<ResourceSyncState> resSyncState = Database.GetCollection<ResourceSyncState>(ResourceSyncCollection, BsonAutoId.ObjectId);

                    // Both collections are read and cleaned inside this transaction, so partial
                    // cleanup is rolled back by the finally block if a delete fails.
                    Database.BeginTrans();

                    // Get a list of events for resources that should not exist in the event DB
                    List<string> invalidIds = realTimeEvents.Query().Where(e => !validResourceUids.Contains(e.RoomId)).Select(e => e.RoomId).ToList();
                    // Add any values from the sync state that should not be there
                    invalidIds.AddRange(resSyncState.Query().Where(s => !validResourceUids.Contains(s.Id)).Select(s => s.Id).ToList());

                    // Ids are combined from both collections, then made distinct. Example: events
                    // for X and Y and a sync record for Y, when only Z is valid, delete X once and
                    // Y once.
                    foreach (string? resourceId in invalidIds.Distinct())
                    {
                        Log.Debug("Deleting invalid resource from event DB: {Resource}", resourceId);
                        realTimeEvents.DeleteMany(e => e.RoomId == resourceId);
                        resSyncState.DeleteMany(s => s.Id == resourceId);
                    }

                    Database.Commit();
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to check database", ex);
                }
                finally
                {
                    Database.Rollback();
                }
            }
        }

        /// <summary>
        /// Bulk-inserts events exactly as given, without the Upsert checks, inside one transaction.
        /// </summary>
        public void ImportEvents(IEnumerable<EventDetail> events)
        {
            if (events == null)
            {
                throw new ArgumentNullException(nameof(events));
            }

            if (!_initialised)
            {
                throw new EventDataException("Event database not initialised. " + _dbFile, null);
            }

            if (_readOnly)
            {
                throw new EventDataException("Event database is in read-only mode", null);
            }

            lock (_staticLock)
            {
                try
                {
                    Database.BeginTrans();
                    ILiteCollection<EventDetail> realTimeEvents = Database.GetCollection<EventDetail>(EventsCollection, BsonAutoId.ObjectId);

                    // An event whose Uid is already stored makes LiteDB throw on the unique _id.
                    // The whole import is then rolled back and reported as EventDataException.
                    realTimeEvents.InsertBulk(events);

                    Database.Commit();
                }
                catch (LiteException ex)
                {
                    throw new EventDataException("Failed to store events in database", ex);
                }
                finally
                {
                    Database.Rollback();
                }
            }
        }

        /// <summary>
        /// File modification time in UTC, used as the time of the last write to the store.
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                // An in-memory store or a missing file returns default(DateTime), which is the
                // minimum date.
                if (_dbMem != null || !File.Exists(_dbFile))
                {
                    return default;
                }
                return File.GetLastWriteTimeUtc(_dbFile);
            }
        }

        /// <summary>
        /// Called only from InitDatabase, when a file's UserVersion shows it has not been set up.
        /// </summary>
        private void EnsureIndexes(ILiteCollection<EventDetail> collection)
        {
            // index on RoomId as most common query
            _ = collection.EnsureIndex(x => x.RoomId);
        }

        #region IDisposable Support

        /// <summary>
        /// Set after the first Dispose, so later calls do nothing.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Disposes the database only if the Database property has opened it. The finalizer-path
        /// flag causes nothing to be released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _database?.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer is suppressed because the database has already
        /// been released here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
