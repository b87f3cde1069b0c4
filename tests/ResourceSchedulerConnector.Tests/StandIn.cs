using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Connectors.ResourceScheduler;
using Belrofen.Reserva.Events.Data;
using ResourceSchedulerStandIn;

namespace ResourceSchedulerConnector.Tests;

/// <summary>
/// A stand-in server with two rooms, temporary event and credentials stores, and a connector
/// initialised against them (built directly, behind the descriptor's licence check).
/// </summary>
public sealed class StandInSetup : StandInSetupBase<StandInServer, Belrofen.Reserva.Connectors.ResourceScheduler.ResourceSchedulerConnector>
{
    /// <summary>
    /// Resource ids 101 and 102 become the rooms' rs-101 and rs-102 source ids.
    /// </summary>
    public Scheduler Scheduler { get; } = new(new[]
    {
        new StandInResource { Id = 101, Description = "Boardroom", EmailAddress = "boardroom@example.com" },
        new StandInResource { Id = 102, Description = "Meeting Room" }
    });

    public static async Task<StandInSetup> StartAsync(TrustedCertificate certificate, string password = "secret")
    {
        var setup = new StandInSetup();
        // The folder must exist before the stores open their files inside it.
        Directory.CreateDirectory(setup.Folder);
        setup.Server = await StandInServer.StartAsync(setup.Scheduler, certificate.Certificate, "svc", "secret");
        setup.Events = new EventData(DataStoreType.LiteDb, Path.Combine(setup.Folder, "events.db"));
        var credentials = new CredentialsData(DataStoreType.File, Path.Combine(setup.Folder, "credentials.db"));
        // The connection's credentials reference points at the returned id.
        var credentialsId = credentials.AddCredentials(new UserCredentials { Username = "svc", Password = password, Context = "rs" });
        var connection = new ResourceSchedulerConnection
        {
            Id = "rs-connection",
            Name = "Resource Scheduler",
            Url = setup.Server.Url,
            Credentials = new CredentialsRef<UserCredentials> { Id = credentialsId }
        };
        setup.Connector = new Belrofen.Reserva.Connectors.ResourceScheduler.ResourceSchedulerConnector(connection, setup.Events, credentials, setup.Folder);
        // Initialise is awaited here, so tests receive a connector that is ready to use.
        await setup.Connector.Initialise();
        return setup;
    }
}
