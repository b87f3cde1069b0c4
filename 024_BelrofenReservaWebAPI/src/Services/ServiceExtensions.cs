/*
 * Binds named configuration sections to options types, then registers each data store interface
 * with a factory that builds its implementation. AddConfigs must run before AddDataStores, because
 * AddDataStores resolves the data store options and a LazyCache app cache from the collection as
 * it stands at that point.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.Configuration;

namespace Belrofen.Reserva.WebAPI.Services;

/// <summary>
/// Provides extensions for adding services.
/// </summary>
internal static class ServiceExtensions
{
    /// <summary>
    /// Adds the configs.
    /// </summary>
    /// <param name="services">The services.</param>
    /// <param name="config">The config.</param>
    /// <returns>The service collection.</returns>
    public static IServiceCollection AddConfigs(this IServiceCollection services, IConfiguration config)
    {
        // Binding happens when the options are first resolved, not here; a missing section leaves
        // that options type at its defaults.
        services.Configure<WebServiceConfiguration>(config.GetSection("webApiConfig"));
        services.Configure<UserAuthConfiguration>(config.GetSection("userAuthConfig"));
        services.Configure<DataStoreConfiguration>(config.GetSection("dataStoreConfig"));
        services.Configure<AnalyticsConfiguration>(config.GetSection("analyticsConfig"));
        services.Configure<LicenceConfiguration>(config.GetSection("licenceConfig"));
        services.Configure<TpsAuthConfig>(config.GetSection("tpsAuth"));
        services.Configure<WebSocketConfig>(config.GetSection("webSocketConfig"));

        return services;
    }

    /// <summary>
    /// Adds the data stores.
    /// </summary>
    /// <param name="services">The services.</param>
    /// <param name="config">The config.</param>
    /// <returns>The service collection.</returns>
    public static IServiceCollection AddDataStores(this IServiceCollection services, IConfiguration config)
    {
        // This builds a separate provider from the current registrations, so only services
        // registered before this call can be resolved from it.
        var provider = services.BuildServiceProvider();
        var dataStoreConfig = provider.GetRequiredService<IOptions<DataStoreConfiguration>>();
        // GetRequiredService throws if no IAppCache is registered yet; the instance resolved here
        // is captured by the room facilities factory.
        var cache = provider.GetRequiredService<LazyCache.IAppCache>();
        var stores = dataStoreConfig.Value.DataStores;
        // A missing appDataPath key yields an empty string, so a null is never passed to
        // AddDataStore.
        var appData = config["appDataPath"] ?? "";

        // Each call pairs an interface with a key naming its entry in the configured stores and a
        // factory that receives that entry.
        services
            .AddDataStore<IRoomFacilitiesDataStore>(stores, "roomFacilities", appData, s => new Belrofen.Reserva.RoomFacilities.Data.RoomFacilitiesData(s, false, cache))
            .AddDataStore<IConnectionDataStore>(stores, "connections", appData, s => new Belrofen.Connection.Data.ConnectionData(s, false))
            .AddDataStore<ICredentialsDataStore>(stores, "credentials", appData, s => new Belrofen.Credentials.Data.CredentialsData(s, false))
            .AddDataStore<IDeviceDataStore>(stores, "devices", appData, s => new Belrofen.Devices.Data.DeviceData(s, false))
            .AddDataStore<IUsersDataStore>(stores, "users", appData, s => new Belrofen.Users.Data.UsersData(s, false))
            .AddDataStore<IEventDataStore>(stores, "events", appData, s => new Belrofen.Reserva.Events.Data.EventData(s, false))
            .AddDataStore<INotificationsDataStore>(stores, "notifications", appData, s => new Belrofen.Reserva.Notifications.Data.NotificationsData(s))
            .AddDataStore<IFileStore>(stores, "fileStore", appData, s => new Belrofen.FileStore.FileStore(s));

        // Returning the same collection lets callers chain further registrations.
        return services;
    }
}
