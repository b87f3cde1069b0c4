using System;
using System.IO;
using LazyCache;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Analytics;
using Belrofen.Reserva.Common.Analytics;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.Configuration;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;

namespace Belrofen.Reserva.MediaAPI.Services
{
    /// <summary>
    /// Service that supports analytics logging
    /// </summary>
    public class AnalyticsService : IDisposable
    {
        /// <summary>
        /// This class is registered as a singleton, so one writer instance is shared by every
        /// caller.
        /// </summary>
        private readonly IAppCache _cache;
        private readonly DataStoreConfiguration _dataStoreConfig;
        private readonly AnalyticsConfiguration _analyticsConfig;
        private readonly IConfiguration _config;
        private readonly object _lock = new();
        private IAnalyticsWriter _analyticsInstance;
        private readonly AnalyticsMapper _analyticsMapper;

        /// <summary>
        /// Application data path
        /// </summary>
        private string AppDataPath => Path.GetFullPath(_config["appDataPath"] ?? "");

        /// <summary>
        /// Gets or sets the licence manager
        /// </summary>
        internal IBelrofenLicensingManager LicenceManager { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cache">Cache</param>
        /// <param name="configurationData">Configuration data</param>
        /// <param name="analyticsConfig">Configuration</param>
        /// <param name="config">Configuration</param>
        /// <exception cref="ArgumentNullException"></exception>
        public AnalyticsService(IAppCache cache, IOptions<DataStoreConfiguration> configurationData, IOptions<AnalyticsConfiguration> analyticsConfig, IConfiguration config)
        {
            // Unlike the two options parameters, cache and config are not checked for null.
            _cache = cache;
            _config = config;

            // Missing options wrappers fail construction immediately rather than on first use.
            _dataStoreConfig = configurationData?.Value ?? throw new ArgumentNullException(nameof(configurationData));
            _analyticsConfig = analyticsConfig?.Value ?? throw new ArgumentNullException(nameof(analyticsConfig));
            _analyticsMapper = new AnalyticsMapper();
        }

        /// <summary>
        /// Status
        /// </summary>
        public bool IsAvailable { get => Instance != null && Instance.IsAvailable; }

        /// <summary>
        /// Status
        /// </summary>
        public bool IsLicensed { get => LicenceHelper.IsFeatureLicensed(LicenseProperty.ReportingBookingAndAssets, LicenceManager); }

        /// <summary>
        /// Analytics writer instance (creates it if not initialised)
        /// </summary>
        public IAnalyticsWriter Instance
        {
            get
            {
                // CreateInstance returns null when unlicensed or on failure, and ??= does not
                // store null. Every later read therefore retries creation and may log again.
                lock (_lock)
                {
                    _analyticsInstance ??= CreateInstance();
                    return _analyticsInstance;
                }
            }
            set
            {
                // Assigning null makes the next read create a new instance.
                _analyticsInstance = value;
            }
        }

        /// <summary>
        /// Log no show event
        /// </summary>
        /// <param name="eventDetail"></param>
        public void LogNoShow(EventDetail eventDetail)
        {
            // The licence is checked before IsAvailable because reading IsAvailable may create the
            // writer.
            if (!IsLicensed || !IsAvailable)
                return;

            var analyticsEvent = _analyticsMapper.GetBookingEvent(eventDetail);
            Instance.LogNoShow(analyticsEvent);
        }

        /// <summary>
        /// Log a fault or warning on a resource
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="facilityType"></param>
        /// <param name="issue"></param>
        public void LogResourceFault(string roomId, RoomFacility.FacilityType facilityType, AssetIssue issue)
        {
            if (!IsLicensed || !IsAvailable)
                return;

            var analyticsEvent = _analyticsMapper.GetResourceFaultEvent(roomId, facilityType, issue);
            Instance.LogResourceFault(analyticsEvent);
        }

        /// <summary>
        /// Initialise this instance
        /// </summary>
        private Analytics.Analytics CreateInstance()
        {
            // No instance is stored here, so a licence that becomes valid later is picked up on a
            // later access.
            if (!IsLicensed)
            {
                return null;
            }

            Log.Information("Creating Analytics instance...");

            // An empty customer ID is passed through as is. Only a non-empty value is logged as an
            // override.
            var customerId = _analyticsConfig.CustomerId;
            if (!string.IsNullOrEmpty(customerId))
            {
                Log.Information($"Using customer ID from config as override of default in analytics database");
            }

            // Every failure in this block, including a missing "analytics" data store entry, is
            // logged and yields null. Callers then skip logging without an error.
            try
            {
                // Get the configuration info for the analytics database - the data store name will be set in the config
                if (!_dataStoreConfig.DataStores.TryGetValue("analytics", out var dataStore))
                    throw new ArgumentNullException("Missing config - Analytics data store");

                // Paths in the data store settings are resolved against the application data path
                // before the store is opened.
                dataStore.ExpandPaths(AppDataPath);

                var analytics = new Analytics.Analytics
                {
                    Cache = _cache
                };

                if (!analytics.Initialise(dataStore.DataStoreType, Analytics.Analytics.Scope.ReadWrite, customerId, dataStore.DataStoreName))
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

        #region IDisposable

        private bool disposedValue;

        /// <summary>
        /// disposedValue makes repeated calls harmless. After disposal the field is null, so a
        /// later read of Instance would create a new writer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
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

        /// <summary>
        /// Dispose of resources
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }

        #endregion
    }
}
