/*
 * Reads and writes group and tag records in a LiteDB database through static helpers that each
 * take the open database. Groups form a tree through ParentGroup references, and rooms join a
 * group through the same reference. Group methods check that referenced IDs exist before writing
 * and keep rooms, media profiles and theme settings in step when a group is deleted or its room
 * list changes. Tag methods keep tag names unique without regard to case. Deleting a tag strips it
 * from rooms and groups by name and from profiles and theme settings by ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using LiteDB;

namespace Belrofen.Reserva.RoomFacilities.Data
{
    internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
        #region Private Methods - Groups

        /// <summary>
        /// Loads groups with up to three levels of ParentGroup filled in. Each filter applies only
        /// when its argument is non-empty, so calling with no arguments returns every group.
        /// </summary>
        private static IEnumerable<Group> GetGroups(LiteDatabase db, string connectionId = null, string parentGroupId = null, string searchQuery = "")
        {
            var query = db.GetCollection<Group>(GroupCollection)
                .Include(x => x.ParentGroup)
                .Include(x => x.ParentGroup.ParentGroup)
                .Include(x => x.ParentGroup.ParentGroup.ParentGroup)
                .Query();

            if (!string.IsNullOrEmpty(connectionId))
            {
                query = query.Where(g => g.ConnectionId == connectionId);
            }

            if (!string.IsNullOrEmpty(searchQuery))
            {
                // The group's Name and Alias (DisplayName is not stored) are lowercased and then
                // compared with searchQuery as it was given.
                query = query.Where(g => g.Name.ToLower().Contains(searchQuery) || g.Alias.ToLower().Contains(searchQuery));
            }

            if (!string.IsNullOrEmpty(parentGroupId))
            {
                // A parentGroupId of "0" asks for top-level groups, meaning those with no parent,
                // instead of the children of a group with that ID.
                if (parentGroupId == "0")
                {
                    query = query.Where(g => g.ParentGroup == null);
                }
                else
                {
                    query = query.Where(g => g.ParentGroup != null && g.ParentGroup.Id == parentGroupId);
                }
            }

            return query.ToEnumerable();
        }

        /// <summary>
        /// Returns only the Id of each group, optionally limited to one connection, so full group
        /// documents are not loaded.
        /// </summary>
        private static IEnumerable<string> GetGroupIds(LiteDatabase db, string connectionId = null)
        {
            var query = db.GetCollection<Group>(GroupCollection).Query();
            if (!string.IsNullOrEmpty(connectionId))
            {
                query = query.Where(g => g.ConnectionId == connectionId);
            }

            return query.Select(g => g.Id).ToEnumerable();
        }

        /// <summary>
        /// Only the direct parent is included here. Use FindGroupAllParents when the whole chain up
        /// to the root is needed.
        /// </summary>
        private static Group FindGroup(LiteDatabase db, string groupId)
        {
            return db.GetCollection<Group>(GroupCollection)
                .Include(x => x.ParentGroup)
                .FindById(groupId);
        }

        /// <summary>
        /// The SourceId != null test means a null sourceId finds nothing. A match must also share
        /// the given connectionId.
        /// </summary>
        private static Group FindGroupBySourceId(LiteDatabase db, string sourceId, string connectionId)
        {
            return db.GetCollection<Group>(GroupCollection)
                .Query()
                .Include(x => x.ParentGroup)
                .Where(r => r.SourceId != null && r.SourceId == sourceId)
                .Where(r => r.ConnectionId == connectionId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Resolves a path such as "Floor 1 &gt; East" one level at a time. "Floor 1" is first
        /// matched among top-level groups, then "East" among that group's children, and the child
        /// is returned. At every level a group matches when its Alias or Name equals the part
        /// without regard to case.
        /// </summary>
        private static Group FindGroupByName(LiteDatabase db, string name, string parentId = null)
        {
            if (name.Contains('>'))
            {
                // The rest of the path after the first '>' goes into parts[1] and is resolved by
                // the recursive call. If the split yields a single part, the group found for that
                // part is returned.
                var parts = name.SplitAndTrim('>', 2).ToArray();
                var group = FindGroupByName(db, parts[0], parentId);
                if (group != null)
                {
                    if (parts.Length == 1)
                    {
                        return group;
                    }

                    return FindGroupByName(db, parts[1], group.Id);
                }
                else
                {
                    // A missing group at any level ends the search with null, and deeper parts are
                    // not looked up.
                    return null;
                }
            }

            var query = db.GetCollection<Group>(GroupCollection)
                .Include(x => x.ParentGroup)
                .Query();

            // A parentId limits the search to that group's children. Without one, only top-level
            // groups are searched.
            if (!string.IsNullOrEmpty(parentId))
            {
                query.Where(g => g.ParentGroup != null && g.ParentGroup.Id == parentId);
            }
            else
            {
                query.Where(g => g.ParentGroup == null);
            }

            query.Where(g => (g.Alias != null && g.Alias.Equals(name, StringComparison.InvariantCultureIgnoreCase)) || g.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            return query.FirstOrDefault();
        }

        /// <summary>
        /// Loads the parent chain to any depth by reading each ancestor through its own FindById
        /// call. The Include calls elsewhere stop at a fixed depth.
        /// </summary>
        private static Group FindGroupAllParents(LiteDatabase db, string groupId)
        {
            var group = db.GetCollection<Group>(GroupCollection)
                .FindById(groupId);

            if (group == null) return null;

            if (!string.IsNullOrEmpty(group.ParentGroup?.Id))
            {
                group.ParentGroup = FindGroupAllParents(db, group.ParentGroup.Id);
            }

            return group;
        }

        /// <summary>
        /// Throws if the given Id is already taken or if the named parent does not exist. Otherwise
        /// it fills in the Id and dates, inserts the group, commits, and reads it back with its
        /// parent included.
        /// </summary>
        private static Group AddGroup(LiteDatabase db, Group group)
        {
            var groups = db.GetCollection<Group>(GroupCollection);

            if (!string.IsNullOrEmpty(group.Id) && groups.FindById(group.Id) != null)
            {
                throw new ItemExistsException("Group ID already exists: " + group.Id);
            }

            if (!string.IsNullOrEmpty(group.ParentGroup?.Id) && groups.FindById(group.ParentGroup.Id) == null)
            {
                throw new ItemNotFoundException("Parent group specified not found");
            }

            DateTime modifyTime = DateTime.UtcNow;
            // An Alias equal to the Name is stored as null, so only a distinct alias is kept.
            if (group.Alias == group.Name)
            {
                group.Alias = null;
            }

            // Validate and update tags on group
            group.Tags = ValidateTags(db, group.Tags);

            // A caller-supplied Id is kept. An empty Id is replaced with a new GUID string.
            if (string.IsNullOrEmpty(group.Id))
            {
                group.Id = Guid.NewGuid().ToString();
            }

            group.CreationDate = group.ModifiedDate = modifyTime;
            var id = groups.Insert(group);

            if (id != null)
            {
                // Commit runs only after a successful insert, and the group is then re-read so the
                // caller gets the stored record with ParentGroup filled in.
                db.Commit();
                return groups
                    .Include(x => x.ParentGroup)
                    .FindById(id);
            }

            throw new RoomFacilitiesDataStoreException("Failed to add group entry to database");
        }

        /// <summary>
        /// Replaces the stored group with the given one. A blank Name or SourceId keeps the stored
        /// value, and CreationDate always comes from the stored record.
        /// </summary>
        private static Group UpdateGroup(LiteDatabase db, Group group)
        {
            var groups = db.GetCollection<Group>(GroupCollection);
            var existing = groups.FindById(group.Id);
            if (existing == null)
            {
                throw new ItemNotFoundException("Group with specified ID not found");
            }

            if (!string.IsNullOrEmpty(group.ParentGroup?.Id) && groups.FindById(group.ParentGroup.Id) == null)
            {
                throw new ItemNotFoundException("Parent group specified not found");
            }

            if (string.IsNullOrEmpty(group.Name))
            {
                group.Name = existing.Name;
            }

            if (string.IsNullOrEmpty(group.SourceId))
            {
                group.SourceId = existing.SourceId;
            }

            // This runs after the Name fallback. With a blank Name and an Alias equal to the
            // stored name, the alias is therefore cleared.
            if (group.Alias == group.Name)
            {
                group.Alias = null;
            }

            // Validate and update tags on group
            group.Tags = ValidateTags(db, group.Tags);

            group.CreationDate = existing.CreationDate;
            group.ModifiedDate = DateTime.UtcNow;

            if (!groups.Update(group))
            {
                throw new ItemNotFoundException("Group with specified ID not found");
            }

            return group;
        }

        /// <summary>
        /// Child groups block the delete unless ignoreChildren is true. Rooms in the group become
        /// ungrouped, and the group's ID is removed from every profile and theme setting that lists
        /// it before the group itself is deleted.
        /// </summary>
        private static void DeleteGroup(LiteDatabase db, string groupId, bool ignoreChildren = false)
        {
            // Get collections
            var groups = db.GetCollection<Group>(GroupCollection);
            var rooms = db.GetCollection<Room>(RoomCollection);

            var group = groups.FindById(groupId);
            if (group == null)
            {
                throw new ItemNotFoundException("Group with specified ID not found");
            }

            if (!ignoreChildren)
            {
                // Does the group have child groups? If so disallow the delete
                bool hasChildGroups = groups.Exists(g => g.ParentGroup != null && g.ParentGroup.Id == groupId);
                if (hasChildGroups)
                {
                    throw new HasChildrenException("Group has child groups referencing it as parent and cannot be deleted");
                }
            }

            // Does the group have rooms?
            // If so set that room's parent group to NULL
            var roomsInGroup = rooms.Find(r => r.ParentGroup != null && r.ParentGroup.Id == groupId).ToList();
            var now = DateTime.UtcNow;
            foreach (var room in roomsInGroup)
            {
                room.ParentGroup = null;
                room.ModifiedDate = now;
                rooms.Update(room);
            }

            // Update list of groups assigned to any items that are group assignable
            var profiles = db.GetCollection<MediaProfile>(ProfileCollection);
            var themeSettings = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);

            RemoveGroupFromItems(profiles, group.Id);
            RemoveGroupFromItems(themeSettings, group.Id);

            groups.Delete(group.Id);
        }

        /// <summary>
        /// Rewrites only the items whose Groups list reports that it removed the ID, and sets a
        /// fresh ModifiedDate on each.
        /// </summary>
        private static void RemoveGroupFromItems<T>(ILiteCollection<T> collection, string groupId)
            where T : IGroupAssignedItem
        {
            foreach (var i in collection.Find(i => i.Groups != null).ToList())
            {
                bool isUpdated = i.Groups.RemoveById(groupId);
                if (isUpdated)
                {
                    i.ModifiedDate = DateTime.UtcNow;
                    collection.Update(i);
                }
            }
        }

        /// <summary>
        /// Makes the group's rooms match roomIds. Example: the group holds rooms A and B and
        /// roomIds is [B, C]. B and C are set to the group and A is cleared. A null or empty
        /// roomIds clears every room from the group.
        /// </summary>
        private static void UpdateRoomsInGroup(LiteDatabase db, IEnumerable<string> roomIds, string groupId)
        {
            // Get collections
            var groups = db.GetCollection<Group>(GroupCollection);
            var rooms = db.GetCollection<Room>(RoomCollection);

            // Find given group
            var group = groups.FindById(groupId);
            if (group == null)
            {
                throw new ItemNotFoundException("Group not found: ID '" + groupId + "'");
            }

            // Get rooms in group
            var existingRoomsInGroup = rooms.Find(r => r.ParentGroup != null && r.ParentGroup.Id == groupId).ToList();

            var now = DateTime.UtcNow;

            // Put each referenced room in the group
            if (roomIds != null && roomIds.Any())
            {
                foreach (var roomId in roomIds.Where(r => !string.IsNullOrEmpty(r)))
                {
                    var room = rooms.FindById(roomId);
                    // An unknown room ID throws, but updates already made to earlier rooms in the
                    // loop stay issued.
                    if (room == null)
                    {
                        throw new ItemNotFoundException("Room not found: ID '" + roomId);
                    }

                    room.ParentGroup = group;
                    room.ModifiedDate = now;
                    rooms.Update(room);
                }
            }

            // Take care of rooms that were removed from the group
            if (existingRoomsInGroup != null && existingRoomsInGroup.Any())
            {
                // A room stays in the group only if its ID appears in roomIds. Rooms listed in
                // roomIds were already set to this group above.
                var roomsToRemoveFromGroup = roomIds != null && roomIds.Any()
                    ? existingRoomsInGroup.Where(r => r.ParentGroup != null && !roomIds.Contains(r.Id))
                    : existingRoomsInGroup;

                foreach (var room in roomsToRemoveFromGroup)
                {
                    room.ParentGroup = null;
                    room.ModifiedDate = now;
                    rooms.Update(room);
                }
            }
        }

        /// <summary>
        /// Fills ChildGroups recursively, with each level sorted by DisplayName. When a path is
        /// given, each child's GroupNamePath extends it. For example, "Floor 1" gives "Floor 1
        /// -&gt; East", and then "Floor 1 -&gt; East -&gt; Block A".
        /// </summary>
        private static void PopulateChildren(LiteDatabase db, Group group, string groupNamePath = null)
        {
            var groups = db.GetCollection<Group>(GroupCollection);
            group.ChildGroups = groups
                .Include(x => x.ParentGroup)
                .Find(g => g.ParentGroup != null && g.ParentGroup.Id == group.Id)
                .OrderBy(g => g.DisplayName, new AlphaNumericComparator(CultureInfo.CurrentUICulture, SortDirection.Ascending))
                .ToList();

            foreach (var childGroup in group.ChildGroups)
            {
                // With no groupNamePath, the child's stored GroupNamePath is left as it is and
                // handed down to the next level as the path to extend.
                if (!string.IsNullOrEmpty(groupNamePath))
                {
                    childGroup.GroupNamePath = groupNamePath + " -> " + childGroup.DisplayName;
                }

                PopulateChildren(db, childGroup, childGroup.GroupNamePath);
            }
        }

        #endregion Private Methods - Groups

        #region Private Methods - Tags

        private static IEnumerable<Tag> GetTags(LiteDatabase db)
        {
            return db.GetCollection<Tag>(TagCollection).FindAll();
        }

        private static Tag FindTagById(LiteDatabase db, string tagId)
        {
            var tags = db.GetCollection<Tag>(TagCollection);
            return tags.FindById(tagId);
        }

        /// <summary>
        /// Returns the first tag whose name matches without regard to case, or null if there is
        /// none.
        /// </summary>
        private static Tag FindTagByName(LiteDatabase db, string tagName)
        {
            var tags = db.GetCollection<Tag>(TagCollection);
            return tags
                .FindOne(t => t.Name.Equals(tagName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Throws if a tag with the same name exists in any letter case. New tags always get a
        /// fresh ObjectId string as their Id, replacing any Id set by the caller.
        /// </summary>
        private static Tag AddTag(LiteDatabase db, Tag tag)
        {
            if (tag == null)
            {
                return null;
            }

            var tags = db.GetCollection<Tag>(TagCollection);
            if (tags.Exists(t => t.Name.Equals(tag.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ItemExistsException("Tag already exists: " + tag.Name);
            }

            tag.Id = ObjectId.NewObjectId().ToString();
            tag.CreationDate = tag.ModifiedDate = DateTime.UtcNow;
            string id = tags.Insert(tag);

            if (!string.IsNullOrEmpty(id))
            {
                return tags.FindById(id);
            }

            throw new RoomFacilitiesDataStoreException("Failed to add tag entry to database");
        }

        /// <summary>
        /// Keeps CreationDate from the stored tag and returns the record as re-read after the
        /// update. A null tag returns null without touching the database.
        /// </summary>
        private static Tag UpdateTag(LiteDatabase db, Tag tag)
        {
            if (tag == null)
            {
                return null;
            }

            var tags = db.GetCollection<Tag>(TagCollection);
            var existing = tags.FindOne(t => t.Id == tag.Id);
            if (existing == null)
            {
                throw new ItemNotFoundException($"Tag not found {tag.Name} (ID: {tag.Id})");
            }

            // The uniqueness check runs only when the name changes in more than case. Renaming
            // "wifi" to "WiFi" skips it, because the only match would be this same tag.
            if (!tag.Name.Equals(existing.Name, StringComparison.OrdinalIgnoreCase))
            {
                if (tags.Exists(t => t.Name.Equals(tag.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ItemExistsException("Tag already exists: " + tag.Name);
                }
            }

            tag.CreationDate = existing.CreationDate;
            tag.ModifiedDate = DateTime.UtcNow;

            if (tags.Update(tag))
            {
                return tags.FindById(tag.Id);
            }

            throw new RoomFacilitiesDataStoreException("Failed to update tag entry to database");
        }

        /// <summary>
        /// Throws for an unknown ID. Otherwise it detaches the tag from every record that uses it
        /// and then deletes it.
        /// </summary>
        private static void DeleteTag(LiteDatabase db, string tagId)
        {
            var tags = db.GetCollection<Tag>(TagCollection);
            var tag = tags.FindById(tagId);
            if (tag == null)
            {
                throw new ItemNotFoundException("Tag with specified ID not found");
            }

            // Update list of tags assigned to any items that use this tag
            var rooms = db.GetCollection<Room>(RoomCollection);
            var groups = db.GetCollection<Group>(GroupCollection);
            var profiles = db.GetCollection<MediaProfile>(ProfileCollection);
            var themeSettings = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);

            // Rooms and groups hold tags by name, so the name is passed here. Profiles and theme
            // settings are cleaned by tag Id below.
            RemoveTagFromResource(rooms, tag.Name);
            RemoveTagFromResource(groups, tag.Name);

            RemoveTagFromTaggableItems(profiles, tag.Id);
            RemoveTagFromTaggableItems(themeSettings, tag.Id);

            tags.Delete(tag.Id);
        }

        /// <summary>
        /// Removes from each record's Tags only the first entry that matches tagName without regard
        /// to case. When nothing matches, tagToRemove is null, and the record is saved only if
        /// Remove reports a change.
        /// </summary>
        private static void RemoveTagFromResource<T>(ILiteCollection<T> collection, string tagName)
            where T : Resource
        {
            foreach (var i in collection.Find(i => i.Tags != null).ToList())
            {
                // This matches tag names case-insensitively
                var tagToRemove = i.Tags.FirstOrDefault(t => t.Equals(tagName, StringComparison.OrdinalIgnoreCase));
                bool isUpdated = i.Tags.Remove(tagToRemove);
                if (isUpdated)
                {
                    i.ModifiedDate = DateTime.UtcNow;
                    collection.Update(i);
                }
            }
        }

        #endregion Private Methods - Tags
    }
}
