/*
 * Registers configuration options and data stores with the dependency injection container.
 * AddConfigs binds five named configuration sections to option types. AddDataStores reads the
 * bound DataStoreConfiguration and an IAppCache from an interim provider, so AddConfigs and the
 * cache registration must come before it. It then registers each data-store interface under a key
 * in the configured store list, together with a factory.
 */
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Connection.Data;
using Belrofen.Credentials.Data;
using Belrofen.Devices.Data;
using Belrofen.FileStore;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Events.Data;
using Belrofen.Reserva.RoomFacilities.Data;
using Belrofen.Users.Data;
using Microsoft.Extensions.Options;
using LazyCache;
using Microsoft.Extensions.Configuration;

using Microsoft.Extensions.DependencyInjection;

namespace Belrofen.Reserva.MediaAPI.Services
{
    internal static class ServiceExtensions
    {
        /// <summary>
        /// Each section name must match a key in the configuration source.
        /// </summary>
        public static IServiceCollection AddConfigs(this IServiceCollection services, IConfiguration config)
        {
            return services.Configure<WebServiceConfiguration>(config.GetSection("mediaApiConfig"))
                .Configure<UserAuthConfiguration>(config.GetSection("userAuthConfig"))
                .Configure<DataStoreConfiguration>(config.GetSection("dataStoreConfig"))
                .Configure<LicenceConfiguration>(config.GetSection("licenceConfig"))
                .Configure<WebSocketConfig>(config.GetSection("webSocketConfig"));
        }

        public static IServiceCollection AddDataStores(this IServiceCollection services, IConfiguration config)
        {
            // Builds a separate provider from the registrations made so far. The cache resolved
            // here is that provider's instance, and it is the one captured by the
            // RoomFacilitiesData factory.
            var serviceProvider = services.BuildServiceProvider();
            var dataStoreConfiguration = serviceProvider.GetRequiredService<IOptions<DataStoreConfiguration>>();
            var cache = serviceProvider.GetRequiredService<IAppCache>();
            var dataStores = dataStoreConfiguration.Value.DataStores;

            // When the appDataPath key is missing, an empty string is passed to every store.
            var appDataPath = config["appDataPath"] ?? "";

            // Each call pairs an interface with a store key and a factory; RoomFacilitiesData is
            // the only store handed the cache.
            return services.AddDataStore<IRoomFacilitiesDataStore>(dataStores, "roomFacilities", appDataPath, (s) => new RoomFacilitiesData(s, false, cache))
                .AddDataStore<IConnectionDataStore>(dataStores, "connections", appDataPath, (s) => new ConnectionData(s, true))
                .AddDataStore<ICredentialsDataStore>(dataStores, "credentials", appDataPath, (s) => new CredentialsData(s, false))
                .AddDataStore<IDeviceDataStore>(dataStores, "devices", appDataPath, (s) => new DeviceData(s, false))
                .AddDataStore<IUsersDataStore>(dataStores, "users", appDataPath, (s) => new UsersData(s, false))
                .AddDataStore<IEventDataStore>(dataStores, "events", appDataPath, (s) => new EventData(s, false))
                .AddDataStore<IFileStore>(dataStores, "fileStore", appDataPath, (s) => new FileStore.FileStore(s));
        }
    }
}
