using Belrofen.Common;
using Belrofen.Connection.Data;
using Belrofen.Devices.Data;
using Belrofen.Model;
using Belrofen.Reserva.Common;

namespace Belrofen.Reserva.WorkerService.Services;

public class RoomsService
{
    private readonly IRoomFacilitiesDataStore _roomData;
    private readonly IConnectionDataStore _connectionData;
    private readonly IEventDataStore _eventData;

    public RoomsService(IRoomFacilitiesDataStore roomData, IConnectionDataStore connectionData, IEventDataStore eventData)
    {
        _roomData = roomData;
        _connectionData = connectionData;
        _eventData = eventData;
    }

    /// <summary>
    /// Gets all the resources available for a connection on the current license
    /// </summary>
    /// <param name="connectionId">The ID of the connection who's licensed resources should be retrieved</param>
    /// <returns>A collection of resources available under the connections license</returns>
    public IEnumerable<Belrofen.Model.Resource> GetActiveResourcesForConnection(string connectionId)
    {
        // With no room store available, an empty sequence is returned rather than throwing, so
        // callers see no licensed rooms.
        if (_roomData == null)
        {
            return Enumerable.Empty<Belrofen.Model.Resource>();
        }

        // Duplicates are removed using the equality defined by Resource, so each one is listed
        // once.
        return _roomData.GetRooms(connectionId).Distinct();
    }

    public void CheckRoomData()
    {
        Serilog.Log.Information("Checking room facility data consistency");
        // The selection is deferred and only runs when CheckData enumerates the IDs.
        var ids = _connectionData.GetConnections().Select(c => c.Id);
        _roomData.CheckData(ids);
    }

    public void CheckEventData()
    {
        Serilog.Log.Information("Checking event data consistency");
        var ids = _roomData.GetRoomIds(null, true);
        // The room IDs are materialised into a list before the event store checks against them.
        _eventData.CheckData(ids.ToList());
    }

    public void Tidy()
    {
        // Rooms are checked against connections before events are checked against rooms, and only
        // then are stale issues cleared.
        CheckRoomData();
        CheckEventData();

        Serilog.Log.Information("Clearing stale room facility issues");
        _roomData.TidyIssues();
    }
}
