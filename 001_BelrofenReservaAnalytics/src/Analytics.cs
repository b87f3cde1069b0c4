/*
 * Wraps an AnalyticsImpl behind a licence check and an access scope, so callers can log booking
 * and fault events, register rooms and groups, and query room metrics. Initialise(DataStoreType,
 * Scope, string, string) must succeed first. It stores its arguments, checks the licence, then
 * hands the cache and a read-write flag to the implementation and adopts the customer id the
 * implementation reports. Until then IsAvailable is false, so log and query methods return
 * silently or return null, while Import methods throw UnavailableException. Log and Set methods
 * catch and log store errors; query and Import methods let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LazyCache;
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Model.Analytics;
using Serilog;

namespace Belrofen.Reserva.Analytics
{
    public class Analytics : IDisposable, IAnalyticsReader, IAnalyticsWriter
    {
        /// <summary>
        /// Read opens the store read-only. ReadWrite and Import both open it writable. The Log and
        /// Set methods demand ReadWrite, while the Import methods accept ReadWrite or Import.
        /// </summary>
        public enum Scope
        {
            Read = 0,
            ReadWrite = 1,
            Import = 2, // Not intended for "live" use, only for out of process writing
        }

        private Scope _scope;
        private string _customerId;
        private string _dataStoreName;
        /// <summary>
        /// Becomes true only after Impl.Init succeeds, and is never reset, so IsAvailable also
        /// depends on Impl.IsAvailable staying true.
        /// </summary>
        private bool _initialised;
        private DataStoreType _dataStoreType;

        /// <summary>
        ///     True if the Analytics module is up and running and includes a data store that can be interacted with
        /// </summary>
        public bool IsAvailable => _initialised && Impl != null && Impl.IsAvailable;

        /// <summary>
        ///     Analytics DataStore to use - NOTE: This is only for unit testing purposes, don't use otherwise
        /// </summary>
        internal Data.IAnalyticsDataStore AnalyticsData
        {
            set { Impl.AnalyticsData = value; }
        }

        /// <summary>
        ///     Belrofen Licensing Manager to use
        /// </summary>
        internal IBelrofenLicensingManager LicensingManager
        {
            get => Impl.LicensingManager;
            set => Impl.LicensingManager = value;
        }

        /// <summary>
        /// Cache to use for analytics data
        /// </summary>
        public IAppCache Cache { get; set; }

        public Analytics(IAppCache cache = null)
        {
            Cache = cache;
        }

        /// <summary>
        /// Created with the object, so LicensingManager and AnalyticsData can be assigned before
        /// Initialise is called.
        /// </summary>
        private AnalyticsImpl Impl { get; } = new AnalyticsImpl();

        public bool Initialise(DataStoreType dataStoreType, Scope scope, string customerId, string dataStoreName)
        {
            // Only the store name is validated. customerId may be null or empty and is replaced by
            // Impl.CustomerId when initialisation succeeds.
            if (string.IsNullOrEmpty(dataStoreName))
            {
                throw new ArgumentNullException(nameof(dataStoreName));
            }

            // These fields are overwritten even on a repeat call, but the private Initialise then
            // returns true at once without passing the new values to Impl.
            _scope = scope;
            _customerId = customerId;
            _dataStoreName = dataStoreName;
            _dataStoreType = dataStoreType;

            return Initialise();
        }

        /// <summary>
        ///     Initialise analytics as read-write or read-only
        /// </summary>
        /// <returns>True if the module was initialised. False if not</returns>
        private bool Initialise()
        {
            if (_initialised) return true;
            Log.Information("Analytics initialising...");

            // Check for a valid licence
            if (!LicenceCheck()) return false;

            // Any scope other than Read, Import included, opens the store writable.
            var readWrite = _scope != Scope.Read;
            try
            {
                // Initialise the analytics implementation
                Impl.Cache = Cache;
                
                if (Impl.Init(_dataStoreType, _customerId, readWrite, _dataStoreName))
                {
                    var mode = readWrite ? "Read-Write" : "Read-Only";
                    // The implementation's customer id wins over the value passed in, and is the
                    // one logged.
                    _customerId = Impl.CustomerId;
                    Log.Information("Analytics initialised - Customer ID: {CustomerID}, Mode: {Mode}", _customerId, mode);
                    _initialised = true;
                }
            }
            catch (FileNotFoundException e)
            {
                Log.Error("Analytics file not found: {Filename}", e.FileName);
            }
            catch (Exception e)
            {
                Log.Error(e, "Analytics: Error initialising");
            }

            return _initialised;
        }

        private bool LicenceCheck()
        {
            // Import scope skips the licence check entirely. Read and ReadWrite need the Analytics
            // feature licensed through LicensingManager, which is Impl.LicensingManager.
            if (_scope != Scope.Import && !LicenceHelper.IsFeatureLicensed(LicenseProperty.Analytics, LicensingManager))
            {
                Log.Error("No applicable licence for Analytics found");
                return false;
            }
            return true;
        }

        public void LogBookings(IEnumerable<BookingEvent> eventsToLog)
        {
            // Availability is checked before scope and arguments, so on an uninitialised module
            // even a null list or a wrong scope is silently ignored.
            if (!IsAvailable) return;
            if (_scope != Scope.ReadWrite) throw new InvalidOperationException("Analytics initialised with invalid scope for LogBooking");
            if (eventsToLog == null) throw new ArgumentNullException(nameof(eventsToLog));
            try
            {
                // We only log events that are historical or are no shows
                var historicalEvents = eventsToLog.Where(e => e.NoShow || e.End.ToUniversalTime() <= DateTime.UtcNow);

                if (historicalEvents.Any())
                {
                    foreach (var e in historicalEvents)
                    {
                        // No-shows are stamped with the logging time, other bookings with their
                        // end time in UTC.
                        e.TimeStamp = e.NoShow ? DateTime.UtcNow : e.EndUtc;
                    }

                    Impl.LogEvents(Data.Collection.Booking, historicalEvents);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Analytics: Error logging booking");
            }
        }

        public void LogNoShow(BookingEvent bookingEvent)
        {
            if (!IsAvailable) return;
            if (_scope != Scope.ReadWrite) throw new InvalidOperationException("Analytics initialised with invalid scope for LogBooking");
            if (bookingEvent == null) throw new ArgumentNullException(nameof(bookingEvent));

            // Mutates the caller's object: it is marked as a no-show and stamped with the current
            // UTC time before writing.
            bookingEvent.NoShow = true;
            bookingEvent.TimeStamp = DateTime.UtcNow;

            try
            {
                Impl.LogEvent(Data.Collection.Booking, bookingEvent);
            }
            catch (Exception e)
            {
                Log.Error(e, "Analytics: Error logging booking");
            }
        }

        public void LogResourceFault(ResourceFaultEvent resourceFaultEvent)
        {
            if (!IsAvailable) return;
            if (_scope != Scope.ReadWrite) throw new InvalidOperationException("Analytics initialised with invalid scope for LogResourceFault");
            if (resourceFaultEvent == null) throw new ArgumentNullException(nameof(resourceFaultEvent));
            try
            {
                // A fault's timestamp is the time it was reported, not the time it is logged.
                resourceFaultEvent.TimeStamp = resourceFaultEvent.TimeReportedUtc;
                Impl.LogEvent(Data.Collection.ResourceFault, resourceFaultEvent);
            }
            catch (Exception e)
            {
                Log.Error(e, "Analytics: Error logging resource fault");
            }
        }

        /// <summary>
        /// Register multiple rooms with analytics and set our reference information
        /// </summary>
        public void SetRooms(IEnumerable<AnalyticsRoom> rooms)
        {
            if (!IsAvailable) return;
            // Here the null check precedes the scope check, unlike the Log methods.
            if (rooms == null) throw new ArgumentNullException(nameof(rooms));
            if (_scope != Scope.ReadWrite) throw new InvalidOperationException("Analytics initialised with invalid scope for SetRooms");

            try
            {
                Impl.LogRoomData(rooms);
                // rooms is enumerated twice: once to write the room data, then for the ids passed
                // to SetDeletedRoomsNotInList.
                SetDeletedRoomsNotInList(rooms.Select(r => r.Id));
            }
            catch (Exception e)
            {
                Log.Error(e, "Analytics: Error registering rooms");
            }
        }

        /// <summary>
        /// Register multiple groups with analytics and set our reference information
        /// </summary>
        public void SetGroups(IEnumerable<AnalyticsGroup> groups)
        {
            if (!IsAvailable) return;
            if (groups == null) throw new ArgumentNullException(nameof(groups));
            if (_scope != Scope.ReadWrite) throw new InvalidOperationException("Analytics initialised with invalid scope for SetGroups");

            try
            {
                // Unlike SetRooms, groups have no step for handling entries missing from the list.
                Impl.LogGroupData(groups);
            }
            catch (Exception e)
            {
                Log.Error(e, "Analytics: Error registering groups");
            }
        }

        /// <summary>
        /// Query methods check neither scope nor arguments, return null rather than an empty
        /// sequence when unavailable, and pass null filters straight to the implementation.
        /// </summary>
        public IEnumerable<AnalyticsRoom> GetRooms(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetRoomData(roomIds, groupIds, tags);
        }

        public RoomMetrics GetRoomMetricsSummary(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null,
            DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetRoomMetricsSummary(roomIds, groupIds, tags, fromDate, toDate);
        }

        public IEnumerable<RoomWithMetrics> GetRoomMetrics(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null,
            DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetRoomMetrics(roomIds, groupIds, tags, fromDate, toDate);
        }

        public IEnumerable<RoomUsage> GetRoomUsage(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null,
            DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetRoomUsage(roomIds, groupIds, tags, fromDate, toDate);
        }

        public IEnumerable<AvgUtilisationByHour> GetAvgUtilisationByHour(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null,
            DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetAvgUtilisationByHour(roomIds, groupIds, tags, fromDate, toDate);
        }

        /// <summary>
        /// cultureInfo, possibly null, is passed through to the implementation unchanged.
        /// </summary>
        public IEnumerable<AvgUtilisationByMonth> GetAvgUtilisationByMonth(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null,
            DateTime? fromDate = null, DateTime? toDate = null, CultureInfo cultureInfo = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetAvgUtilisationByMonth(roomIds, groupIds, tags, fromDate, toDate, cultureInfo);
        }

        public IEnumerable<AnalyticsGroup> GetGroups()
        {
            if (!IsAvailable) return null;
            return Impl.GetGroups();
        }

        public IEnumerable<RoomFault> GetRoomFaults(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null,
            DateTime? toDate = null)
        {
            if (!IsAvailable) return null;
            return Impl.GetRoomFaults(roomIds, groupIds, tags, fromDate, toDate);
        }

        public IEnumerable<string> GetTags()
        {
            if (!IsAvailable) return null;
            return Impl.GetTags();
        }

        /// <summary>
        /// Unlike LogBookings, no historical filter or timestamp assignment happens here. Events go
        /// to the named collection as given, and the implementation's count is returned.
        /// </summary>
        public int ImportEvents<T>(Data.Collection collection, IEnumerable<T> roomEvents) where T : RoomEvent
        {
            if (!IsAvailable) throw new UnavailableException();
            if (_scope != Scope.ReadWrite && _scope != Scope.Import) throw new InvalidOperationException("Analytics initialised with invalid scope for LogEvents");
            return Impl.LogEvents(collection, roomEvents);
        }
        public int ImportRoomData(IEnumerable<AnalyticsRoom> rooms)
        {
            if (!IsAvailable) throw new UnavailableException();
            if (_scope != Scope.ReadWrite && _scope != Scope.Import) throw new InvalidOperationException("Analytics initialised with invalid scope for LogRoomData");
            return Impl.LogRoomData(rooms);
        }

        public int ImportGroups(IEnumerable<AnalyticsGroup> groups)
        {
            if (!IsAvailable) throw new UnavailableException();
            if (_scope != Scope.ReadWrite && _scope != Scope.Import) throw new InvalidOperationException("Analytics initialised with invalid scope for LogGroups");
            return Impl.LogGroupData(groups);
        }

        /// <summary>
        /// Passes the ids straight to the implementation. Callers reach this only after LogRoomData
        /// in SetRooms.
        /// </summary>
        private void SetDeletedRoomsNotInList(IEnumerable<string> roomIds)
        {
            Impl.SetDeletedRoomsNotInList(roomIds);
        }

        #region IDisposable Support

        private bool _disposedValue; // To detect redundant calls

        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    Impl?.Dispose();                    
                }

                _disposedValue = true;
            }
        }

        ~Analytics()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Don't change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
