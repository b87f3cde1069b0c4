/*
 * Builds each Graph test's fixture: a Tenant with three rooms, a StandInServer on the shared
 * certificate, LiteDB event and file credentials stores in the base class's Folder, and an
 * initialised connector. GraphServiceClientFactory.AuthorityHost and GraphEndpoint are static, so
 * StartAsync points them at the server before building the connector, and DisposeAsync sets them
 * back to null before the base class disposes the rest. The secret parameter lets a test store a
 * client secret other than the tenant's own.
 */
using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Connectors.ExchangeGraph;
using Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi;
using Belrofen.Reserva.Events.Data;
using GraphStandIn;

namespace ExchangeGraphConnector.Tests;

/// <summary>
/// A stand-in tenant with three rooms (two per page), temporary event and credentials stores, and
/// a connector initialised against them (built directly, behind the descriptor's licence check),
/// its sign-in authority and Graph endpoint pointed at the stand-in.
/// </summary>
public sealed class StandInSetup : StandInSetupBase<StandInServer, Belrofen.Reserva.Connectors.ExchangeGraph.ExchangeGraphConnector>
{
    /// <summary>
    /// A page size of 2 means the three rooms take two pages to list.
    /// </summary>
    public Tenant Tenant { get; } = new() { RoomPageSize = 2 };

    /// <summary>
    /// A null secret stores the tenant's own ClientSecret, so sign-in succeeds.
    /// </summary>
    public static async Task<StandInSetup> StartAsync(TrustedCertificate certificate, string secret = null)
    {
        var setup = new StandInSetup();
        setup.Tenant.Rooms.Add(new StandInRoom { Id = "r1", DisplayName = "Boardroom", EmailAddress = "boardroom@example.com" });
        setup.Tenant.Rooms.Add(new StandInRoom { Id = "r2", DisplayName = "Meeting Room", EmailAddress = "meeting@example.com" });
        setup.Tenant.Rooms.Add(new StandInRoom { Id = "r3", DisplayName = "Huddle", EmailAddress = "huddle@example.com" });
        // Folder is created before either store opens a file in it.
        Directory.CreateDirectory(setup.Folder);
        setup.Server = await StandInServer.StartAsync(setup.Tenant, certificate.Certificate);
        // Sign-in and Graph calls both go to the server's url, and this has to be set before the
        // connector is built and initialised.
        GraphServiceClientFactory.AuthorityHost = new Uri(setup.Server.Url);
        GraphServiceClientFactory.GraphEndpoint = new Uri(setup.Server.Url);

        setup.Events = new EventData(DataStoreType.LiteDb, Path.Combine(setup.Folder, "events.db"));
        var credentials = new CredentialsData(DataStoreType.File, Path.Combine(setup.Folder, "credentials.db"));
        // KeyId holds the client id, SecondaryId the tenant id, and KeyValue the client secret.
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
        // Initialise runs here so that tests can call the connector straight away.
        await setup.Connector.Initialise();
        return setup;
    }

    public override ValueTask DisposeAsync()
    {
        // Resetting these stops the server's url from staying in the static factory after this
        // setup is gone.
        GraphServiceClientFactory.AuthorityHost = null;
        GraphServiceClientFactory.GraphEndpoint = null;
        return base.DisposeAsync();
    }
}
