using Belrofen.Common;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Shared.Tests;

/// <summary>
/// What each connector's stand-in setup holds: the stand-in server, a temporary folder with the
/// event store, and the connector; disposing stops the server and removes the folder.
/// </summary>
public abstract class StandInSetupBase<TServer, TConnector> : IAsyncDisposable where TServer : IAsyncDisposable where TConnector : IConnector
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "standin-tests-" + Guid.NewGuid());
    public TServer Server { get; protected set; }
    public EventData Events { get; protected set; }
    public TConnector Connector { get; protected set; }

    /// <summary>
    /// The rooms as the room store holds them: the connector's rooms with an id.
    /// </summary>
    public async Task<List<Room>> RoomsAsync()
    {
        var rooms = (await Connector.GetResources(CancellationToken.None)).OfType<Room>().ToList();
        rooms.ForEach(r => r.Id = "room-" + r.SourceId);
        return rooms;
    }

    public virtual async ValueTask DisposeAsync()
    {
        await Server.DisposeAsync();
        Events.Dispose();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
