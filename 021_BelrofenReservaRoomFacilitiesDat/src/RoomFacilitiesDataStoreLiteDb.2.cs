/*
 * Implements the public operations of a LiteDB-backed store for rooms, groups, tags, facilities,
 * asset issues, media profiles, media and theme settings. Each public method validates its
 * arguments, opens a fresh LiteDatabase through GetDatabase and hands it to a same-named overload
 * that takes the open database. Any LiteException is rethrown as RoomFacilitiesDataStoreException,
 * with the original kept as the inner exception. Methods that write take the per-database object
 * from Lock and open a read-write connection, and most of them run inside a BeginTrans/Commit
 * pair. Lookups open a read-only connection and take no lock. Collection results are copied into
 * lists before the database is disposed.
 */
using LiteDB;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Semver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.RoomFacilities.Data
{
    internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
        /// <summary>
        /// Declares indexes on three AssetIssue fields of the given collection. LiteDB's
        /// EnsureIndex only creates an index that does not exist yet, so repeated calls leave an
        /// existing index as it is.
        /// </summary>
        private void EnsureIndexes(ILiteCollection<AssetIssue> collection)
        {
            // Each lambda names the document field to index. Queries that filter issues by Type,
            // ReporterName or Resolved can then use an index instead of scanning every document.
            collection.EnsureIndex(d => d.Type);
            collection.EnsureIndex(d => d.ReporterName);
            collection.EnsureIndex(d => d.Resolved);
        }

        /// <summary>
        /// Returns the object that write methods lock on. For an in-memory store the _dbMem stream
        /// itself is the lock. For a file store it is an object looked up by file name in _locks,
        /// so every caller asking for the same file gets the same object.
        /// </summary>
        protected object Lock
        {
            get
            {
                // The lock is keyed on the database file so that multiple threads use the same lock for the same DB
                if (_dbMem != null)
                    return _dbMem;
                // A null DbFile maps to the empty-string key, so every store without a file name
                // shares one lock object.
                var key = DbFile ?? "";
                // _lock guards the check-then-add on _locks. Without it, two threads meeting a new
                // key could each create an object: the second Add would fail on the duplicate key,
                // or callers could end up locking different objects.
                lock (_lock)
                {
                    if (!_locks.TryGetValue(key, out var o))
                    {
                        // Created on first request for a key and kept in _locks afterwards, so
                        // later calls for the same file return this same instance.
                        o = new object();
                        _locks.Add(key, o);
                    }

                    return o;
                }
            }
        }

        /// <summary>
        /// Opens a new LiteDatabase for a single operation, and every caller disposes it with
        /// using. Requesting a write connection while the store is read-only throws before anything
        /// is opened.
        /// </summary>
        LiteDatabase GetDatabase(bool readOnly = false)
        {
            if (!readOnly && _readOnly)
                throw new RoomFacilitiesDataStoreException("Data store in read-only mode, but read-write operation called");
            // An in-memory store always opens over _dbMem, whatever readOnly says. A file store
            // picks the read-only or read-write connection string. UtcDate makes LiteDB return
            // stored DateTime values as UTC rather than converting them to local time.
            return _dbMem != null
                ? new LiteDatabase(_dbMem) { UtcDate = true }
                : new LiteDatabase(readOnly ? _readOnlyConnectionString : _connectionString) { UtcDate = true };
        }
        #region Rooms
        /// <summary>
        /// Unlike facilities, issues and tags, a room must arrive with its Id already set, along
        /// with a Name. Both are rejected when null or empty. The result is whatever the
        /// database-level AddRoom returns.
        /// </summary>
        public Room AddRoom(Room room)
        {
            if (room == null) throw new ArgumentNullException(nameof(room));
            if (string.IsNullOrEmpty(room.Id)) throw new ArgumentNullException(nameof(room.Id));
            if (string.IsNullOrEmpty(room.Name)) throw new ArgumentNullException(nameof(room.Name));
            try
            {
                // The lock is taken before the connection is opened, so two write methods using
                // the same lock object never have transactions open at the same time.
                lock (Lock)
                using (var db = GetDatabase())
                {
                    // Commit is reached only if the database-level add returns without throwing. A
                    // LiteException skips it and is translated by the catch below.
                    db.BeginTrans();
                    var result = AddRoom(db, room);
                    db.Commit();
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add room entry to database: " + e.Message, e);
            }

        }

        /// <summary>
        /// Adds every room in one transaction, and Commit runs only after the last entry has been
        /// added, so an exception on any entry skips it. Entries go straight to the database-level
        /// AddRoom without the Id and Name checks of the single-room method.
        /// </summary>
        public void AddRooms(IEnumerable<Room> rooms)
        {
            // The name given to ArgumentNullException here is the RoomCollection value rather than
            // the parameter name.
            if (rooms == null) throw new ArgumentNullException(RoomCollection);
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    foreach (var entry in rooms)
                        AddRoom(db, entry);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add room entry to database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Only the room itself is null-checked at this level, and its Id and Name are left to the
        /// database-level UpdateRoom. Here the lock encloses the try, so the LiteException is
        /// translated while the lock is still held.
        /// </summary>
        public Room UpdateRoom(Room room)
        {
            if (room == null) throw new ArgumentNullException(nameof(room));

            lock (Lock)
                try
                {
                    using (var db = GetDatabase())
                    {
                        db.BeginTrans();
                        var result = UpdateRoom(db, room);
                        db.Commit();
                        return result;
                    }
                }
                catch (LiteException e)
                {
                    throw new RoomFacilitiesDataStoreException("Failed to update room entry in database: " + e.Message, e);
                }
        }

        /// <summary>
        /// All rooms are updated in a single transaction that is committed only after the loop
        /// finishes. An empty sequence opens and commits an empty transaction.
        /// </summary>
        public void UpdateRooms(IEnumerable<Room> rooms)
        {
            if (rooms == null) throw new ArgumentNullException(RoomCollection);
            lock (Lock)
                try
                {
                    using (var db = GetDatabase())
                    {
                        db.BeginTrans();
                        foreach (var room in rooms)
                            UpdateRoom(db, room);
                        db.Commit();
                    }
                }
                catch (LiteException e)
                {
                    throw new RoomFacilitiesDataStoreException("Failed to update room entry in database: " + e.Message, e);
                }
        }

        /// <summary>
        /// Deletes one room by id under Lock. The two removal steps share one transaction and are
        /// committed together.
        /// </summary>
        public void DeleteRoom(string roomId)
        {
            if (string.IsNullOrEmpty(roomId)) throw new ArgumentNullException(nameof(roomId));
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    // Also need to remove links from room to facilities
                    DeleteFacilitiesInRoom(db, roomId);
                    // Runs after the facility links have been removed, and Commit follows both
                    // steps, so neither is committed on its own.
                    DeleteRoom(db, roomId);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to delete room entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// The whole id list is passed to the database-level DeleteRooms in a single transaction.
        /// Unlike DeleteRoom, this method makes no separate DeleteFacilitiesInRoom call.
        /// </summary>
        public void DeleteRooms(IEnumerable<string> roomIds)
        {
            if (roomIds == null) throw new ArgumentNullException(nameof(roomIds));
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    DeleteRooms(db, roomIds);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to delete room entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Read operations like this open the read-only connection and do not take the object from
        /// Lock. The result of the database-level FindRoom is returned as is.
        /// </summary>
        public Room FindRoom(string roomId)
        {
            if (string.IsNullOrEmpty(roomId)) throw new ArgumentNullException(nameof(roomId));
            try
            {
                using (var db = GetDatabase(true))
                    return FindRoom(db, roomId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find room in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Both the source id and the connection id must be non-empty. They are passed together to
        /// the database-level lookup.
        /// </summary>
        public Room FindRoomBySourceId(string sourceId, string connectionId)
        {
            if (string.IsNullOrEmpty(sourceId)) throw new ArgumentNullException(nameof(sourceId));
            if (string.IsNullOrEmpty(connectionId)) throw new ArgumentNullException(nameof(connectionId));
            try
            {
                using (var db = GetDatabase(true))
                    return FindRoomBySourceId(db, sourceId, connectionId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find room in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Requires both an email and a connection id. The lookup itself is done by the
        /// database-level FindRoomByEmail.
        /// </summary>
        public Room FindRoomByEmail(string email, string connectionId)
        {
            if (string.IsNullOrEmpty(email)) throw new ArgumentNullException(nameof(email));
            if (string.IsNullOrEmpty(connectionId)) throw new ArgumentNullException(nameof(connectionId));
            try
            {
                using (var db = GetDatabase(true))
                    return FindRoomByEmail(db, email, connectionId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find room in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// With populateAllParents the group is loaded through FindGroupAllParents and then
        /// PopulateParentGroupPath runs on it. Otherwise the plain database-level FindGroup is
        /// used.
        /// </summary>
        public Group FindGroup(string groupId, bool populateChildren = false, bool populateAllParents = false)
        {
            if (string.IsNullOrEmpty(groupId)) throw new ArgumentNullException(nameof(groupId));
            try
            {
                using (var db = GetDatabase(true))
                {
                    var result = populateAllParents ? FindGroupAllParents(db, groupId) : FindGroup(db, groupId);
                    // A missing group returns null at once, so neither population step runs on a
                    // null result.
                    if (result == null)
                        return null;
                    if (populateAllParents)
                        result.PopulateParentGroupPath();
                    // Children are filled in using result.GroupNamePath. That property is read
                    // only after the parent-path step, when that step was requested.
                    if (populateChildren)
                        PopulateChildren(db, result, result.GroupNamePath);
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find group in database: " + e.Message, e);
            }
        }

        public Group FindGroupBySourceId(string sourceId, string connectionId)
        {
            if (string.IsNullOrEmpty(sourceId)) throw new ArgumentNullException(nameof(sourceId));
            if (string.IsNullOrEmpty(connectionId)) throw new ArgumentNullException(nameof(connectionId));
            try
            {
                using (var db = GetDatabase(true))
                    return FindGroupBySourceId(db, sourceId, connectionId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find group in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Looks the group up with null as the third argument. When populateChildren is set, it
        /// passes null instead of GroupNamePath as the path, unlike FindGroup.
        /// </summary>
        public Group FindGroupByName(string name, bool populateChildren = false)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            try
            {
                using (var db = GetDatabase(true))
                {
                    var result = FindGroupByName(db, name, null);
                    if (result == null)
                        return null;
                    if (populateChildren)
                        PopulateChildren(db, result, null);
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find group in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Requires a non-empty tag id. It returns what the database-level lookup finds over a
        /// read-only connection.
        /// </summary>
        public Tag FindTagById(string tagId)
        {
            if (string.IsNullOrEmpty(tagId)) throw new ArgumentNullException(nameof(tagId));
            try
            {
                using (var db = GetDatabase(true))
                    return FindTagById(db, tagId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find tag in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Same as FindTagById but matches on the tag name; an empty name throws before any
        /// connection is opened.
        /// </summary>
        public Tag FindTagByName(string tagName)
        {
            if (string.IsNullOrEmpty(tagName)) throw new ArgumentNullException(nameof(tagName));
            try
            {
                using (var db = GetDatabase(true))
                    return FindTagByName(db, tagName);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find tag in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// All filtering, sorting and the enabled/disabled flags are applied by the database-level
        /// GetRooms. This method only materialises the result and enriches each room.
        /// </summary>
        public IEnumerable<Room> GetRooms(string? connectionId = default, string? parentGroupId = default, bool childGroups = false, string? tag = default, bool includeDisabled = false, SortOptions sortBy = SortOptions.None, bool enabled = false, bool disabled = false)
        {
            try
            {
                using (var db = GetDatabase(true))
                {
                    // ToList runs the query while the connection is still open. A deferred query
                    // enumerated after the using block would no longer have a database to read
                    // from.
                    var result = GetRooms(db, connectionId, parentGroupId, childGroups, tag, includeDisabled, sortBy, enabled, disabled).ToList();
                    // Each room is passed to PopulateRoomEffectiveProperties on the same open
                    // connection before the list is returned. For example, three matching rooms
                    // mean three calls.
                    foreach (var room in result)
                        PopulateRoomEffectiveProperties(db, room);
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get rooms in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Returns ids only, copied into a list before the connection closes.
        /// PopulateRoomEffectiveProperties is not called here.
        /// </summary>
        public IEnumerable<string> GetRoomIds(string? connectionId = default, bool includeDisabled = false)
        {
            try
            {
                using (var db = GetDatabase(true))
                {
                    return GetRoomIds(db, connectionId, includeDisabled).ToList();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get rooms in database: " + e.Message, e);
            }
        }
        #endregion

        #region Facilities and issues 
        // ReSharper disable once UnusedMember.Global
        public Model.RoomFacilities.RoomFacility AddFacility(Model.RoomFacilities.RoomFacility roomFacility)
        {
            // A facility must be new: a non-empty Id is rejected, a RoomId is required, and the
            // quantity rule below is enforced before the database is touched.
            if (roomFacility == null) throw new ArgumentNullException(nameof(roomFacility));
            if (!string.IsNullOrEmpty(roomFacility.Id)) throw new ArgumentException("Id cannot be specified on add", nameof(Model.RoomFacilities.RoomFacility.Id));
            if (string.IsNullOrEmpty(roomFacility.RoomId)) throw new ArgumentNullException(nameof(roomFacility.RoomId));
            // Only seats (the room's capacity) may have a quantity other than 1. For example, a
            // screen with quantity 2 is rejected, and so is a screen with quantity 0.
            if (roomFacility.Type != RoomFacility.FacilityType.Seat && roomFacility.Quantity != 1)
                throw new QuantityInvalidException("Type specified cannot have a quantity other than 1");

            try
            {
                // The record write and the room link share one transaction under Lock, so Commit
                // runs only after both have succeeded.
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    var result = AddFacility(db, roomFacility);
                    // The returned result, not the caller's object, is linked to its room. The
                    // link therefore uses whatever the database-level AddFacility filled in.
                    AddFacilityToRoom(db, result);
                    db.Commit();
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add room facility entry to database: " + e.Message, e);
            }
        }

        // ReSharper disable once UnusedMember.Global
        public AssetIssue AddIssue(AssetIssue issue)
        {
            // An issue counts as new only when its Id is empty, and it must name a FacilityId. It
            // is written in its own transaction under Lock.
            if (issue == null) throw new ArgumentNullException(nameof(issue));
            if (!string.IsNullOrEmpty(issue.Id)) throw new ArgumentException("Id cannot be specified on add", nameof(AssetIssue.Id));
            if (string.IsNullOrEmpty(issue.FacilityId)) throw new ArgumentNullException(nameof(issue.FacilityId));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    var result = AddIssue(db, issue);
                    db.Commit();
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add issue to database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Updates need both an Id and a RoomId. The seat-only quantity rule that AddFacility
        /// applies is not checked in this method.
        /// </summary>
        public RoomFacility UpdateFacility(RoomFacility roomFacility)
        {
            if (roomFacility == null) throw new ArgumentNullException(nameof(roomFacility));
            if (string.IsNullOrEmpty(roomFacility.Id)) throw new ArgumentNullException(nameof(roomFacility.Id));
            if (string.IsNullOrEmpty(roomFacility.RoomId)) throw new ArgumentNullException(nameof(roomFacility.RoomId));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    var result = UpdateFacility(db, roomFacility);
                    db.Commit();
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to update room facility entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Requires an Id. The database-level UpdateIssue is called under Lock and its result is
        /// returned directly.
        /// </summary>
        public AssetIssue UpdateIssue(AssetIssue issueToUpdate)
        {
            if (issueToUpdate == null) throw new ArgumentNullException(nameof(issueToUpdate));
            if (string.IsNullOrEmpty(issueToUpdate.Id)) throw new ArgumentNullException(nameof(issueToUpdate.Id));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    return UpdateIssue(db, issueToUpdate);
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to update issue entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Deletes the facility by id in a single transaction under Lock. An empty id throws before
        /// any connection is opened.
        /// </summary>
        public void DeleteFacility(string facilityId)
        {
            if (string.IsNullOrEmpty(facilityId)) throw new ArgumentNullException(nameof(facilityId));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    DeleteFacility(db, facilityId);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to delete room facility entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Deletes one issue by id in its own transaction under Lock. An empty id throws
        /// ArgumentNullException first.
        /// </summary>
        public void DeleteIssue(string issueId)
        {
            if (string.IsNullOrEmpty(issueId)) throw new ArgumentNullException(nameof(issueId));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    DeleteIssue(db, issueId);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to delete issue in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// A null roomId is passed down unchanged to the database-level query. The ?. operator
        /// turns a null result into null instead of throwing, so callers may receive null rather
        /// than an empty list.
        /// </summary>
        public IEnumerable<RoomFacility> GetFacilities(string roomId = null, bool enabledRoomsOnly = false, bool includeResolvedIssues = false)
        {
            try
            {
                using (var db = GetDatabase(true))
                    return GetFacilities(db, roomId, enabledRoomsOnly, includeResolvedIssues)?.ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get facilities in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Requires a non-empty id. The nullable return passes on whatever the database-level
        /// FindFacility yields.
        /// </summary>
        public RoomFacility? FindFacility(string facilityId)
        {
            if (string.IsNullOrEmpty(facilityId)) throw new ArgumentNullException(nameof(facilityId));

            try
            {
                using (var db = GetDatabase(true))
                    return FindFacility(db, facilityId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find facility in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Finds one issue by id over a read-only connection. The nullable return comes straight
        /// from the database-level FindIssue.
        /// </summary>
        public AssetIssue? FindIssue(string issueId)
        {
            if (string.IsNullOrEmpty(issueId)) throw new ArgumentNullException(nameof(issueId));

            try
            {
                using (var db = GetDatabase(true))
                    return FindIssue(db, issueId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find issue in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Finds a media profile by id. An empty id throws ArgumentNullException, and a
        /// LiteException is wrapped like the others.
        /// </summary>
        public MediaProfile? FindProfile(string profileId)
        {
            if (string.IsNullOrEmpty(profileId)) throw new ArgumentNullException(nameof(profileId));

            try
            {
                using (var db = GetDatabase(true))
                    return FindProfile(db, profileId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find profile in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Looks media up by its id alone; the overload below matches on name and version instead.
        /// </summary>
        public Media? FindMedia(string mediaId)
        {
            if (string.IsNullOrEmpty(mediaId)) throw new ArgumentNullException(nameof(mediaId));

            try
            {
                using (var db = GetDatabase(true))
                    return FindMedia(db, mediaId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find media in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Both a non-empty name and a non-null SemVersion are required. The pair is handed to the
        /// database-level FindMedia for matching.
        /// </summary>
        public Media? FindMedia(string name, SemVersion version)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            if (version == null) throw new ArgumentNullException(nameof(version));

            try
            {
                using (var db = GetDatabase(true))
                    return FindMedia(db, name, version);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find media in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Finds theme settings by id over a read-only connection. An empty id throws before the
        /// database is opened.
        /// </summary>
        public ThemeSettings FindThemeSettings(string settingsId)
        {
            if (string.IsNullOrEmpty(settingsId)) throw new ArgumentNullException(nameof(settingsId));

            try
            {
                using (var db = GetDatabase(true))
                    return FindThemeSettings(db, settingsId);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to find theme settings in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// The room, facility, date and includeResolved filters are all passed unchanged to the
        /// database-level GetIssues. The list is built before the connection closes.
        /// </summary>
        public IEnumerable<AssetIssue> GetIssues(string roomId = null, string facilityId = null, DateTime? fromDate = null, bool includeResolved = false)
        {
            try
            {
                using (var db = GetDatabase(true))
                    return GetIssues(db, roomId, facilityId, fromDate, includeResolved).ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get issues in database: " + e.Message, e);
            }
        }
        #endregion

        #region Group related
        /// <summary>
        /// Only Name is required. Whether an Id is present is left to the database-level AddGroup,
        /// which runs in its own transaction under Lock.
        /// </summary>
        public Group AddGroup(Group group)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (string.IsNullOrEmpty(group.Name)) throw new ArgumentNullException(nameof(group.Name));
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    var result = AddGroup(db, group);
                    db.Commit();
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add group entry to database: " + e.Message, e);
            }

        }

        /// <summary>
        /// Adds every group in one transaction, committed after the last entry. As in AddRooms,
        /// entries skip the Name check and the exception names the GroupCollection value.
        /// </summary>
        public void AddGroups(IEnumerable<Group> groups)
        {
            if (groups == null) throw new ArgumentNullException(GroupCollection);
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    foreach (var group in groups)
                        AddGroup(db, group);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add group entry to database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Requires an Id and a Name, and rejects a group whose immediate ParentGroup carries its
        /// own Id. For example, Id "g1" with ParentGroup.Id "g1" throws.
        /// </summary>
        public Group UpdateGroup(Group group)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (string.IsNullOrEmpty(group.Id)) throw new ArgumentNullException(nameof(group.Id));
            if (string.IsNullOrEmpty(group.Name)) throw new ArgumentNullException(nameof(group.Name));
            // A null ParentGroup makes the left side null, which never equals the non-empty Id
            // checked above, so a top-level group passes. Only the direct parent is compared.
            if (group.ParentGroup?.Id == group.Id) throw new ArgumentException("Parent group cannot be same as group", nameof(Group.Id));
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    var result = UpdateGroup(db, group);
                    db.Commit();
                    return result;
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to update group entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Takes Lock and passes ignoreChildren to the database-level DeleteGroup, which decides
        /// how child groups are handled. No BeginTrans/Commit pair is issued at this level.
        /// </summary>
        public void DeleteGroup(string groupId, bool ignoreChildren = false)
        {
            if (string.IsNullOrEmpty(groupId)) throw new ArgumentNullException(nameof(groupId));
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    DeleteGroup(db, groupId, ignoreChildren);
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to delete group entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Only the group id is checked here. roomIds is passed unchecked to the database-level
        /// method, which runs inside one transaction under Lock.
        /// </summary>
        public void UpdateRoomsInGroup(IEnumerable<string> roomIds, string groupId)
        {
            if (string.IsNullOrEmpty(groupId)) throw new ArgumentNullException(nameof(groupId));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    UpdateRoomsInGroup(db, roomIds, groupId);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to update rooms in groups in database: " + e.Message, e);
            }
        }

        #endregion

        #region Tags
        /// <summary>
        /// Tags follow the same add rule as facilities and issues: the Id must be empty and a Name
        /// must be set. The database-level AddTag is called under Lock and its result returned.
        /// </summary>
        public Tag AddTag(Tag tag)
        {
            if (tag == null) throw new ArgumentNullException(nameof(tag));
            if (!string.IsNullOrEmpty(tag.Id)) throw new ArgumentException("Id cannot be specified on add", nameof(Tag.Id));
            if (string.IsNullOrEmpty(tag.Name)) throw new ArgumentNullException(nameof(tag.Name));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                    return AddTag(db, tag);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to add tag entry to database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Requires both Id and Name. It returns the database-level UpdateTag result, with the call
        /// made under Lock.
        /// </summary>
        public Tag UpdateTag(Tag tag)
        {
            if (tag == null) throw new ArgumentNullException(nameof(tag));
            if (string.IsNullOrEmpty(tag.Id)) throw new ArgumentNullException(nameof(tag.Id));
            if (string.IsNullOrEmpty(tag.Name)) throw new ArgumentNullException(nameof(tag.Name));

            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                    return UpdateTag(db, tag);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to update tag entry in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Deletes a tag by id in a single transaction under Lock. An empty id throws
        /// ArgumentNullException before anything is opened.
        /// </summary>
        public void DeleteTag(string tagId)
        {
            if (string.IsNullOrEmpty(tagId)) throw new ArgumentNullException(nameof(tagId));
            try
            {
                lock (Lock)
                using (var db = GetDatabase())
                {
                    db.BeginTrans();
                    DeleteTag(db, tagId);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to delete tag entry in database: " + e.Message, e);
            }
        }

        #endregion
    }
}
