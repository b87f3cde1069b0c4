/*
 * Builds and hands out a single analytics reader for the web service, creating it on first access
 * to Instance under a lock. Creation runs only when the room analytics feature is licensed or a
 * demo store name is configured. Demo mode opens a LiteDB store with a fixed customer ID;
 * otherwise the store keyed "analytics" in the data store configuration is used. Any failure is
 * logged and leaves the instance null, so the next access tries again. Disposal releases the
 * reader.
 */
using LazyCache;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Analytics;
using Belrofen.Reserva.Model.Configuration;
using Serilog;
using System;
using System.IO;

namespace Belrofen.Reserva.WebAPI.Services
{
    /// <summary>
    /// Lazily creates one shared analytics reader, either from the licensed data store or from a
    /// demo LiteDB store.
    /// </summary>
    public class AnalyticsService : IDisposable
    {
        /// <summary>
        /// Customer ID passed to the reader in demo mode in place of any configured one.
        /// </summary>
        const string DemoCustomerId = "d6447a40-997e-4b32-bb23-0ca056c6503b";
        readonly IAppCache _cache;
        readonly DataStoreConfiguration _dataStoreConfig;
        readonly AnalyticsConfiguration _analyticsConfig;
        readonly IConfiguration _config;
        Analytics.Analytics _analyticsInstance;
        bool disposedValue;
        /// <summary>
        /// Resolved against the working directory; when appDataPath is absent, the empty string
        /// makes Path.GetFullPath throw ArgumentException, which is raised inside CreateInstance's
        /// try block and yields a null instance.
        /// </summary>
        private string AppDataPath => Path.GetFullPath(_config["appDataPath"] ?? "");
        /// <summary>
        /// IsLicensed passes this to the licence check, which runs when the reader is first
        /// created.
        /// </summary>
        internal IBelrofenLicensingManager LicenceManager { get; set; }

        public AnalyticsService(IAppCache cache, IOptions<DataStoreConfiguration> configurationData, IOptions<AnalyticsConfiguration> analyticsConfig, IConfiguration config)
        {
            _cache = cache;
            _config = config;
            _dataStoreConfig = configurationData?.Value ?? throw new ArgumentNullException(nameof(configurationData));
            _analyticsConfig = analyticsConfig?.Value ?? throw new ArgumentNullException(nameof(analyticsConfig));
        }

        /// <summary>
        /// Each read of Instance takes the lock and, while no reader exists, retries creation.
        /// </summary>
        public bool IsAvailable => Instance != null && Instance.IsAvailable;

        public bool IsLicensed => LicenceHelper.IsFeatureLicensed(LicenseProperty.RoomAnalytics, LicenceManager);

        private readonly object _lock = new();
        public IAnalyticsReader Instance
        {
            get
            {
                lock (_lock)
                {
                    // A null result is not remembered, so an unlicensed or failed setup repeats
                    // the creation attempt on every access.
                    if (_analyticsInstance == null)
                    {
                        _analyticsInstance = CreateInstance();
                    }
                    return _analyticsInstance;
                }
            }
        }


        /// <summary>
        /// Creates and initialises an instance of analytics ready for exclusive use in the web service.
        /// </summary>
        private Analytics.Analytics CreateInstance()
        {
            // Check config
            var demoMode = !string.IsNullOrEmpty(_analyticsConfig.UseDemoStore);
            if (!IsLicensed && !demoMode)
            {
                return null;
            }
            Log.Information("Creating Analytics instance...");

            // Demo mode always forces the fixed ID; otherwise the configured CustomerId is
            // forwarded, and an empty value is passed through unchanged.
            var overrideCustomerIdCsv = demoMode ? DemoCustomerId : _analyticsConfig.CustomerId;
            if (!string.IsNullOrEmpty(overrideCustomerIdCsv))
            {
                Log.Information("Using customer ID from config as override of default in analytics database");
            }


            try
            {
                DataStore analyticsDataStore;
                if (demoMode)
                {
                    Log.Information("Analytics demo mode");
                    analyticsDataStore = new DataStore
                    {
                        DataStoreName = _analyticsConfig.UseDemoStore,
                        DataStoreType = DataStoreType.LiteDb
                    };
                }
                else
                {
                    if (!_dataStoreConfig.DataStores.TryGetValue("analytics", out analyticsDataStore))
                    {
                        throw new ArgumentNullException("Missing config - Analytics data store");
                    }
                }

                analyticsDataStore.ExpandPaths(AppDataPath);

                var analytics = new Analytics.Analytics()
                {
                    Cache = _cache
                };

                // The reader is opened with read scope only; a false return from Initialise is
                // handled like an exception and gives a null instance.
                if (!analytics.Initialise(analyticsDataStore.DataStoreType, Analytics.Analytics.Scope.Read, overrideCustomerIdCsv, analyticsDataStore.DataStoreName))
                {
                    Log.Error("Cannot currently initialise Analytics");
                    return null;
                }
                return analytics;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error initialising Analytics");
                return null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _analyticsInstance?.Dispose();
                    _analyticsInstance = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
