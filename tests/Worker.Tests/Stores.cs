using Belrofen.Connection.Data;
using Belrofen.Credentials.Data;
using Belrofen.Devices.Data;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Notifications.Data;
using Belrofen.Reserva.RoomFacilities.Data;
using LazyCache;

// The stores and the notification queue's semaphore are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Worker.Tests;

/// <summary>
/// The worker's stores as LiteDB files in a temporary folder, removed on dispose.
/// </summary>
internal sealed class Stores : IDisposable
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "worker-tests-" + Guid.NewGuid());
    public RoomFacilitiesData Rooms { get; }
    public ConnectionData Connections { get; }
    public EventData Events { get; }
    public NotificationsData Notifications { get; }
    public CredentialsData Credentials { get; }
    public DeviceData Devices { get; }
    public Belrofen.FileStore.FileStore Files { get; }

    public Stores()
    {
        Directory.CreateDirectory(Folder);
        Rooms = new RoomFacilitiesData(Store("rooms.db"), false, new CachingService());
        Connections = new ConnectionData(Store("connections.db"));
        Events = new EventData(Store("events.db"));
        Notifications = new NotificationsData(Store("notifications.db"));
        Credentials = new CredentialsData(Store("credentials.db"));
        Devices = new DeviceData(Store("devices.db"));
        Files = new Belrofen.FileStore.FileStore(new DataStore { DataStoreType = DataStoreType.FileStore, DataStoreName = Path.Combine(Folder, "files") });
    }

    private DataStore Store(string name) =>
        new() { DataStoreType = DataStoreType.LiteDb, DataStoreName = Path.Combine(Folder, name) };

    public void Dispose()
    {
        Rooms.Dispose();
        Events.Dispose();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
