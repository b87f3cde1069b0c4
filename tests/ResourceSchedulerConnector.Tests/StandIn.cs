using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Connectors.ResourceScheduler;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Model.RoomFacilities;
using ResourceSchedulerStandIn;

namespace ResourceSchedulerConnector.Tests;

/// <summary>
/// A stand-in server with two rooms, temporary event and credentials stores, and a connector
/// initialised against them (built directly, behind the descriptor's licence check).
/// </summary>
public sealed class StandInSetup : IAsyncDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "rs-tests-" + Guid.NewGuid());
    public Scheduler Scheduler { get; } = new(new[]
    {
        new StandInResource { Id = 101, Description = "Boardroom", EmailAddress = "boardroom@example.com" },
        new StandInResource { Id = 102, Description = "Meeting Room" }
    });
    public StandInServer Server { get; private set; }
    public EventData Events { get; private set; }
    public Belrofen.Reserva.Connectors.ResourceScheduler.ResourceSchedulerConnector Connector { get; private set; }

    public static async Task<StandInSetup> StartAsync(TrustedCertificate certificate, string password = "secret")
    {
        var setup = new StandInSetup();
        Directory.CreateDirectory(setup._folder);
        setup.Server = await StandInServer.StartAsync(setup.Scheduler, certificate.Certificate, "reserva", "secret");
        setup.Events = new EventData(DataStoreType.LiteDb, Path.Combine(setup._folder, "events.db"));
        var credentials = new CredentialsData(DataStoreType.File, Path.Combine(setup._folder, "credentials.db"));
        var credentialsId = credentials.AddCredentials(new UserCredentials { Username = "reserva", Password = password, Context = "rs" });
        var connection = new ResourceSchedulerConnection
        {
            Id = "rs-connection",
            Name = "Resource Scheduler",
            Url = setup.Server.Url,
            Credentials = new CredentialsRef<UserCredentials> { Id = credentialsId }
        };
        setup.Connector = new Belrofen.Reserva.Connectors.ResourceScheduler.ResourceSchedulerConnector(connection, setup.Events, credentials, setup._folder);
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
