using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Connectors.ExchangeGraph;
using Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model.RoomFacilities;
using GraphStandIn;

namespace ExchangeGraphConnector.Tests;

/// <summary>
/// A stand-in tenant with three rooms (two per page), temporary event and credentials stores, and
/// a connector initialised against them (built directly, behind the descriptor's licence check),
/// its sign-in authority and Graph endpoint pointed at the stand-in.
/// </summary>
public sealed class StandInSetup : IAsyncDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "graph-tests-" + Guid.NewGuid());
    public Tenant Tenant { get; } = new() { RoomPageSize = 2 };
    public StandInServer Server { get; private set; }
    public EventData Events { get; private set; }
    public Belrofen.Reserva.Connectors.ExchangeGraph.ExchangeGraphConnector Connector { get; private set; }

    public static async Task<StandInSetup> StartAsync(TrustedCertificate certificate, string secret = null)
    {
        var setup = new StandInSetup();
        setup.Tenant.Rooms.Add(new StandInRoom { Id = "r1", DisplayName = "Boardroom", EmailAddress = "boardroom@example.com" });
        setup.Tenant.Rooms.Add(new StandInRoom { Id = "r2", DisplayName = "Meeting Room", EmailAddress = "meeting@example.com" });
        setup.Tenant.Rooms.Add(new StandInRoom { Id = "r3", DisplayName = "Huddle", EmailAddress = "huddle@example.com" });
        Directory.CreateDirectory(setup._folder);
        setup.Server = await StandInServer.StartAsync(setup.Tenant, certificate.Certificate);
        GraphServiceClientFactory.AuthorityHost = new Uri(setup.Server.Url);
        GraphServiceClientFactory.GraphEndpoint = new Uri(setup.Server.Url);

        setup.Events = new EventData(DataStoreType.LiteDb, Path.Combine(setup._folder, "events.db"));
        var credentials = new CredentialsData(DataStoreType.File, Path.Combine(setup._folder, "credentials.db"));
        var credentialsId = credentials.AddCredentials(new KeyCredentials
        {
            KeyId = setup.Tenant.ClientId, SecondaryId = setup.Tenant.TenantId, KeyValue = secret ?? setup.Tenant.ClientSecret, Context = "graph"
        });
        var connection = new ExchangeGraphConnection
        {
            Id = "graph-connection",
            Name = "Exchange Online",
            Credentials = new CredentialsRef<KeyCredentials> { Id = credentialsId }
        };
        setup.Connector = new Belrofen.Reserva.Connectors.ExchangeGraph.ExchangeGraphConnector(connection, setup.Events, credentials);
        await setup.Connector.Initialise();
        return setup;
    }

    /// <summary>
    /// The rooms as the room store holds them: the connector's rooms with an id.
    /// </summary>
    public async Task<List<Room>> RoomsAsync()
    {
        var rooms = (await Connector.GetResources(CancellationToken.None)).OfType<Room>().ToList();
        rooms.ForEach(r => r.Id = "room-" + r.SourceId);
        return rooms;
    }

    public async ValueTask DisposeAsync()
    {
        GraphServiceClientFactory.AuthorityHost = null;
        GraphServiceClientFactory.GraphEndpoint = null;
        await Server.DisposeAsync();
        Events.Dispose();
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }
}
