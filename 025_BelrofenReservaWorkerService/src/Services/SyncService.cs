using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Syncs a connection's rooms and groups from its connector into the room store, and keeps the
    /// connection's sync state that the web API reads.
    /// </summary>
    public class SyncService
    {
        /// <summary>
        /// A scheduled run comes one interval after the previous run started, truncated to whole
        /// seconds, so a sync last done slightly less than one interval ago is still due.
        /// </summary>
        private static readonly TimeSpan IntervalTolerance = TimeSpan.FromMinutes(1);

        private readonly IConnectionDataStore _connectionDataStore;
        private readonly IRoomFacilitiesDataStore _roomData;

        public SyncService(IConnectionDataStore connectionDataStore, IRoomFacilitiesDataStore roomData)
        {
            _connectionDataStore = connectionDataStore;
            _roomData = roomData;
        }

        /// <summary>
        /// True when the connection syncs resources, no sync is running, and a sync was asked for,
        /// never succeeded, or last succeeded at least one sync interval ago.
        /// </summary>
        public bool SyncRequired(IConnector connector)
        {
            var connection = connector.ConnectionData;
            if (connection == null || connection.SyncResources == ResourcesToSync.None)
            {
                return false;
            }

            var state = _connectionDataStore.GetSyncState(connector.ConnectionId);
            if (state == null)
            {
                return true;
            }

            if (state.ResourceSyncInProgress())
            {
                Log.Information("Resource sync already in progress for connection {Id}", connector.ConnectionId);
                return false;
            }

            if (state.SyncResourcesRequired || state.LastResourceSyncSuccess == null)
            {
                return true;
            }

            var interval = DateUtils.Max(
                ConnectionConstants.MinResourceSyncInterval,
                connection.ResourceSyncInterval ?? ConnectionConstants.DefaultResourceSyncInterval);
            return DateTime.UtcNow - state.LastResourceSyncSuccess.Value >= interval - IntervalTolerance;
        }

        /// <summary>
        /// Fetches the connector's resources, adds or updates its rooms and groups by source id and
        /// deletes those of the connection no longer returned. The started stamp is always cleared.
        /// </summary>
        public async Task SyncResources(IConnector connector, CancellationToken cancellationToken)
        {
            var connectionId = connector.ConnectionId;
            var started = DateTime.UtcNow;
            var state = _connectionDataStore.GetSyncState(connectionId) ?? new ConnectionSyncState { Id = connectionId };
            state.ResourceSyncStarted = started;
            _connectionDataStore.SetSyncState(state);

            string error = null;
            try
            {
                Log.Information("Syncing resources for connection - {Name} - {Id}", connector.ConnectionName, connectionId);
                var resources = (await connector.GetResources(cancellationToken))?.ToList() ?? new List<Resource>();
                cancellationToken.ThrowIfCancellationRequested();

                if (connector.ConnectionData.SyncResources == ResourcesToSync.ResourcesFromReservaToResourceScheduler)
                {
                    // Rooms are kept here and sent out by the connector's own run, so nothing is
                    // taken into the room store.
                    Log.Information("Resources for connection {Id} are kept locally, not synced in", connectionId);
                }
                else
                {
                    SyncGroups(connectionId, resources.OfType<Group>().ToList());
                    SyncRooms(connectionId, resources.OfType<Room>().ToList());
                }
            }
            catch (Exception e) when (!cancellationToken.IsCancellationRequested)
            {
                Log.Error(e, "Resource sync failed for connection {Id} - {Message}", connectionId, e.Message);
                error = e.Message;
                throw;
            }
            finally
            {
                // Read again, since the connection state may have been changed during the sync.
                state = _connectionDataStore.GetSyncState(connectionId) ?? state;
                state.ResourceSyncStarted = null;
                if (error != null)
                {
                    state.LastResourceSyncError = error;
                    state.LastError = error;
                    state.LastErrorTime = DateTime.UtcNow;
                }
                else if (!cancellationToken.IsCancellationRequested)
                {
                    state.SyncResourcesRequired = false;
                    state.LastResourceSyncSuccess = started;
                    state.LastResourceSyncError = null;
                }
                _connectionDataStore.SetSyncState(state);
            }
        }

        private void SyncGroups(string connectionId, IList<Group> groups)
        {
            var added = new List<Group>();
            var keepIds = new HashSet<string>();
            foreach (var group in groups)
            {
                var existing = _roomData.FindGroupBySourceId(group.SourceId, connectionId);
                if (existing == null)
                {
                    group.ConnectionId = connectionId;
                    group.ParentGroup = null;
                    added.Add(group);
                    continue;
                }

                keepIds.Add(existing.Id);
                if (CopySourceFields(group, existing))
                {
                    _roomData.UpdateGroup(existing);
                }
            }

            if (added.Any())
            {
                _roomData.AddGroups(added);
            }

            var addedSourceIds = new HashSet<string>(added.Select(g => g.SourceId));
            var removed = _roomData.GetGroups(connectionId)
                .Where(g => !keepIds.Contains(g.Id) && !addedSourceIds.Contains(g.SourceId))
                .Select(g => g.Id).ToList();
            foreach (var id in removed)
            {
                _roomData.DeleteGroup(id);
            }

            Log.Information("Groups synced for connection {Id}: {Added} added, {Removed} removed", connectionId, added.Count, removed.Count);
        }

        private void SyncRooms(string connectionId, IList<Room> rooms)
        {
            var added = new List<Room>();
            var updated = new List<Room>();
            var keepIds = new HashSet<string>();
            foreach (var room in rooms)
            {
                var existing = _roomData.FindRoomBySourceId(room.SourceId, connectionId);
                if (existing == null)
                {
                    // The room store takes the id from the caller.
                    if (string.IsNullOrEmpty(room.Id))
                    {
                        room.Id = Guid.NewGuid().ToString();
                    }
                    room.ConnectionId = connectionId;
                    // A parent group from the connector is replaced by the stored group with its
                    // source id.
                    room.ParentGroup = room.ParentGroup?.SourceId != null
                        ? _roomData.FindGroupBySourceId(room.ParentGroup.SourceId, connectionId)
                        : null;
                    added.Add(room);
                    continue;
                }

                keepIds.Add(existing.Id);
                if (CopySourceFields(room, existing))
                {
                    updated.Add(existing);
                }
            }

            if (updated.Any())
            {
                _roomData.UpdateRooms(updated);
            }

            if (added.Any())
            {
                _roomData.AddRooms(added);
            }

            var addedSourceIds = new HashSet<string>(added.Select(r => r.SourceId));
            var removed = _roomData.GetRooms(connectionId, includeDisabled: true)
                .Where(r => !keepIds.Contains(r.Id) && !addedSourceIds.Contains(r.SourceId))
                .Select(r => r.Id).ToList();
            if (removed.Any())
            {
                _roomData.DeleteRooms(removed);
            }

            Log.Information("Rooms synced for connection {Id}: {Added} added, {Updated} updated, {Removed} removed",
                connectionId, added.Count, updated.Count, removed.Count);
        }

        /// <summary>
        /// Copies the values the data source owns onto the stored resource; true if any changed.
        /// </summary>
        private static bool CopySourceFields(Resource from, Resource to)
        {
            if (to.Name == from.Name && to.EmailAddress == from.EmailAddress && to.Description == from.Description)
            {
                return false;
            }

            to.Name = from.Name;
            to.EmailAddress = from.EmailAddress;
            to.Description = from.Description;
            to.ModifiedDate = DateTime.UtcNow;
            return true;
        }
    }
}
