using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.WorkerService.Tasks;
using Serilog;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Handles events for connections to connector instances
    /// </summary>
    public class ConnectionsService
    {
        private readonly IEventDataStore _eventDataStore;
        private readonly ICredentialsDataStore _credentialsDataStore;
        private readonly IConnectionDataStore _connectionDataStore;
        private readonly WorkerService _workerService;
        private readonly RoomsService _roomsService;
        private readonly SyncService _syncService;
        private readonly IConnectorFactory _connectorFactory;
        private readonly string _appDataPath;
        private readonly string _logPath;
        /// <summary>
        /// Active connectors keyed by connection ID; at most one entry per ID, since it is only
        /// written by key and removed by ID.
        /// </summary>
        private readonly Dictionary<string, IConnector> _activeConnections = new();

        public ConnectionsService(IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore, IConnectionDataStore connectionDataStore,
            WorkerService workerService, SyncService syncService, RoomsService roomsService, IConnectorFactory connectorFactory,  Microsoft.Extensions.Configuration.IConfiguration config)
        {
            _eventDataStore = eventDataStore;
            _credentialsDataStore = credentialsDataStore;
            _connectionDataStore = connectionDataStore;
            _workerService = workerService;
            _roomsService = roomsService;
            _syncService = syncService;
            _connectorFactory = connectorFactory;
            _appDataPath = config["appDataPath"] ?? "";
            _logPath = config["logPath"] ?? "";
        }

        /// <summary>
        /// Loads connectors for existing connection
        /// </summary>
        /// <param name="cancellationToken"></param>
        internal async Task LoadData(CancellationToken cancellationToken)
        {
            // Only a null worker service stops loading here; a null data store or factory would
            // fail further on.
            if (_workerService == null)
            {
                Log.Warning("Worker service not initialised");
                return;
            }

            //Create the connectors
            var connections = _connectionDataStore.GetConnections();
            foreach (var connection in connections)
            {
                // Cancellation is checked between connections, so connectors already created stay
                // active when loading stops part way.
                cancellationToken.ThrowIfCancellationRequested();
                await CreateConnector(connection, cancellationToken);
            }
        }

        /// <summary>
        /// Checks for additional connections that may be set up triggered by a change in licence
        /// </summary>
        /// <param name="cancellationToken"></param>
        public async Task HandleLicenceChange(CancellationToken cancellationToken)
        {
            //Check for any unlicensed connectors that now are licensed
            var connections = _connectionDataStore.GetConnections().Where(c => !_activeConnections.ContainsKey(c.Id));
            foreach (var connection in connections)
            {
                if (_connectorFactory.IsConnectorLicensed(connection.ConnectionTypeGuid))
                {
                    await CreateConnector(connection, cancellationToken);
                }
            }

            //Check for any licensed connectors that are no longer
            var activeConnections =  _activeConnections.Values.ToArray();
            foreach (var connection in activeConnections)
            {
                if (!_connectorFactory.IsConnectorLicensed(connection.Guid))
                {
                    await Deleted(connection.ConnectionId, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Creates a connector and background polling task
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task CreateConnector(ConnectionBase connection, CancellationToken cancellationToken)
        {
            // A duplicate ID is only logged; creation carries on and the new connector replaces
            // the existing entry in the map.
            if (_activeConnections.ContainsKey(connection.Id))
            {
                Log.Warning("Connector already active for connection ID {Id}", connection.Id);
            }

            // A disabled connection gets no connector and no state change, so any earlier error
            // state stays as it was.
            if (!connection.Enabled)
            {
                Log.Information("Skipping disabled connection - {Name} - {Id}", connection.Name, connection.Id);
                return;
            }

            IConnector? connector = null;
            try
            {
                connector = await _connectorFactory.CreateConnector(
                    connection,
                    _eventDataStore,
                    _credentialsDataStore,
                    _appDataPath,
                    _logPath,
                    cancellationToken);

                if (connector == null)
                {
                    Log.Warning("Unable to create connector " + connection.Name);
                    SetConnectionState(connection.Id, $"Unable to create connector");
                    return;
                }

                // The map entry is added before the tasks are scheduled, so a failure below can
                // still find the connector and remove it through RemoveActiveConnection.
                _activeConnections[connection.Id] = connector;

                var task = new ConnectorTask(_roomsService, connector);

                //Clear the sync state before starting up
                ClearConnectionState(connection.Id);

                // The polling interval is nullable seconds; how a null value is turned into a
                // TimeSpan is left to TimeSpanFromNullableSeconds.
                await _workerService.AddTask(task, DateUtils.TimeSpanFromNullableSeconds(connection.PollingInterval), true, cancellationToken);
                await StartResourceSyncScheduledTask(connector, cancellationToken);

                // Called with no error, this marks the connection as initialised and keeps any
                // resource sync error as the current error.
                SetConnectionState(connection.Id);
            }
            catch (ArgumentException ex)
            {
                Log.Warning(ex, "Unable to create connector " + connection.Name);
                SetConnectionState(connection.Id, $"Unable to create connector: {ex.Message}");
            }
            catch (FeatureNotLicensedException fnlEx)
            {
                Log.Warning(fnlEx.Message);
                SetConnectionState(connection.Id, $"Connector not licensed");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to create connector " + connection.Name);
                SetConnectionState(connection.Id, $"Unable to create connector: {ex.Message}");

                // Cleanup runs only when the factory returned a connector, because only then can
                // tasks or a map entry exist.
                if (connector != null)
                {
                    //Clean up the connector and connection
                    await RemoveActiveConnection(connector, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Handler for creation of a connection
        /// </summary>
        /// <param name="id">Connection ID</param>
        /// <param name="cancellationToken"></param>
        public async Task Created(string id, CancellationToken cancellationToken)
        {
            var connection = _connectionDataStore.GetConnection(id);
            if (connection == null)
            {
                Log.Warning("Connection {Id} not found", id);
                return;
            }

            await CreateConnector(connection, cancellationToken);
        }

        /// <summary>
        /// Handler for update of a connection - stop the background services and recreate the connector
        /// </summary>
        /// <param name="id">Connection ID</param>
        /// <param name="cancellationToken"></param>
        public async Task Updated(string id, CancellationToken cancellationToken)
        {
            var connection = _connectionDataStore.GetConnection(id);
            if (connection == null)
            {
                Log.Warning("Connection {Id} not found", id);
                return;
            }

            //Get the active connection, if appropriate remove the tasks and cancel any sync
            var activeConnection = _activeConnections.ContainsKey(id) ? _activeConnections[id] : null;
            if (activeConnection != null)
            {
                await RemoveActiveConnection(activeConnection, cancellationToken);
            }

            //Sync state flags should be clear but let's make sure
            SetConnectionSyncRequired(id, true);

            await CreateConnector(connection, cancellationToken);
        }

        /// <summary>
        /// Handler for deletion of a connection
        /// </summary>
        /// <param name="id">Connection ID</param>
        /// <param name="cancellationToken"></param>
        public async Task Deleted(string id, CancellationToken cancellationToken)
        {
            //Get the active connection, if appropriate remove the tasks and cancel any sync
            var activeConnection = _activeConnections.ContainsKey(id) ? _activeConnections[id] : null;
            // An ID with no active connector, for example a disabled or unlicensed connection, is
            // ignored.
            if (activeConnection == null)
            {
                return;
            }

            await RemoveActiveConnection(activeConnection, cancellationToken);
        }

        /// <summary>
        /// Runs the resource sync task if required on the connector
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        public async Task SyncConnectionResources(string id, CancellationToken cancellationToken)
        {
            var connector = _activeConnections.ContainsKey(id) ? _activeConnections[id] : null;
            if (connector == null)
            {
                return;
            }

            var connection = connector.ConnectionData;
            // Connections with ResourcesToSync.None get neither an on-demand nor a scheduled
            // resource sync.
            if (connection.SyncResources != Belrofen.Model.ResourcesToSync.None)
            {
                Log.Information("Running resource sync task for connection - {Name} - {Id}", connection.Name, connection.Id);
                var syncTask = new ResourceSyncTask(_syncService, connector);
                // Runs immediately and waits for the result instead of waiting for the scheduled
                // interval; the returned task is disposed at the end of the method.
                using var task = await WorkerService.RunTaskNow(syncTask, cancellationToken);

                Log.Information("Resource sync task complete: {Status}", task.LastStatus);
            }
        }

        /// <summary>
        /// Starts a scheduled task for resource sync to run at a defined interval
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task StartResourceSyncScheduledTask(IConnector connector, CancellationToken cancellationToken)
        {
            var connection = connector.ConnectionData;
            if (connection.SyncResources != Belrofen.Model.ResourcesToSync.None)
            {
                Log.Debug("Start resource sync scheduled task for connection {Id}", connector.ConnectionId);
                // The configured interval is raised to at least MinResourceSyncInterval, and
                // DefaultResourceSyncInterval is used when none is set.
                var interval = DateUtils.Max(
                    ConnectionConstants.MinResourceSyncInterval,
                    connection.ResourceSyncInterval ?? ConnectionConstants.DefaultResourceSyncInterval);
                var syncTask = new ResourceSyncTask(_syncService, connector);
                await _workerService.AddTask(syncTask, interval, true, cancellationToken);
            }
        }

        /// <summary>
        /// Clears the specified field on the connection state data
        /// </summary>
        /// <param name="connectionId"></param>
        private void ClearConnectionState(string connectionId)
        {
            Log.Debug("Clear connection state for connection {Id}", connectionId);
            var data = _connectionDataStore.GetSyncState(connectionId);
            if (data == null)
            {
                data = new ConnectionSyncState { Id = connectionId };
            }

            data.ResourceSyncStarted = null;
            data.LastResourceSyncError = null;
            data.LastError = null;
            data.LastErrorTime = null;

            _connectionDataStore.SetSyncState(data);

            //Clear any related error states on the events
            var resources = _roomsService.GetActiveResourcesForConnection(connectionId);
            // The event store is only called when the connection has active resources.
            if (resources.Any())
            {
                _eventDataStore.SetEventSyncErrorState(resources.Select(r => r.Id), null);
            }
        }

        /// <summary>
        /// Sets the connection state to error on the state data
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="error"></param>
        private void SetConnectionState(string connectionId, string? error = null)
        {
            Log.Debug("Set connection state for connection {Id} - {Error}", connectionId, error);
            var data = _connectionDataStore.GetSyncState(connectionId);
            if (data == null)
            {
                data = new ConnectionSyncState {Id = connectionId};
            }

            // A null or empty error counts as success.
            if (!string.IsNullOrEmpty(error))
            {
                data.LastError = error;
                data.LastErrorTime = DateTime.UtcNow;
            }
            else
            {
                //Clear local errors (ResourceSync and Initialise, leave Sync errors)  
                data.LastError = data.LastResourceSyncError;
                // The error time is cleared when no resource sync error is carried over.
                if (string.IsNullOrEmpty(data.LastError))
                {
                    data.LastErrorTime = null;
                }
                data.LastIntialised = DateTime.UtcNow;
            }
            _connectionDataStore.SetSyncState(data);
        }

        /// <summary>
        /// Sets the connection state to indicate that resources need to be synced to connections
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="clearStarted"></param>
        private void SetConnectionSyncRequired(string connectionId, bool clearStarted = false)
        {
            Log.Debug("Set connection sync required state for connection {Id} (clearStarted: {ClearStarted})", connectionId, clearStarted);
            var data = _connectionDataStore.GetSyncState(connectionId);
            if (data == null)
            {
                data = new ConnectionSyncState { Id = connectionId };
            }

            data.SyncResourcesRequired = true;

            if (clearStarted)
            {
                data.ResourceSyncStarted = null;
            }
            _connectionDataStore.SetSyncState(data);
        }

        /// <summary>
        /// Performs housekeeping on connection and related data
        /// </summary>
        public void CheckData()
        {
            Log.Information("Checking connection data consistency");
            _connectionDataStore.CheckData();
        }

        /// <summary>
        /// Closes the background tasks and removes the connection from the active list
        /// </summary>
        /// <param name="activeConnection"></param>
        private async Task RemoveActiveConnection(IConnector activeConnection, CancellationToken cancellationToken)
        {
            Log.Information("Removing tasks for connection - {Name} - {Id}", activeConnection.ConnectionName, activeConnection.ConnectionId);
            // Tasks are removed before the map entry, so that a failure here leaves the connector
            // listed and it can be removed again.
            await _workerService.RemoveTask(activeConnection.ConnectionId, cancellationToken);

            Log.Information("Removing connection instance - {Name} - {Id}", activeConnection.ConnectionName, activeConnection.ConnectionId);
            if (_activeConnections.ContainsKey(activeConnection.ConnectionId))
            {
                _activeConnections.Remove(activeConnection.ConnectionId);
            }
        }
    }
}
