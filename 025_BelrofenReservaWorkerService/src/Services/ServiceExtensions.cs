/*
 * Registers the worker's option bindings and data-store implementations with the
 * dependency-injection container. AddConfigs binds named configuration sections to option types.
 * AddDataStores reads the bound data-store configuration and an IAppCache back out, so it needs
 * AddConfigs and a cache registration made first. It then pairs each store interface with a
 * configuration key, the app data path and a factory for the concrete store.
 */
using LazyCache;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.FileStore;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Connection.Data;
using Belrofen.Credentials.Data;
using Belrofen.Devices.Data;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.Notifications.Data;
using Belrofen.Reserva.Model.Configuration;
using Belrofen.Reserva.RoomFacilities.Data;

namespace Belrofen.Reserva.WorkerService.Services;

internal static class ServiceExtensions
{
    /// <summary>
    /// Adds and binds the configuration settings for the data stores to the service registration
    /// </summary>
    public static IServiceCollection AddConfigs(this IServiceCollection services, IConfiguration config)
    {
        services.Configure<DataStoreConfiguration>(config.GetSection("dataStoreConfig"))
            .Configure<AnalyticsConfiguration>(config.GetSection("analyticsConfig"))
            .Configure<LicenceConfiguration>(config.GetSection("licenceConfig"))
            .Configure<WebSocketConfig>(config.GetSection("webSocketConfig"));

        return services;
    }

    public static IServiceCollection AddDataStores(this IServiceCollection services, IConfiguration config)
    {
        // Builds a temporary provider from only the registrations made so far, so anything
        // registered after this call cannot be resolved here.
        var p = services.BuildServiceProvider();
        var configValue = p.GetRequiredService<IOptions<DataStoreConfiguration>>();
        var cache = p.GetRequiredService<IAppCache>();
        var dataStores = configValue.Value.DataStores;
        // A missing appDataPath setting becomes an empty string for every store.
        var dataPath = config["appDataPath"] ?? "";
        #pragma warning disable CA1416 // Validate platform compatibility

        // Each string key names the store's entry in the DataStores configuration. Only the room
        // facilities store receives the cache resolved above.
        services.AddDataStore<IRoomFacilitiesDataStore>(dataStores, "roomFacilities",
                    dataPath, s => new RoomFacilitiesData(s, false, cache))
                .AddDataStore<IConnectionDataStore>(dataStores, "connections",
                    dataPath, s => new ConnectionData(s, false))
               .AddDataStore<ICredentialsDataStore>(dataStores, "credentials",
                    dataPath, s => new CredentialsData(s, true))
               .AddDataStore<IDeviceDataStore>(dataStores, "devices",
                    dataPath, s => new DeviceData(s, false))
               .AddDataStore<IEventDataStore>(dataStores, "events",
                    dataPath, s => new EventData(s, false))
               .AddDataStore<INotificationsDataStore>(dataStores, "notifications",
                    dataPath, s => new NotificationsData(s))
               .AddDataStore<IFileStore>(dataStores, "fileStore",
                    dataPath, s => new Belrofen.FileStore.FileStore(s));
        #pragma warning restore CA1416 // Validate platform compatibility

        return services;
    }
}
