/*
 * Builds each Facilitor test's fixture: a StandInServer with four rooms that accepts only Key and
 * returns at most two items per page, LiteDB event and file credentials stores in the base class's
 * Folder, and a connector pointed at the server's URL and initialised. The key parameter goes into
 * the stored credentials only, so a value other than Key makes the server refuse the connector's
 * requests.
 */
using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Connectors.Facilitor;
using Belrofen.Reserva.Events.Data;
using FacilitorStandIn;

namespace FacilitorConnector.Tests;

/// <summary>
/// A stand-in Facilitor API whose list pages hold two items, with rooms 1-3 and room 4 combining
/// 2 and 3; temporary event and credentials stores; and a connector initialised against them
/// (built directly, behind the descriptor's licence check).
/// </summary>
public sealed class StandInSetup : StandInSetupBase<StandInServer, Belrofen.Reserva.Connectors.Facilitor.FacilitorConnector>
{
    /// <summary>
    /// The server is always started with this key, and StartAsync's key parameter defaults to it.
    /// </summary>
    public const string Key = "facilitor-key";

    public static async Task<StandInSetup> StartAsync(string key = Key)
    {
        var setup = new StandInSetup();
        Directory.CreateDirectory(setup.Folder);
        // Room 4 lists rooms 2 and 3 as its parts, which makes it the only combined room.
        setup.Server = await StandInServer.StartAsync(new[]
        {
            new StandInRoom { Id = 1, Name = "Boardroom" },
            new StandInRoom { Id = 2, Name = "Room A" },
            new StandInRoom { Id = 3, Name = "Room B" },
            new StandInRoom { Id = 4, Name = "Room A+B", Parts = { 2, 3 } }
        }, Key, maxPageSize: 2);
        setup.Events = new EventData(DataStoreType.LiteDb, Path.Combine(setup.Folder, "events.db"));
        var credentials = new CredentialsData(DataStoreType.File, Path.Combine(setup.Folder, "credentials.db"));
        // KeyId is the account name and KeyValue the API key, the same pair the tests pass to
        // FacilitorApiService.
        var credentialsId = credentials.AddCredentials(new KeyCredentials { KeyId = "svc", KeyValue = key, Context = "facilitor" });
        var connection = new FacilitorConnection
        {
            Id = "facilitor-connection",
            Name = "Facilitor",
            URL = setup.Server.Url,
            Credentials = new CredentialsRef<KeyCredentials> { Id = credentialsId }
        };
        setup.Connector = new Belrofen.Reserva.Connectors.Facilitor.FacilitorConnector(connection, setup.Events, credentials);
        // Initialise runs here so that tests can call the connector straight away.
        await setup.Connector.Initialise();
        return setup;
    }
}
