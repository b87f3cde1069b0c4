/*
 * Releases the _dbMem database on disposal and supplies static helpers that work on a LiteDatabase
 * passed in by the caller. ValidateGroups resolves an item's group references against the group
 * collection, and the two Populate methods load a parent chain before computing effective
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Belrofen.Common;
using Serilog;
using Semver;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.RoomFacilities;
namespace Belrofen.Reserva.RoomFacilities.Data
{
    partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
        #region Dispose

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose managed state (managed objects).
                    _dbMem?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        /// <summary>
        /// Returns null when Groups is null. A group with an Id must already exist. A group with
        /// only a Name is matched case-insensitively and gets the stored Id written back into the
        /// caller's object. A group with neither is kept as given.
        /// </summary>
        private static IList<Group> ValidateGroups<T>(LiteDatabase db, T items)
            where T: IGroupAssignedItem
        {
            var groups = items.Groups;
            if (groups==null)
                return null;

            
            
            var collection = db.GetCollection<Group>(GroupCollection);
            var validated = new List<Group>();

            foreach (Group group in groups)
            {
                if (!string.IsNullOrEmpty(group.Id))
                {
                    if (!collection.Exists(g => g.Id==group.Id))
                        throw new ItemNotFoundException($"Group ID does not exist: {group.Id}");
                }
                else if (!string.IsNullOrEmpty(group.Name))
                {
                    var dbGroup = collection.FindOne(g => g.Name.Equals(group.Name, StringComparison.OrdinalIgnoreCase));
                    if (null == dbGroup)
                        throw new ItemNotFoundException($"Group does not exist: {group.Name}");
                    group.Id = dbGroup.Id;
                }
                
                validated.Add(group);
            }
            // Keeps the first entry per Id, so one group listed both by Id and by Name collapses
            // to a single entry.
            return validated.DistinctBy(g => g.Id).ToList();
        }


        private static void PopulateRoomEffectiveProperties(LiteDatabase db, Room? room)
        {
            // A room without a parent Id skips PopulateEffectiveProperties entirely, unlike a
            // group.
            if (!string.IsNullOrEmpty(room?.ParentGroup?.Id))
            {
                // The parent reference is replaced with the result of FindGroupAllParents before
                // effective properties are computed from it.
                room.ParentGroup = FindGroupAllParents(db, room.ParentGroup.Id);
                room.PopulateEffectiveProperties();
            }
        }

        private static void PopulateGroupEffectiveProperties(LiteDatabase db, Group group)
        {
            if (!string.IsNullOrEmpty(group?.ParentGroup?.Id))
            {
                group.ParentGroup = FindGroupAllParents(db, group.ParentGroup.Id);
            }
            // Runs even when the group has no parent.
            group.PopulateEffectiveProperties();
        }
    }
}
