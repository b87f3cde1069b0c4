/*
 * Keeps a LiteDB store of room facilities and their asset issues consistent. Each facility lives
 * in its own collection and also appears in its room's Facilities list. Each issue lives in the
 * issues collection and also appears in its facility's Issues list. Every add, update and delete
 * checks the referenced room or facility, stamps ModifiedDate with UTC time and rewrites whichever
 * parent holds a reference to the changed item. Queries return facilities with their issues loaded
 * through Include, and they can filter by room, enabled rooms or resolved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Belrofen.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;

namespace Belrofen.Reserva.RoomFacilities.Data
{
    internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
        /// <summary>
        /// Strips one tag from every item in the collection that carries tags. Only items whose tag
        /// list actually lost the tag get a new ModifiedDate and are written back.
        /// </summary>
        private static void RemoveTagFromTaggableItems<T>(ILiteCollection<T> collection, string tagId) 
            where T : ITagAssignedItem
        {
            // ToList reads all matching items before any Update runs, so the loop never reads from
            // the collection while it is being written to.
            foreach (var i in collection.Find(x => x.Tags != null).ToList())
            {
                if (i.Tags.RemoveById(tagId))
                {
                    i.ModifiedDate = DateTime.UtcNow;
                    collection.Update(i);
                }
            }
        }

        /// <summary>
        /// Returns facilities with their issues loaded, optionally limited to one room and to
        /// enabled rooms. An empty or null roomId means all rooms, but a given roomId that matches
        /// no room throws instead of returning nothing.
        /// </summary>
        private static IEnumerable<RoomFacility> GetFacilities(LiteDatabase db, string roomId, 
            bool enabledRoomsOnly, bool includeResolvedIssues)
        {
            var facilityCollection = db.GetCollection<RoomFacility>(FacilityCollection);
            var roomCollection = db.GetCollection<Room>(RoomCollection);
            var query = facilityCollection.Query()
                .Include(x => x.Issues);
            if (!string.IsNullOrEmpty(roomId))
            {
                if (roomCollection.FindById(roomId) == null)
                    throw new ItemNotFoundException("Room specified not found: " + roomId);
                query = query.Where(f => f.RoomId == roomId);
            }

            // Room filters are applied in memory after the database query.
            var facilities = query.ToEnumerable();
            if (enabledRoomsOnly)
            {
                // The inner join keeps only facilities whose RoomId matches an enabled room. A
                // facility in a disabled or deleted room drops out.
                var rooms = roomCollection.Find(r => r.Enabled).ToList();
                facilities = facilities
                    .Join(rooms, f => f.RoomId, r => r.Id, (f, r) => f);
            }
            // The list is built here so the issue trimming below changes the same objects that are
            // returned. A lazy sequence would run the query again and lose the change.
            facilities = facilities.ToList();
            if (!includeResolvedIssues)
            {
                // Resolved issues are removed only from the returned copies; the stored facilities
                // still keep them.
                foreach (var f in facilities.Where(f => f.Issues != null && f.Issues.Any(i => i.Resolved)))
                {
                    f.Issues = f.Issues.Where(i => !i.Resolved).ToList();
                }
            }
            return facilities;
        }

        /// <summary>
        /// Builds an issue query from optional filters, which combine with AND. By default only
        /// unresolved issues are returned.
        /// </summary>
        private static IEnumerable<AssetIssue> GetIssues(LiteDatabase db, string roomId=null, string facilityId=null, 
            DateTime? fromDate=null, bool includeResolved=false)
        {
            var issueCollection = db.GetCollection<AssetIssue>(IssuesCollection);
            var query = issueCollection.Query();
            if (!includeResolved)
            {
                query.Where(i => !i.Resolved);
            }
            if (!string.IsNullOrEmpty(facilityId))
            {
                query.Where(i => i.FacilityId == facilityId);
            }
            if (fromDate.HasValue)
            {
                // Both sides are converted to UTC, so a local and a UTC DateTime for the same
                // instant compare as equal.
                query.Where(i => i.CreationDate.ToUniversalTime() >= fromDate.Value.ToUniversalTime());
            }
            // A room filter keeps issues whose FacilityId belongs to one of that room's
            // facilities, so issues with no facility never match it.
            if (!string.IsNullOrEmpty(roomId))
            {
                var facilityCollection = db.GetCollection<RoomFacility>(FacilityCollection);
                var roomFacilities = facilityCollection.Find(r => r.RoomId == roomId).Select(f=>f.Id);
                query.Where(i => roomFacilities.Contains(i.FacilityId));
            }

            return query.ToEnumerable();
        }

        private static RoomFacility FindFacility(LiteDatabase db, string facilityId)
        {
            var col = db.GetCollection<RoomFacility>(FacilityCollection);

            return col.Include(x => x.Issues)
                .FindById(facilityId);
        }

        /// <summary>
        /// Finds the facility whose Issues list references the given issue id, or null if none
        /// does.
        /// </summary>
        private static RoomFacility FindFacilityForIssue(LiteDatabase db, string issueId)
        {
            var col = db.GetCollection<RoomFacility>(FacilityCollection);
            var query = col.Query();
            // The ids are selected before Any, the form LiteDB can translate for a list of references.
            query.Where(f => f.Issues != null & f.Issues.Select(i => i.Id).Any(id => id == issueId));
            return query.FirstOrDefault();
        }

        /// <summary>
        /// Inserts a new facility with a fresh ObjectId string and equal creation and modified
        /// times. The room must exist and must not already have a facility of the same Type, so
        /// each room holds at most one facility per type.
        /// </summary>
        private static RoomFacility AddFacility(LiteDatabase db, RoomFacility roomFacility)
        {
            var roomCol = db.GetCollection<Room>(RoomCollection);
            var facilityCol = db.GetCollection<RoomFacility>(FacilityCollection);
            if (roomCol.FindById(roomFacility.RoomId) == null)
                throw new ItemNotFoundException("Room ID specified in facility not found");

            var exists = facilityCol.Exists(f => 
                f.RoomId == roomFacility.RoomId && f.Type == roomFacility.Type);
            if (exists)
                throw new ItemExistsException("Room facility with specified room ID and type already exists");

            // A new facility must start without issues; AddIssue attaches them later.
            if (roomFacility.Issues != null && roomFacility.Issues.Any())
                throw new RoomFacilityException("Add issues separately to facility");

            var now = DateTime.UtcNow;
            roomFacility.Id = ObjectId.NewObjectId().ToString();
            roomFacility.CreationDate = roomFacility.ModifiedDate = now;
            var id = facilityCol.Insert(roomFacility);
            // The record is read back with its issues included, so the caller gets it as stored.
            return facilityCol.Include(x => x.Issues).FindById(id);
        }

        /// <summary>
        /// Adds the facility to the room's own Facilities list and stamps the room's ModifiedDate.
        /// It expects the room to exist already.
        /// </summary>
        private static void AddFacilityToRoom(LiteDatabase db, RoomFacility roomFacility)
        {
            var roomCol = db.GetCollection<Room>(RoomCollection);
            var room = roomCol.FindById(roomFacility.RoomId);
            if (room.Facilities == null)
                room.Facilities = new List<RoomFacility>();
            room.Facilities.Add(roomFacility);
            room.ModifiedDate = DateTime.UtcNow;
            roomCol.Update(room);
        }

        /// <summary>
        /// Replaces a stored facility while keeping its Type, RoomId, issues and CreationDate. Only
        /// the other fields may change.
        /// </summary>
        private static RoomFacility UpdateFacility(LiteDatabase db, RoomFacility roomFacility)
        {
            var facilityCol = db.GetCollection<RoomFacility>(FacilityCollection);
            var existingRf = facilityCol.Include(x => x.Issues).FindById(roomFacility.Id);
            if (existingRf == null)
                throw new ItemNotFoundException("Room facility with specified ID not found");

            if (existingRf.Type != roomFacility.Type)
                throw new InvalidChangeException("Cannot change type of existing room facility");

            if (existingRf.RoomId != roomFacility.RoomId)
                throw new InvalidChangeException("Cannot change room ID of existing room facility");
            
            // Only seats (the room's capacity) may have a quantity other than 1.
            if (roomFacility.Type != RoomFacility.FacilityType.Seat && roomFacility.Quantity != 1)
                throw new QuantityInvalidException("Room facility type specified cannot have a quantity other than 1");

            if (roomFacility.Issues != null && roomFacility.Issues.Any())
                throw new RoomFacilitiesDataStoreException("Update issues in facility separately to facility");
            var now = DateTime.UtcNow;
            // The stored issue list is copied over, so an update cannot add, drop or edit issue
            // references.
            roomFacility.Issues = existingRf.Issues;
            roomFacility.CreationDate = existingRf.CreationDate;
            roomFacility.ModifiedDate = now;
            facilityCol.Update(roomFacility);
            return facilityCol.Include(x => x.Issues).FindById(roomFacility.Id);
        }

        /// <summary>
        /// Deletes a facility in three steps: first its issues, then the facility record, then the
        /// facility's entry in its room's Facilities list.
        /// </summary>
        private static void DeleteFacility(LiteDatabase db, string facilityId)
        {
            var roomCol = db.GetCollection<Room>(RoomCollection);
            var facilityCol = db.GetCollection<RoomFacility>(FacilityCollection);
            
            var f = facilityCol.Include(f=>f.Issues).FindById(facilityId);
            if (f == null)
                throw new ItemNotFoundException("Room facility with specified ID not found");

            DeleteIssuesForFacility(db, f.Id);

            // delete facility
            facilityCol.Delete(facilityId);

            var room = roomCol.Include(f => f.Facilities).FindById(f.RoomId);
            // A missing room or a list without this facility is not an error; the room is then
            // left untouched.
            if (room?.Facilities == null || !room.Facilities.RemoveById(facilityId))
                return;
            
            room.ModifiedDate = DateTime.UtcNow;
            roomCol.Update(room);

        }

        private static AssetIssue FindIssue(LiteDatabase db, string issueId)
        {
            var col = db.GetCollection<AssetIssue>(IssuesCollection);
            return col.FindById(issueId);
        }

        /// <summary>
        /// Stores a new issue under a fresh ObjectId string and appends it to its facility's Issues
        /// list. The facility must exist, and the issue type must be one of the facility's
        /// ValidIssueTypes.
        /// </summary>
        private static AssetIssue AddIssue(LiteDatabase db, AssetIssue issue)
        {
            var facilityCol = db.GetCollection<RoomFacility>(FacilityCollection);
            var facility = facilityCol.Include(x=>x.Issues).FindById(issue.FacilityId);
            if (facility == null)
                throw new ItemNotFoundException("Room facility with specified ID not found");
            
            if (!facility.ValidIssueTypes.Contains(issue.Type))
                throw new InvalidIssueException($"Issue '{issue.Type}' is not valid for the room facility '{facility.Type}'");

            // The same type cannot be reported twice while one such issue is still open. For
            // example, an open issue of some type blocks a second one of that type, but once the
            // first is resolved the second is accepted. Type Other is never blocked.
            if (facility.Issues != null && facility.Issues.Any(i => i.Type == issue.Type 
                                  && issue.Type != AssetIssue.IssueType.Other && !i.Resolved))
                throw new IssueAlreadyReportedException($"Issue '{issue.Type}' already reported for the room facility '{facility.Type}'");

            var now = DateTime.UtcNow;
            var issueCol = db.GetCollection<AssetIssue>(IssuesCollection);
            issue.Id = ObjectId.NewObjectId().ToString();
            issueCol.Insert(issue);
            if (facility.Issues == null)
                facility.Issues = new List<AssetIssue>();
            facility.Issues.Add(issue);
            facility.ModifiedDate = now;
            facilityCol.Update(facility);
            return issueCol.FindById(issue.Id);
        }

        /// <summary>
        /// Replaces a stored issue while keeping its Type and CreationDate.
        /// </summary>
        private static AssetIssue UpdateIssue(LiteDatabase db, AssetIssue issueToUpdate)
        {
            var issueCol = db.GetCollection<AssetIssue>(IssuesCollection);
            var existingIssue = issueCol.FindById(issueToUpdate.Id);
            if (existingIssue == null)
                throw new ItemNotFoundException("Issue with specified ID not found");

            if (existingIssue.Type != issueToUpdate.Type)
                throw new InvalidChangeException("Cannot change issue type");

            // A FacilityId can be set on an issue that had none, but once set it cannot change. An
            // issue with an empty FacilityId can take any id; one with a set id must keep it.
            if (!string.IsNullOrEmpty(existingIssue.FacilityId) 
                && existingIssue.FacilityId != issueToUpdate.FacilityId)
                throw new InvalidChangeException("Cannot change facility ID");

            issueToUpdate.CreationDate = existingIssue.CreationDate;
            issueToUpdate.ModifiedDate = DateTime.UtcNow;
            issueCol.Update(issueToUpdate);
            return issueCol.FindById(issueToUpdate.Id);
        }

        /// <summary>
        /// Deletes each given issue by id and removes its reference from the facility's Issues list
        /// when that facility and reference exist. The issue record is read again first to get its
        /// stored FacilityId.
        /// </summary>
        private static void DeleteIssues(LiteDatabase db, IEnumerable<AssetIssue> issues)
        {
            var issueCol = db.GetCollection<AssetIssue>(IssuesCollection);
            var facilityCol = db.GetCollection<RoomFacility>(FacilityCollection);
            foreach (var i in issues)
            {
                var issue = issueCol.FindById(i.Id);
                Log.Debug("Deleting Asset Issue (ID: {Id}) from data store", i.Id);
                issueCol.Delete(issue.Id);

                if (string.IsNullOrEmpty(issue.FacilityId))
                    continue;
                
                // remove from room facility if reference exists
                var rf = facilityCol.Include(f => f.Issues).FindById(issue.FacilityId);
                if (rf?.Issues == null || !rf.Issues.RemoveById(i.Id))
                    continue;
                
                rf.ModifiedDate = DateTime.UtcNow;
                facilityCol.Update(rf);
            }
        }

        /// <summary>
        /// Deletes one issue and unlinks it from its facility. Unlike DeleteIssues, it throws when
        /// the issue id is unknown.
        /// </summary>
        private static void DeleteIssue(LiteDatabase db, string issueId)
        {
            var issueCol = db.GetCollection<AssetIssue>(IssuesCollection);
            var facilityCol = db.GetCollection<RoomFacility>(FacilityCollection);
            
            var issue = issueCol.FindById(issueId);
            if (issue == null)
                throw new ItemNotFoundException("Room facility issue with specified ID not found");
            
            issueCol.Delete(issue.Id);
            
            // An issue with no facility has no reference to remove.
            if (string.IsNullOrEmpty(issue.FacilityId))
                return;

            var rf = facilityCol.Include(f => f.Issues).FindById(issue.FacilityId);
            if (rf?.Issues == null || !rf.Issues.RemoveById(issueId))
                return;
            rf.ModifiedDate = DateTime.UtcNow;
            facilityCol.Update(rf);
        }

        /// <summary>
        /// Purges resolved issues last modified at least one month ago, unlinking them from their
        /// facilities through DeleteIssues. For example, a resolved issue last modified five weeks
        /// before the run is deleted, while one modified three weeks before is kept.
        /// </summary>
        public static void TidyIssues(LiteDatabase db)
        {
            var resolvedDateThreshold = DateTime.Now.AddMonths(-1);

            var col = db.GetCollection<AssetIssue>(IssuesCollection);
            var issues = col.Query()
                .Where(x => x.Resolved && x.ModifiedDate <= resolvedDateThreshold)
                .ToList();

            DeleteIssues(db, issues);
        }
    }
}
