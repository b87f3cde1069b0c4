using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Connectors.Facilitor;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model.RoomFacilities;
using FacilitorStandIn;

namespace FacilitorConnector.Tests;

/// <summary>
/// A stand-in Facilitor API whose list pages hold two items, with rooms 1-3 and room 4 combining
/// 2 and 3; temporary event and credentials stores; and a connector initialised against them
/// (built directly, behind the descriptor's licence check).
/// </summary>
public sealed class StandInSetup : IAsyncDisposable
{
    public const string Key = "facilitor-key";
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "facilitor-tests-" + Guid.NewGuid());
    public StandInServer Server { get; private set; }
    public EventData Events { get; private set; }
    public Belrofen.Reserva.Connectors.Facilitor.FacilitorConnector Connector { get; private set; }

    public static async Task<StandInSetup> StartAsync(string key = Key)
    {
        var setup = new StandInSetup();
        Directory.CreateDirectory(setup._folder);
        setup.Server = await StandInServer.StartAsync(new[]
        {
            new StandInRoom { Id = 1, Name = "Boardroom" },
            new StandInRoom { Id = 2, Name = "Room A" },
            new StandInRoom { Id = 3, Name = "Room B" },
            new StandInRoom { Id = 4, Name = "Room A+B", Parts = { 2, 3 } }
        }, Key, maxPageSize: 2);
        setup.Events = new EventData(DataStoreType.LiteDb, Path.Combine(setup._folder, "events.db"));
        var credentials = new CredentialsData(DataStoreType.File, Path.Combine(setup._folder, "credentials.db"));
        var credentialsId = credentials.AddCredentials(new KeyCredentials { KeyId = "reserva", KeyValue = key, Context = "facilitor" });
        var connection = new FacilitorConnection
        {
            Id = "facilitor-connection",
            Name = "Facilitor",
            URL = setup.Server.Url,
            Credentials = new CredentialsRef<KeyCredentials> { Id = credentialsId }
        };
        setup.Connector = new Belrofen.Reserva.Connectors.Facilitor.FacilitorConnector(connection, setup.Events, credentials);
        await setup.Connector.Initialise();
        return setup;
    }

    /// <summary>
    /// The rooms as the room store holds them: the connector's rooms with an id.
    /// </summary>
    public async Task<List<Room>> RoomsAsync()
    {
        var rooms = (await Connector.GetResources()).OfType<Room>().ToList();
        rooms.ForEach(r => r.Id = "room-" + r.SourceId);
        return rooms;
    }

    public async ValueTask DisposeAsync()
    {
        await Server.DisposeAsync();
        Events.Dispose();
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }
}
