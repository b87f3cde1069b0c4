using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Belrofen.Common;
using Belrofen.Model.Configuration;

#nullable enable

namespace Belrofen.Reserva.Common
{
    public static class ServiceExtensions
    {
        /// <summary>
        /// Helper function to remove some of the boilerplate, and time taken to switch from one database to another
        /// </summary>
        /// <param name="services"></param>
        /// <param name="dataStores"></param>
        /// <param name="key"></param>
        /// <param name="appDataPath"></param>
        /// <param name="createInstance"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IServiceCollection AddDataStore<T>(this IServiceCollection services,
            IDictionary<string, DataStore> dataStores,
            string key, 
            string appDataPath,
            Func<DataStore, T> createInstance) where T:class
        {
            // A missing key registers nothing and returns the collection unchanged.
            if(dataStores.TryGetValue(key, out var storeConfig))
            {
                // add the app data path.
                storeConfig.ExpandPaths(appDataPath);

                // File-based stores need their parent directory in place before first use, so it
                // is created here.
                if (storeConfig.DataStoreType == DataStoreType.LiteDb)
                {
                    var dir = Path.GetDirectoryName(storeConfig.DataStoreName);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }

                // Registered as a singleton built lazily from the expanded config, so
                // createInstance runs once, on first resolve.
                services.AddSingleton(s => createInstance(storeConfig));
            }
            return services;
        }
    }

    /// <summary>
    /// Names of client update messages.
    /// </summary>
    public class UpdateClientMessage
    {
        public const string IssueRaised = "IssueRaised";
        public const string UnreadManagerNotifications = "UnreadManagerNotifications";
    }
}
