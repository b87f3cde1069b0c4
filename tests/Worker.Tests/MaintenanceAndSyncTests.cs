/*
 * Worker tests for resource sync, the connection lifecycle and maintenance, each working against a
 * fresh Stores instance. NewConnector saves a TestConnection in the connection store and binds a
 * FakeConnector to its generated Id. Sync runs one ResourceSyncTask through
 * WorkerService.RunTaskNow, and the tests then inspect the rooms, groups and sync state left in
 * the stores. The other tests build ConnectionsService, RoomsService and MaintenanceTask over the
 * same stores. They check that a created connection keeps running and records its error, and that
 * maintenance drops rooms and events of connections that no longer exist.
 */
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.WorkerService.Services;
using Belrofen.Reserva.WorkerService.Tasks;
using Microsoft.Extensions.Configuration;

namespace Worker.Tests;

public class MaintenanceAndSyncTests : IDisposable
{
    /// <summary>
    /// Disposed in Dispose after each test; xUnit builds a new class instance per test, so no store
    /// outlives a test.
    /// </summary>
    private readonly Stores _stores = new();

    public void Dispose() => _stores.Dispose();

    /// <summary>
    /// Hands out a fixed list of resources, or fails with the given error.
    /// </summary>
    private class FakeConnector : IConnector
    {
        public List<Resource> Resources { get; set; } = new();
        public Exception Error { get; set; }
        public ConnectionBase ConnectionData { get; set; }
        public Guid Guid => Guid.Empty;
        public string ConnectionId => ConnectionData.Id;
        public string ConnectionName => ConnectionData.Name;
        public Task Initialise(CancellationToken token) => Task.CompletedTask;
        /// <summary>
        /// Counts Run calls. The increment is interlocked because the worker may call Run from
        /// other threads while the test reads the count.
        /// </summary>
        public int Runs;
        public Task Run(IEnumerable<Resource> resources, CancellationToken token)
        {
            Interlocked.Increment(ref Runs);
            return Task.CompletedTask;
        }
        public Task<ConnectionTestResult> Test(CancellationToken token = default) => Task.FromResult<ConnectionTestResult>(null);

        /// <summary>
        /// A set Error yields a faulted task rather than a synchronous throw, so the failure
        /// surfaces where the sync awaits the resources.
        /// </summary>
        public Task<IEnumerable<Resource>> GetResources(CancellationToken token) =>
            Error != null ? Task.FromException<IEnumerable<Resource>>(Error) : Task.FromResult<IEnumerable<Resource>>(Resources);
    }

    /// <summary>
    /// Stands behind the licence check: hands out the one connector it was given.
    /// </summary>
    private class FakeFactory : IConnectorFactory
    {
        public IConnector Connector { get; set; }
        public void LoadDescriptors(string connectorPath = null) { }
        public IEnumerable<ConnectorDescriptor> GetAllDescriptors() => Enumerable.Empty<ConnectorDescriptor>();
        public ConnectorDescriptor GetDescriptor(Guid id) => null;
        /// <summary>
        /// Every connector counts as licensed, and CreateConnector returns the same fake whatever
        /// connection it is given.
        /// </summary>
        public bool IsConnectorLicensed(Guid id) => true;

        public Task<IConnector> CreateConnector(ConnectionBase connection, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore,
            string appDataPath, string logPath, CancellationToken cancellationToken = default) => Task.FromResult(Connector);
    }

    /// <summary>
    /// A connection of a loaded connector type (only those can be enabled).
    /// </summary>
    public class TestConnection : ConnectionBase
    {
    }

    private FakeConnector NewConnector()
    {
        // The Created test relies on this PollingInterval of 1 to see at least two runs within its
        // 2.5-second wait.
        var connection = new TestConnection { Name = "Test connection", SyncResources = ResourcesToSync.ToBrg, Enabled = true, PollingInterval = 1 };
        // Writes the store-generated Id back, so the fake's ConnectionId matches the stored
        // connection and its sync state.
        connection.Id = _stores.Connections.AddConnection(connection);
        return new FakeConnector { ConnectionData = connection };
    }

    private async Task<ManagedTask.Status> Sync(FakeConnector connector)
    {
        // As the worker does on a SyncConnectionResources message.
        using var task = await WorkerService.RunTaskNow(new ResourceSyncTask(new SyncService(_stores.Connections, _stores.Rooms), connector));
        return task.LastStatus;
    }

    [Fact]
    public async Task ResourceSyncAddsUpdatesAndRemovesRooms()
    {
        var connector = NewConnector();
        // The group is included in the resource list, and Room 1 points at it through ParentGroup;
        // Room 2 has no group.
        var group = new Group { Name = "Floor 1", SourceId = "g1", ConnectionId = connector.ConnectionId };
        connector.Resources = new List<Resource>
        {
            group,
            new Room { Name = "Room 1", SourceId = "r1", ConnectionId = connector.ConnectionId, ParentGroup = group, Enabled = true },
            new Room { Name = "Room 2", SourceId = "r2", ConnectionId = connector.ConnectionId, Enabled = true }
        };

        Assert.Equal(ManagedTask.Status.Success, await Sync(connector));
        var room1 = _stores.Rooms.FindRoomBySourceId("r1", connector.ConnectionId);
        Assert.NotNull(room1);
        Assert.NotNull(_stores.Rooms.FindRoomBySourceId("r2", connector.ConnectionId));
        Assert.NotNull(_stores.Rooms.FindGroupBySourceId("g1", connector.ConnectionId));
        var state = _stores.Connections.GetSyncState(connector.ConnectionId);
        // A successful sync sets the success stamp and clears ResourceSyncStarted.
        Assert.NotNull(state.LastResourceSyncSuccess);
        Assert.Null(state.ResourceSyncStarted);

        // Synced within the interval: nothing is fetched until the web API asks for a sync.
        connector.Resources = new List<Resource>
        {
            new Room { Name = "Room One", SourceId = "r1", ConnectionId = connector.ConnectionId, Enabled = true }
        };
        // Room 2 is missing from this list, yet it is expected to stay, because this sync falls
        // within the interval and nothing requested it.
        await Sync(connector);
        Assert.NotNull(_stores.Rooms.FindRoomBySourceId("r2", connector.ConnectionId));

        // Setting SyncResourcesRequired and saving the state makes the next Sync fetch resources
        // despite the interval.
        state.SyncResourcesRequired = true;
        _stores.Connections.SetSyncState(state);
        await Sync(connector);

        var updated = _stores.Rooms.FindRoomBySourceId("r1", connector.ConnectionId);
        // The room is matched by SourceId and keeps its Id while its name updates. Room 2 and the
        // group are no longer listed, so both are removed, and the request flag is cleared.
        Assert.Equal(room1.Id, updated.Id);
        Assert.Equal("Room One", updated.Name);
        Assert.Null(_stores.Rooms.FindRoomBySourceId("r2", connector.ConnectionId));
        Assert.Null(_stores.Rooms.FindGroupBySourceId("g1", connector.ConnectionId));
        Assert.False(_stores.Connections.GetSyncState(connector.ConnectionId).SyncResourcesRequired);
    }

    [Fact]
    public async Task FailedResourceSyncRecordsErrorAndClearsStartedStamp()
    {
        var connector = NewConnector();
        // GetResources now fails with this exception.
        connector.Error = new InvalidOperationException("calendar system unreachable");

        Assert.Equal(ManagedTask.Status.Failure, await Sync(connector));

        var state = _stores.Connections.GetSyncState(connector.ConnectionId);
        // On failure the started stamp is still cleared. The exception's message is stored as
        // LastResourceSyncError, and no success stamp is set.
        Assert.Null(state.ResourceSyncStarted);
        Assert.Equal("calendar system unreachable", state.LastResourceSyncError);
        Assert.Null(state.LastResourceSyncSuccess);
    }

    [Fact]
    public async Task CreatedConnectionRunsItsConnectorAndKeepsTheSyncErrorWithItsTime()
    {
        var connector = NewConnector();
        connector.Error = new InvalidOperationException("calendar system unreachable");
        using var worker = new WorkerService();
        var rooms = new RoomsService(_stores.Rooms, _stores.Connections, _stores.Events);
        // FakeFactory makes Created receive the fake connector instead of building a real one.
        var connections = new ConnectionsService(_stores.Events, _stores.Credentials, _stores.Connections, worker,
            new SyncService(_stores.Connections, _stores.Rooms), rooms, new FakeFactory { Connector = connector },
            new ConfigurationBuilder().Build());

        // The fake's GetResources fails, and the test expects Created to still record
        // LastIntialised together with the error and its time.
        await connections.Created(connector.ConnectionId, CancellationToken.None);

        var state = _stores.Connections.GetSyncState(connector.ConnectionId);
        Assert.NotNull(state.LastIntialised);
        Assert.Equal("calendar system unreachable", state.LastError);
        Assert.NotNull(state.LastErrorTime);
        // Waits for the worker to run the connector repeatedly, even though the connector's
        // GetResources keeps failing.
        await Task.Delay(2500);
        Assert.True(connector.Runs >= 2, "runs: " + connector.Runs);

        await connections.Deleted(connector.ConnectionId, CancellationToken.None);
        // After Deleted, the worker holds no waiting or running task.
        Assert.Equal(0, worker.WaitingTasksCount + worker.RunningTasksCount);
    }

    [Fact]
    public async Task MaintenanceRemovesRoomsOfDeletedConnectionsAndTheirEvents()
    {
        var connector = NewConnector();
        var kept = _stores.Rooms.AddRoom(new Room { Id = "kept", Name = "Kept", ConnectionId = connector.ConnectionId, Enabled = true });
        // This ConnectionId matches no stored connection, which makes the room an orphan for
        // maintenance.
        var orphan = _stores.Rooms.AddRoom(new Room { Id = "orphan", Name = "Orphan", ConnectionId = "deleted-connection", Enabled = true });
        var start = DateTime.UtcNow.AddHours(1);
        // Both events start an hour from now, so age alone is not what keeps or removes them.
        var keptEvent = _stores.Events.Upsert(new EventDetail { RoomId = kept.Id, Subject = "Kept", StartTime = start, EndTime = start.AddHours(1) });
        var orphanEvent = _stores.Events.Upsert(new EventDetail { RoomId = orphan.Id, Subject = "Orphan", StartTime = start, EndTime = start.AddHours(1) });

        using var worker = new WorkerService();
        var rooms = new RoomsService(_stores.Rooms, _stores.Connections, _stores.Events);
        var connections = new ConnectionsService(_stores.Events, _stores.Credentials, _stores.Connections, worker,
            new SyncService(_stores.Connections, _stores.Rooms), rooms, null, new ConfigurationBuilder().Build());
        using var notifications = new NotificationsService(_stores.Rooms, _stores.Notifications, _stores.Events,
            _stores.Credentials, _stores.Files, worker);
        var task = new MaintenanceTask(rooms, new DevicesService(_stores.Devices), connections, notifications);

        using var result = await WorkerService.RunTaskNow(task);

        Assert.Equal(ManagedTask.Status.Success, result.LastStatus);
        Assert.NotNull(_stores.Rooms.FindRoom(kept.Id));
        // Only the orphan room and its event are removed; the room of the existing connection and
        // its event remain.
        Assert.Null(_stores.Rooms.FindRoom(orphan.Id));
        Assert.NotNull(_stores.Events.Get(keptEvent));
        Assert.Null(_stores.Events.Get(orphanEvent));
    }
}
