/*
 * Stores rooms in a LiteDB database and reads them back with their linked facilities, facility
 * issues and parent group. Adding or updating a room checks its id, name and parent group, merges
 * tags, stamps dates, writes it and reads it back; if the room is enabled and not yet initialised,
 * InitialiseRoom gives it a hidden room-type facility. Listing filters by connection, tag and
 * enabled state in the query, then by parent group in memory, recursing through child groups when
 * asked, and then sorts. Deletion runs downward: each facility's issues, then the facilities, then
 * the room. Each method is static and takes the open LiteDatabase.
 */
using LiteDB;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tag = Belrofen.Model.Tag;

namespace Belrofen.Reserva.RoomFacilities.Data
{
    internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
        #region Room

        /// <summary>
        /// Initialises a new room with the appropriate data from the resource provider (e.g. default facilities).
        /// </summary>
        /// <param name="room"></param>
        public static void InitialiseRoom(LiteDatabase db, Room room)
        {
            Log.Verbose("Initialise room {Name} (ID: {Id})", room.Name, room.Id);

            // A room-type facility is added only when none exists, so running this again on a room
            // that already has one adds no second facility.
            if (room.Facilities == null || !room.Facilities.Any(f => f.Type == RoomFacility.FacilityType.RoomType))
            {
                var facilityRoomType = AddFacility(db,
                    new RoomFacility
                    {
                        RoomId = room.Id,
                        Type = RoomFacility.FacilityType.RoomType,
                        Visible = false,
                        NotifyOrganiser = false,
                        NotifyServiceDesk = true,
                        IssueReporting = true
                    });

                // The facility returned by AddFacility is attached to the in-memory room, so the
                // Update below writes it into the room's Facilities list.
                if (room.Facilities == null) room.Facilities = new List<RoomFacility>();
                room.Facilities.Add(facilityRoomType);
            }

            var rooms = db.GetCollection<Room>(RoomCollection);

            // Initialised is saved with the room; UpdateRoom reads this flag to decide whether an
            // enabled room still needs this setup.
            room.Initialised = true;
            room.ModifiedDate = DateTime.UtcNow;
            rooms.Update(room);
        }

        private static IEnumerable<string> GetRoomIds(LiteDatabase db, string connectionId = null, bool includeDisabled = false)
        {
            var rooms = db.GetCollection<Room>(RoomCollection);
            var roomQuery = rooms.Query();
            if (!string.IsNullOrEmpty(connectionId)) roomQuery = roomQuery.Where(r => r.ConnectionId == connectionId);
            if (!includeDisabled) roomQuery.Where(r => r.Enabled);

            // Only the Id is projected and no references are included, so no facility, issue or
            // group documents are loaded.
            return roomQuery.Select(r => r.Id).ToEnumerable();
        }

        private static IEnumerable<Room> GetRooms(LiteDatabase db, string connectionId = null, string parentGroupId = null, bool childGroups = false, string tag = null, bool includeDisabled = false, SortOptions sortBy = SortOptions.None, bool enabled = false, bool disabled = false)
        {
            var rooms = db.GetCollection<Room>(RoomCollection);

            // Each Include resolves a stored reference into full documents: the Facilities list,
            // every facility's Issues list and the ParentGroup. Without them those members would
            // hold only their ids.
            var roomQuery = rooms.Include(x => x.Facilities).Include("$.Facilities[*].Issues").Include(x => x.ParentGroup).Query();
            if (!string.IsNullOrEmpty(connectionId)) roomQuery = roomQuery.Where(r => r.ConnectionId == connectionId);
            // Tag matching ignores case, and rooms with no tag list are excluded rather than
            // failing on null.
            if (!string.IsNullOrEmpty(tag)) roomQuery = roomQuery.Where(r => r.Tags != null && r.Tags.Contains(tag, StringComparer.OrdinalIgnoreCase));
            // Passing enabled, or leaving includeDisabled false, restricts the result to enabled
            // rooms. Setting disabled as well as either of these therefore returns no rooms.
            if (enabled || !includeDisabled) roomQuery = roomQuery.Where(r => r.Enabled);
            if (disabled) roomQuery = roomQuery.Where(r => r.Enabled == false);

            var items = roomQuery.ToEnumerable();

            // Parent group filtering happens in memory after the database query, on the
            // ParentGroup documents loaded by the Include above.
            if (!string.IsNullOrEmpty(parentGroupId))
            {
                // The id "1" selects rooms that have no parent group at all, not rooms whose group
                // id is "1".
                if (parentGroupId == "1")
                    items = items.Where(r => r.ParentGroup == null);
                else
                {
                    if (childGroups)
                    {
                        var allGroups = GetGroups(db, null, null, "").ToList();
                        // When the group has no child groups, the recursive walk would give the
                        // same rooms as the direct filter, so the direct filter is used.
                        if (allGroups.Any(g => g.ParentGroup != null && g.ParentGroup.Id == parentGroupId))
                            items = GetRoomsInChildGroups(parentGroupId, allGroups, items.ToList());
                        else
                            items = items.Where(r => r.ParentGroup != null && r.ParentGroup.Id == parentGroupId);
                    }
                    else
                        items = items.Where(r => r.ParentGroup != null && r.ParentGroup.Id == parentGroupId);
                }
            }

            // Names are compared with AlphaNumericComparator under the current UI culture. Only
            // SortOptions.Descending reverses the name order; every other option, None included,
            // starts from ascending name order.
            var sortedRooms = sortBy == SortOptions.Descending ? items.OrderByDescending(r => r.DisplayName, new AlphaNumericComparator(CultureInfo.CurrentUICulture)) : items.OrderBy(r => r.DisplayName, new AlphaNumericComparator(CultureInfo.CurrentUICulture));
            switch (sortBy)
            {
                case SortOptions.ModifiedAsc:
                    // Both modified options sort by creation date, oldest first here and newest first
                    // below. This OrderBy replaces the name ordering rather than refining it.
                    sortedRooms = sortedRooms.OrderBy(c => c.CreationDate.Date).ThenBy(c => c.CreationDate.TimeOfDay);
                    break;
                case SortOptions.ModifiedDesc:
                    sortedRooms = sortedRooms.OrderByDescending(c => c.CreationDate.Date).ThenByDescending(c => c.CreationDate.TimeOfDay);
                    break;
                default:
                    break;
            }

            // The result is materialised into a list, so callers get a fixed set and the query
            // does not run again on each enumeration.
            return sortedRooms.ToList();
        }

        /// <summary>
        /// Collects rooms depth first, starting with the deepest groups. For example, if group A
        /// has child B and B has child C, the list holds C's rooms, then B's, then A's, with A's
        /// own rooms last.
        /// </summary>
        private static List<Room> GetRoomsInChildGroups(string parentGroupId, IEnumerable<Group> allGroups, IEnumerable<Room> allRooms)
        {
            var rooms = new List<Room>();
            if (allGroups.Any(g => g.ParentGroup != null && g.ParentGroup.Id == parentGroupId))
            {
                foreach (var childGroup in allGroups.Where(g => g.ParentGroup != null && g.ParentGroup.Id == parentGroupId))
                {
                    rooms.AddRange(GetRoomsInChildGroups(childGroup.Id, allGroups, allRooms));
                }
            }

            rooms.AddRange(allRooms.Where(r => r.ParentGroup != null && r.ParentGroup.Id == parentGroupId));

            return rooms;
        }

        private static Room FindRoom(LiteDatabase db, string roomId)
        {
            var rooms = db.GetCollection<Room>(RoomCollection);
            // FindById returns null when no room has this id, and callers check for that.
            return rooms.Include(x => x.ParentGroup).Include(x => x.Facilities).Include("$.Facilities[*].Issues").FindById(roomId);
        }

        private static Room FindRoomBySourceId(LiteDatabase db, string sourceId, string connectionId)
        {
            var rooms = db.GetCollection<Room>(RoomCollection);
            // A source id is looked up only within the given connection, and the first match is
            // returned when more than one room matches.
            var roomQuery = rooms.Query().Include(x => x.ParentGroup).Include(x => x.Facilities).Include("$.Facilities[*].Issues").Where(r => r.SourceId != null && r.SourceId == sourceId).Where(r => r.ConnectionId == connectionId);

            return roomQuery.FirstOrDefault();
        }

        private static Room FindRoomByEmail(LiteDatabase db, string email, string connectionId)
        {
            var rooms = db.GetCollection<Room>(RoomCollection);
            // Email addresses are compared with invariant culture and ignoring case, within the
            // given connection only.
            var roomQuery = rooms.Query().Include(x => x.ParentGroup).Include(x => x.Facilities).Include("$.Facilities[*].Issues").Where(r => r.EmailAddress != null && r.EmailAddress.Equals(email, StringComparison.InvariantCultureIgnoreCase)).Where(r => r.ConnectionId == connectionId);

            return roomQuery.FirstOrDefault();
        }

        private static Room AddRoom(LiteDatabase db, Room room)
        {
            if (string.IsNullOrEmpty(room.Id))
            {
                throw new ArgumentNullException(nameof(room.Id));
            }
            if (string.IsNullOrEmpty(room.Name))
            {
                throw new ArgumentNullException(nameof(room.Name));
            }

            var rooms = db.GetCollection<Room>(RoomCollection);
            var groups = db.GetCollection<Group>(GroupCollection);

            if (room.Id != null)
            {
                // An existing id is rejected with ItemExistsException rather than being
                // overwritten by the insert.
                if (rooms.Exists(f => f.Id == room.Id))
                {
                    throw new ItemExistsException("Room with specified ID already exists");
                }
            }

            // Check contraints here as unique constraint exceptions are difficult to diagnose
            if (!string.IsNullOrEmpty(room.ParentGroup?.Id) && groups.FindById(room.ParentGroup.Id) == null)
            {
                throw new ItemNotFoundException("Parent group specified not found");
            }
            // A new room must arrive with no facilities; they are stored in their own collection
            // and attached afterwards.
            if (room.Facilities != null && room.Facilities.Any())
            {
                throw new RoomFacilityException("Add facilities separately to room");
            }

            var roomCreated = DateTime.UtcNow;

            // Remove alias if it's the same as the name
            if (room.Alias == room.Name) room.Alias = null;

            // The data source tag is created in the tag store and added to the room's list before
            // ValidateTags processes that list.
            AddDataSourceTag(db, room);
            room.Tags = ValidateTags(db, room.Tags);

            // Creation and modified dates start equal, both set from the one timestamp taken
            // above.
            room.CreationDate = room.ModifiedDate = roomCreated;

            var id = rooms.Insert(room);
            // The room is read back with ParentGroup included. Only an enabled room is initialised
            // here, so a disabled room stays uninitialised until UpdateRoom sees it enabled.
            var roomNew = rooms.Include(x => x.ParentGroup).FindById(id);

            if (roomNew != null && roomNew.Enabled)
            {
                InitialiseRoom(db, roomNew);
            }

            return roomNew;
        }

        /// <summary>
        /// Ensures a tag named after the room's data source exists and is in the room's tags. The
        /// list is rebuilt as a new List, so the caller's collection is not changed and Add works
        /// even if the original list was read-only. Example: DataSource "Alpha" with Tags ["alpha"]
        /// adds nothing, because the check ignores case.
        /// </summary>
        private static void AddDataSourceTag(LiteDatabase db, Room room)
        {
            if (!string.IsNullOrEmpty(room.DataSource))
            {
                if (FindTagByName(db, room.DataSource) == null)
                    AddTag(db, new Tag() { Name = room.DataSource, Description = $"Tag for '{room.DataSource}' connector type" });
                if (room.Tags == null)
                    room.Tags = new List<string>();
                else
                    room.Tags = new List<string>(room.Tags);
                if (!room.Tags.Any(t => t != null && t.Equals(room.DataSource, StringComparison.OrdinalIgnoreCase)))
                    room.Tags.Add(room.DataSource);
            }
        }

        private static Room UpdateRoom(LiteDatabase db, Room room)
        {
            if (string.IsNullOrEmpty(room.Id))
            {
                throw new ArgumentNullException(nameof(room.Id));
            }
            if (string.IsNullOrEmpty(room.Name))
            {
                throw new ArgumentNullException(nameof(room.Name));
            }

            var rooms = db.GetCollection<Room>(RoomCollection);
            var groups = db.GetCollection<Group>(GroupCollection);

            // Check contraints here as unique constraint exceptions are difficult to diagnose
            if (!string.IsNullOrEmpty(room.ParentGroup?.Id) && groups.FindById(room.ParentGroup.Id) == null)
            {
                throw new ItemNotFoundException("Parent group specified not found");
            }
            // The stored room is loaded with its includes so its facilities, source values and
            // creation date can be carried over into the update.
            var oldRoom = FindRoom(db, room.Id);
            if (oldRoom == null)
            {
                throw new ItemNotFoundException("Room with specified ID not found");
            }

            // Fill in blanks with old values where not provided
            if (string.IsNullOrEmpty(room.Name)) room.Name = oldRoom.Name;
            // An empty SourceId or DataSource in the update keeps the stored value instead of
            // clearing it.
            if (string.IsNullOrEmpty(room.SourceId)) room.SourceId = oldRoom.SourceId;
            if (string.IsNullOrEmpty(room.DataSource)) room.DataSource = oldRoom.DataSource;
            // Remove alias if it's the same as the name
            if (room.Alias == room.Name) room.Alias = null;

            // Don't allow setting of facilities via room update
            room.Facilities = oldRoom.Facilities;

            // The creation date always comes from the stored room; the update can only move the
            // modified date.
            room.CreationDate = oldRoom.CreationDate;
            room.ModifiedDate = DateTime.UtcNow;

            room.Tags = ValidateTags(db, room.Tags);

            rooms.Update(room);
            var roomNew = FindRoom(db, room.Id);
            // A room that was saved while disabled is initialised the first time an update finds
            // it enabled.
            if (roomNew.Enabled && !roomNew.Initialised)
            {
                InitialiseRoom(db, roomNew);
            }

            return roomNew;
        }

        public static void DeleteRooms(LiteDatabase db, IEnumerable<string> roomIds)
        {
            // Facilities and their issues are removed before the room. An id that is not found
            // makes DeleteRoom throw, which stops the loop; rooms already handled stay deleted.
            foreach (var id in roomIds)
            {
                DeleteFacilitiesInRoom(db, id);
                DeleteRoom(db, id);
            }
        }

        private static void DeleteRoom(LiteDatabase db, string roomId)
        {
            if (string.IsNullOrEmpty(roomId))
            {
                throw new ArgumentNullException(nameof(roomId));
            }

            var rooms = db.GetCollection<Room>(RoomCollection);

            var oldRoom = rooms.FindById(roomId);
            if (oldRoom == null)
            {
                throw new ItemNotFoundException("Room with specified ID not found");
            }

            rooms.Delete(roomId);
        }

        private static void DeleteFacilitiesInRoom(LiteDatabase db, string roomId)
        {
            if (string.IsNullOrEmpty(roomId))
            {
                throw new ArgumentNullException(nameof(roomId));
            }

            var facilities = db.GetCollection<RoomFacility>(FacilityCollection);
            var rooms = db.GetCollection<Room>(RoomCollection);
            // limit: int.MaxValue asks Find for every matching facility, and only the ids are
            // kept.
            var ids = facilities.Find(f => f.RoomId == roomId, limit: int.MaxValue).Select(f => f.Id).ToList();
            if (!ids.Any())
            {
                return;
            }
            foreach (var facilityId in ids)
            {
                // A facility's issues are deleted before the facility itself, so no issue keeps
                // pointing at a facility that is gone.
                DeleteIssuesForFacility(db, facilityId);

                facilities.Delete(facilityId);
                // Clear all facilities on the room (can't just remove the facility we know about because of issues)
                var room = rooms.FindById(roomId);
                room.Facilities = new List<RoomFacility>();
                rooms.Update(room);
            }
        }

        /// <summary>
        /// An empty facility id returns without doing anything, whereas the room methods above
        /// throw ArgumentNullException for an empty id.
        /// </summary>
        private static void DeleteIssuesForFacility(LiteDatabase db, string facilityID)
        {
            if (string.IsNullOrEmpty(facilityID))
            {
                return;
            }

            var issues = db.GetCollection<AssetIssue>(IssuesCollection);
            var ids = issues.Find(i => i.FacilityId == facilityID, limit: int.MaxValue).Select(i => i.Id).ToList();
            if (!ids.Any())
            {
                return;
            }
            foreach (var issueId in ids)
            {
                issues.Delete(issueId);
            }
        }
        #endregion
    }

}
