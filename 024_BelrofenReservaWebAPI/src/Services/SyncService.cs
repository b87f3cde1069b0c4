/*
 * Handles resource sync for a connection. SyncResources flags the stored sync state as needing a
 * resource sync, saves that state and then hands off to the update service. GetConnectionSyncState
 * maps the stored state to a DTO and fills in the latest event sync success time across the
 * connection's rooms. Both methods read the sync state from the connection data store by
 * connection ID.
 */
using AutoMapper;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrofen.Connection.Data;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class SyncService : ISyncService
    {
        private readonly IRoomFacilitiesDataStore _roomDataStore;
        private readonly IConnectionDataStore _connectionDataStore;
        private readonly IEventDataStore _eventDataStore;
        private readonly IMapper _mapper;
        private readonly IUpdateService _updateService;

        public SyncService(IMapper mapper,
            IConnectionDataStore connectionsData,
            IEventDataStore eventData,
            IRoomFacilitiesDataStore roomData,
            IUpdateService updateService)
        {
            _mapper = mapper;
            _connectionDataStore = connectionsData;
            _updateService = updateService;
            _eventDataStore = eventData;
            _roomDataStore = roomData;
        }

        /// <summary>
        /// Signals to the connection process that a sync is required. This kicks off the process of requesting resource data
        /// from the connection, which then POSTs it back to the Webapi. Once the data is processed, DataChangedEvents are 
        /// generated and the sync process is updated
        /// </summary>
        /// <param name="connectionId">ID of the connection to be updated</param>
        /// <param name="force"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ConnectionNotFoundException"></exception>
        /// <exception cref="ConnectionSyncInProgressException"></exception>
        public async Task SyncResources(string connectionId, bool force = false, CancellationToken cancellationToken = default)
        {
            // An unknown ID throws before any sync state is read or changed.
            var connection = _connectionDataStore.GetConnection(connectionId) ??
                             throw new ConnectionNotFoundException("Connection with specified ID not found");

            var syncState = _connectionDataStore.GetSyncState(connectionId);

            // When the connection has no stored sync state, the method returns without flagging or
            // starting anything and without an error.
            if (syncState != null)
            {
                // Passing force skips the in-progress check, so a sync can be requested while
                // another one is running.
                if (!force && syncState.ResourceSyncInProgress())
                {
                    throw new ConnectionSyncInProgressException("Resource sync already in progress for connection ID " + connectionId);
                }

                // The flag is saved before the update service is called, so the required sync
                // stays recorded even if that call fails or is cancelled.
                syncState.SyncResourcesRequired = true;
                _connectionDataStore.SetSyncState(syncState);

                await _updateService.SyncConnectionResources(connectionId, cancellationToken);
            }
        }

        public ConnectionSyncStateDTO GetConnectionSyncState(string connectionId)
        {
            // Mapping happens first. If the mapper yields null for a missing state, the event time
            // below is not set.
            var syncstate = _mapper.Map<ConnectionSyncStateDTO>(_connectionDataStore.GetSyncState(connectionId));

            var resourceIds = _roomDataStore.GetRoomIds(connectionId);

            // With no rooms, LastEventSyncSuccess keeps the value the mapping gave it.
            if (resourceIds.Any())
            {
                var resourceSyncStates = _eventDataStore.GetResourceSyncState(resourceIds);
                if (resourceSyncStates != null && syncstate != null)
                {
                    // Keeps the latest non-null success time, starting from DateTime's default.
                    // For the times 09:30, none and 10:00 the result is 10:00. If the default
                    // remains, no room had a success time, and that is reported as null.
                    var lastEventSuccessTime = resourceSyncStates.Aggregate(default(DateTime), (lastSuccess, next) =>
                        next.LastSyncSuccessTime.HasValue && next.LastSyncSuccessTime.Value > lastSuccess
                            ? next.LastSyncSuccessTime.Value
                            : lastSuccess, r => r);
                    syncstate.LastEventSyncSuccess =
                        lastEventSuccessTime == default(DateTime) ? null : lastEventSuccessTime;
                }
            }

            return syncstate;
        }

    }
}
