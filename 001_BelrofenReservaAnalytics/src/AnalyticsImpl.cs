using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LazyCache;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Reserva.Analytics.Data;
using Belrofen.Reserva.Model.Analytics;
using Serilog;
using TimeZoneConverter;

namespace Belrofen.Reserva.Analytics
{
    internal class AnalyticsImpl : IDisposable
    {
        #region Private fields

        private readonly object _configLock = new object();  // Used to control access to CurrentConfig

        #endregion
        #region Properties

        /// <summary>
        /// Access to analytics data. Will be an instance of an AnalyticsDataStore implementation
        /// </summary>
        public IAnalyticsDataStore AnalyticsData { get; set; }
        /// <summary>
        /// ID of this customer
        /// </summary>
        public string CustomerId { get; private set; }
        /// <summary>
        /// Caching implementation for analytics API results
        /// </summary>
        public AnalyticsApiCaching Caching { get; } = new AnalyticsApiCaching();
        /// <summary>
        /// Configuration for the data stored for this customer
        /// </summary>
        private ConfigEntry CurrentConfig { get; set; }
        /// <summary>
        /// Reference to a cache instance to use
        /// </summary>
        public IAppCache Cache { get => Caching.Cache; set => Caching.Cache = value; }
        /// <summary>
        /// Indicates if the analytics data store is available for use
        /// </summary>
        public bool IsAvailable => AnalyticsData.IsAvailable;
        /// <summary>
        /// Indicates read-only versus read-write mode. Defaults to false (read-only)
        /// </summary>
        public bool IsReadWriteMode { get; set; }
        /// <summary>
        /// Interface to licensing logic. Must always be set to a valid instance
        /// </summary>
        public IBelrofenLicensingManager LicensingManager { get; set; }

        #endregion

        /// <summary>
        ///  Constructor
        /// </summary>
        public AnalyticsImpl()
        {
        }

        #region Implementation

        /// <summary>
        /// Must be called to initialise the API for use
        /// </summary>
        /// <param name="dataStoreType">DataStoreType value indicating type of datastore backend to use</param>
        /// <param name="customerId">Optional customer ID to use</param>
        /// <param name="readWrite">Optional indicator to open data store in read-write mode</param>
        /// <param name="name">Optional name for this instance</param>
        /// <returns>True if initialised successfully, false otherwise</returns>
        public bool Init(Belrofen.Model.Configuration.DataStoreType dataStoreType, string customerId = null, bool readWrite = false, string name = null)
        {
            // Init and CheckCacheValidity share this lock, so CurrentConfig and CustomerId are
            // never read half-updated.
            lock (_configLock)
            {
                {
                    IsReadWriteMode = readWrite;
                    
                    CustomerId = customerId;

                    if (AnalyticsData == null)
                    {
                        // The factory takes a read-only flag, so the read-write setting is passed
                        // inverted. A store set before Init is kept, and only its Init is called.
                        AnalyticsData = AnalyticsDataStoreFactory.Create(dataStoreType, CustomerId, !IsReadWriteMode, name);
                    }

                    if (AnalyticsData.Init())
                    {
                        // Get analytics config for the given customer ID
                        if (AnalyticsData.GetConfig(CustomerId) is {} config)
                        {
                            CurrentConfig = config;
                            // CustomerId is replaced by the ID held in the returned config. A null
                            // or different customer ID passed in ends up as whatever the store
                            // resolved, and later GetConfig calls use that value.
                            CustomerId = config.CustomerId;
                        }
                        else
                        {
                            // A store that initialises but has no config for this customer is an
                            // error, not a false return. The caller can then tell a missing
                            // customer apart from a store that failed to open.
                            throw new AnalyticsDataStoreInvalidCustomerIdException($"Customer ID '{CustomerId}' does not exist in data store or failed to get default config");
                        }

                        return true;
                    }

                    // The store failed to initialise, so CurrentConfig stays unset and the
                    // instance should not be used for queries.
                    return false;
                }
            }
        }

        /// <summary>
        /// Log data for a set of rooms
        /// </summary>
        /// <param name="rooms">List of rooms to log</param>
        /// <returns>Count of rooms successfully logged</returns>
        public int LogRoomData(IEnumerable<AnalyticsRoom> rooms)
        {
            // The read-write check comes before the availability check. A read-only instance
            // therefore always reports the mode error, even when the store is down.
            if (!IsReadWriteMode)
            {
                throw new InvalidOperationException("AnalyticsLiteDB - Cannot call LogRoomData in ReadOnly mode");
            }

            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            if (rooms == null)
            {
                throw new ArgumentNullException(nameof(rooms));
            }

            return AnalyticsData.LogRoomData(rooms);
        }

        /// <summary>
        /// Log data for a set of groups
        /// </summary>
        /// <param name="groups">List of groups to log</param>
        /// <returns>Count of groups successfully logged</returns>
        public int LogGroupData(IEnumerable<AnalyticsGroup> groups)
        {
            if (!IsReadWriteMode)
            {
                throw new InvalidOperationException("AnalyticsLiteDB - Cannot call LogGroupData in ReadOnly mode");
            }

            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            if (groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }

            return AnalyticsData.LogGroupData(groups);
        }

        /// <summary>
        /// Log an event for a room
        /// </summary>
        /// <typeparam name="T">Model type of event to log</typeparam>
        /// <param name="collection">Collection to which to log the event</param>
        /// <param name="eventToLog">Event to log</param>
        public void LogEvent<T>(Collection collection, T eventToLog) where T : RoomEvent
        {
            // A single event goes through the list path, so it gets the same checks, null
            // filtering and time normalising. A null event is dropped and nothing is written.
            LogEvents(collection, new [] { eventToLog });
        }

        /// <summary>
        /// Log a set of events
        /// </summary>
        /// <typeparam name="T">Model type of event to log</typeparam>
        /// <param name="collection">Collection to which to log events</param>
        /// <param name="eventsToLog">Events to log</param>
        /// <returns>Count of events logged</returns>
        public int LogEvents<T>(Collection collection, IEnumerable<T> eventsToLog) where T : RoomEvent
        {
            if (!IsReadWriteMode)
            {
                throw new InvalidOperationException("AnalyticsLiteDB - Cannot call LogEvents in ReadOnly mode");
            }

            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            if (eventsToLog == null)
            {
                throw new ArgumentNullException(nameof(eventsToLog));
            }

            // Ensure no null events in list
            eventsToLog = eventsToLog.Where(e => e != null).ToList();
            if (!eventsToLog.Any())
            {
                // A list that is empty, or holds only nulls, writes nothing and reports zero.
                return 0;
            }

            // Normalise the start and end times of each booking according to timezone of the room
            foreach (var analyticsEvent in eventsToLog)
                NormaliseEventTimes(analyticsEvent);

            return AnalyticsData.LogEvents(collection, eventsToLog);
        }

        /// <summary>
        /// Get events from a given collection from a given date (up to current) or all events if no date is given
        /// </summary>
        /// <typeparam name="T">Model type of event to retrieve</typeparam>
        /// <param name="collection">Collection to examine</param>
        /// <param name="fromDate">Date from which to examine, or null for no date filtering</param>
        /// <returns>IEnumerable of events meeting the criteria</returns>
        public IEnumerable<T> GetEvents<T>(Collection collection, DateTime? fromDate = null) where T : RoomEvent
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            return AnalyticsData.GetEvents<T>(collection, fromDate);
        }

        /// <summary>
        /// Set the list of rooms that are currently in the datastore that are no longer returned by roomIds into 'Deleted' state
        /// </summary>
        /// <param name="roomIds">The list of room Ids that are currently known</param>
        public void SetDeletedRoomsNotInList(IEnumerable<string> roomIds)
        {
            if (!IsReadWriteMode)
            {
                throw new InvalidOperationException("AnalyticsLiteDB - Cannot call SetDeletedRoomsNotInList in ReadOnly mode");
            }

            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            if (roomIds == null)
            {
                throw new ArgumentNullException(nameof(roomIds));
            }

            // Get any room that is in the data store that is not in the supplied room Ids
            var rooms = AnalyticsData.GetAllRooms().Where(r => !roomIds.Contains(r.Id) && !r.Deleted)?.ToList(); 
            if (rooms != null && rooms.Any())
            {
                Log.Debug("Updating {Count} rooms in Analytics data store", rooms.Count());

                foreach (var room in rooms)
                {
                    // Disabling analytics with the delete flag keeps deleted rooms out of later
                    // analytics. The changed rooms are written back through the normal room
                    // logging path.
                    room.Deleted = true;
                    room.AnalyticsEnabled = false;
                }

                AnalyticsData.LogRoomData(rooms);
            }
        }

        /// <summary>
        /// Get data for all rooms in the data store
        /// </summary>
        /// <returns>Collection containing all stored rooms</returns>
        public IEnumerable<AnalyticsRoom> GetRoomData(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            return GetRooms(roomIds, groupIds, tags);
        }

        /// <summary>
        /// Returns the utilisation metrics on the given rooms for the given time period
        /// </summary>
        /// <param name="roomIds">Optional list of room IDs to filter by</param>
        /// <param name="groupIds">Optional list of group IDs to filter by</param>
        /// <param name="tags">Optional list of tags to filter by</param>
        /// <param name="fromDate">Date/time from which to return metrics, or null to return the beginning of data</param>
        /// <param name="toDate">Date/time to which to return metrics, or null to return up to now</param>
        /// <returns>Cumulative metrics for the given rooms for the given time period</returns>
        public RoomMetrics GetRoomMetricsSummary(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // Get rooms from query parameters
            var rooms = GetRooms(roomIds, groupIds, tags);
            // No matching licensed rooms gives null, not an empty result. Callers must handle null
            // from every metrics method.
            if (rooms == null || !rooms.Any())
            {
                return null;
            }

            // Ensure query applies to a valid date range
            Utils.NormaliseStartEndDates(ref fromDate, ref toDate, DateTimeKind.Utc);

            // Cache using a sorted list of room IDs so ordering of the rooms list doesn't affect caching performance
            roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            return Caching.GetOrCreate(nameof(GetRoomMetricsSummary), cacheKey,
                                () => Utils.GetMetricsFromBookings(GetBookingsForRooms(rooms, fromDate, toDate), rooms, fromDate, toDate));
        }

        /// <summary>
        /// Returns the utilisation metrics for the rooms that match the given search criteria and date range
        /// </summary>
        /// <param name="roomIds">Optional list of room IDs to filter by</param>
        /// <param name="groupIds">Optional list of group IDs to filter by</param>
        /// <param name="tags">Optional list of tags to filter by</param>
        /// <param name="fromDate">Date/time from which to return metrics, or null to return the beginning of data</param>
        /// <param name="toDate">Date/time to which to return metrics, or null to return up to now</param>
        /// <returns>Collection of utilisation metrics for the rooms for the given time period</returns>
        public IEnumerable<RoomWithMetrics> GetRoomMetrics(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // Get rooms from query parameters
            var rooms = GetRooms(roomIds, groupIds, tags);
            if (rooms == null || !rooms.Any())
            {
                return null;
            }

            // Ensure query applies to a valid date range
            Utils.NormaliseStartEndDates(ref fromDate, ref toDate, DateTimeKind.Utc);

            // Cache using a sorted list of room IDs so ordering of the rooms list doesn't affect caching performance
            roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            return Caching.GetOrCreate(nameof(GetRoomMetrics), cacheKey, () =>
            {
                var bookings = GetBookingsForRooms(rooms, fromDate, toDate);
                // With no bookings in range the result is null, not a list of rooms with empty
                // metrics. That null is cached like any other result.
                if (bookings == null || !bookings.Any())
                {
                    return null;
                }

                // GroupJoin keeps every room, so a room with no bookings still gets an entry, with
                // metrics worked out from an empty set.
                return rooms.GroupJoin(bookings, r => r.Id, b => b.BookingEvent.RoomUid, (r, bJoin) => new RoomWithMetrics()
                {
                    Id = r.Id, Name = r.DisplayName, TimeZone = r.EffectiveTimeZone, Metrics = Utils.GetMetricsFromBookings(bJoin, r, fromDate, toDate)
                }).ToList();
            });
        }

        /// <summary>
        /// Returns the room utilisation for the rooms that match the given search criteria and date range
        /// </summary>
        /// <param name="roomIds">Optional list of room IDs to filter by</param>
        /// <param name="groupIds">Optional list of group IDs to filter by</param>
        /// <param name="tags">Optional list of tags to filter by</param>
        /// <param name="fromDate">Date/time from which to return metrics, or null to return the beginning of data</param>
        /// <param name="toDate">Date/time to which to return metrics, or null to return up to now</param>
        /// <returns>Collection of utilisation for the rooms for the given time period</returns>
        public IEnumerable<RoomUsage> GetRoomUsage(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // Get rooms from query parameters
            var rooms = GetRooms(roomIds, groupIds, tags);
            if (rooms == null || !rooms.Any())
            {
                return null;
            }

            // Ensure query applies to a valid date range
            Utils.NormaliseStartEndDates(ref fromDate, ref toDate, DateTimeKind.Utc);

            // Cache using a sorted list of room IDs so ordering of the rooms list doesn't affect caching performance
            roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            // The list is materialised so the cache does not hold a deferred query over the
            // booking list.
            return Caching.GetOrCreate(nameof(GetRoomUsage), cacheKey,
                               () => Utils.GetRoomUsage(GetBookingsForRooms(rooms, fromDate, toDate), rooms)?.ToList());
        }

        /// <summary>
        /// Bookings are cached separately, keyed on sorted room IDs and the already normalised
        /// dates. Summary, per-room, usage and average queries over the same rooms and range all
        /// share one fetch.
        /// </summary>
        private IEnumerable<BookingChunk> GetBookingsForRooms(IEnumerable<AnalyticsRoom> rooms, DateTime? fromDate, DateTime? toDate)
        {
            // The key is built from the rooms passed in, not from the caller's filters. Different
            // filters that resolve to the same rooms therefore reuse the same bookings.
            var roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            return Caching.GetOrCreate(nameof(GetBookingsForRooms), cacheKey,
                                () => {
                                    // Times are rounded before overlapping bookings are filtered.
                                    // ToList makes sure the cache holds a finished list, not a
                                    // query that would hit the store again on every use.
                                    var bookings = AnalyticsData.GetBookings(roomIds, fromDate, toDate).RoundTimes().FilterOverlappingBookings().ToList();
                                    Log.Debug("Analytics - Fetched {Count} bookings", bookings.Count);
                                    return bookings;
                                });
        }

        /// <summary>
        /// Resolves the room, group and tag filters into licensed rooms. The result is cached by
        /// filter values, so two calls with the same filters in any order share one entry.
        /// </summary>
        private IEnumerable<AnalyticsRoom> GetRooms(IEnumerable<string> roomIds, IEnumerable<string> groupIds, IEnumerable<string> tags)
        {
            // If room IDs for all rooms in data store are requested, filter query by null to prevent inconsistent room sets
            // when config isn't up to date (e.g. when PMS changes away from manual config to room updates from PMS)
            if (AnalyticsData.RoomIds != null && roomIds != null && AnalyticsData.RoomIds.SetEquals(roomIds))
            {
                roomIds = null;
            }

            // Each filter is sorted before it is serialised, so the same filter values give the
            // same key in any order. A null filter serialises as null, which keeps "no filter"
            // apart from an empty list.
            var cacheKey = JsonConvert.SerializeObject(new IEnumerable<string>[] { roomIds?.OrderBy(s => s), groupIds?.OrderBy(s => s), tags?.OrderBy(s => s) });
            return Caching.GetOrCreate("Utils.GetRooms", cacheKey,
                                () => {
                                    var rooms = AnalyticsData.GetAllRooms();
                                    var groups = AnalyticsData.GetAllGroups();
                                    // Licence filtering runs inside the cached factory. A licence
                                    // change does not show up until the cache is cleared by a room
                                    // or group config change.
                                    var filteredRooms = Utils.GetRooms(rooms, groups, roomIds, groupIds, tags)?.FilterRoomsByLicence(LicensingManager).ToList();
                                    if (filteredRooms == null || filteredRooms.Count == 0)
                                    {
                                        Log.Debug($"Analytics - No rooms fetched");
                                    }
                                    else
                                    {
                                        Log.Debug("Analytics - Fetched {Count} rooms", filteredRooms.Count);
                                    }

                                    return filteredRooms;
                                });
        }

        /// <summary>
        ///  Returns the set of groups in the data store
        /// </summary>
        /// <returns>Collection of AnalyticsGroups</returns>
        public IEnumerable<AnalyticsGroup> GetGroups()
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // A null key stands for the single unfiltered entry. It is cleared only through
            // CheckCacheValidity.
            return Caching.GetOrCreate(nameof(GetGroups), null,
                                () => AnalyticsData.GetAllGroups().ToList());
        }

        /// <summary>
        /// Returns the set of tags currently associated with rooms in the data store
        /// </summary>
        /// <returns>List of tags</returns>
        public IEnumerable<string> GetTags()
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            return Caching.GetOrCreate(nameof(GetTags), null,
                                () => AnalyticsData.GetAllTags());
        }

        /// <summary>
        /// Returns the equipment faults within the data store for the given rooms and date range
        /// </summary>
        /// <param name="roomIds">Optional list of room IDs to filter by</param>
        /// <param name="groupIds">Optional list of group IDs to filter by</param>
        /// <param name="tags">Optional list of tags to filter by</param>
        /// <param name="fromDate">Date/time from which to return faults, or null to return the beginning of data</param>
        /// <param name="toDate">Date/time to which to return faults, or null to return up to now</param>
        /// <returns>List of faults within the date range for the given rooms</returns>
        public IEnumerable<RoomFault> GetRoomFaults(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // Get rooms from query parameters
            var rooms = GetRooms(roomIds, groupIds, tags);
            if (rooms == null || !rooms.Any())
            {
                return null;
            }

            // Ensure query applies to a valid date range
            Utils.NormaliseStartEndDates(ref fromDate, ref toDate, DateTimeKind.Utc);

            // Cache using a sorted list of room IDs so ordering of the rooms list doesn't affect caching performance
            roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            // The cache name differs from the method name but serves the same purpose. The key
            // uses the resolved room IDs and normalised dates.
            return Caching.GetOrCreate("GetRoomFaultsFromDataStore", cacheKey,
                                () => {
                                    var faults = AnalyticsData.GetRoomFaults(rooms, fromDate, toDate).ToList();
                                    Log.Debug("Analytics - Fetched {Count} room faults", faults.Count);
                                    return faults;
                                });
        }

        /// <summary>
        /// Returns the average utilisation of the given rooms per hour of the day for the period fromDate to toDate
        /// </summary>
        /// <param name="roomIds">IDs of the rooms to examine</param>
        /// <param name="groupIds">Optional list of group IDs to filter by</param>
        /// <param name="tags">Optional list of tags to filter by</param>
        /// <param name="fromDate">Optional date from which to start analysis</param>
        /// <param name="toDate">Optional date up to which to analyse</param>
        /// <returns>Collection representing average utilisation by hour of day</returns>
        public IEnumerable<AvgUtilisationByHour> GetAvgUtilisationByHour(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // Get rooms from query parameters
            var rooms = GetRooms(roomIds, groupIds, tags);
            if (rooms == null || !rooms.Any())
            {
                return null;
            }

            // Ensure query applies to a valid date range
            Utils.NormaliseStartEndDates(ref fromDate, ref toDate, DateTimeKind.Utc);

            // Cache using a sorted list of room IDs so ordering of the rooms list doesn't affect caching performance
            roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            return Caching.GetOrCreate(nameof(GetAvgUtilisationByHour), cacheKey,
                                () => {
                                    var bookings = GetBookingsForRooms(rooms, fromDate, toDate);
                                    var avgUtilByHour = Utils.GetAvgUtilisationByHour(fromDate, toDate, rooms, bookings);
                                    return avgUtilByHour?.ToList();
                                });
        }

        /// <summary>
        /// Returns the average utilisation of the given rooms per calendar month for the period fromDate to toDate
        /// </summary>
        /// <param name="roomIds">IDs of the rooms to examine</param>
        /// <param name="groupIds">Optional list of group IDs to filter by</param>
        /// <param name="tags">Optional list of tags to filter by</param>
        /// <param name="fromDate">Optional date from which to start analysis</param>
        /// <param name="toDate">Optional date up to which to analyse</param>
        /// <param name="cultureInfo">Optional culture info object for formatting month name strings</param>
        /// <returns>Collection representing average utilisation by month of calendar year</returns>
        public IEnumerable<AvgUtilisationByMonth> GetAvgUtilisationByMonth(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null, CultureInfo cultureInfo = null)
        {
            if (!IsAvailable)
            {
                throw new AnalyticsDataStoreUnavailableException("Analytics data store is not available");
            }

            CheckCacheValidity();

            // Get rooms from query parameters
            var rooms = GetRooms(roomIds, groupIds, tags);
            if (rooms == null || !rooms.Any())
            {
                return null;
            }

            // Ensure query applies to a valid date range
            Utils.NormaliseStartEndDates(ref fromDate, ref toDate, DateTimeKind.Utc);

            // Cache using a sorted list of room IDs so ordering of the rooms list doesn't affect caching performance
            roomIds = rooms.OrderBy(r => r.Id).Select(r => r.Id);
            var cacheKey = JsonConvert.SerializeObject(new { roomIds, fromDate, toDate });
            return Caching.GetOrCreate(nameof(GetAvgUtilisationByMonth), cacheKey,
                                () => {
                                    var bookings = GetBookingsForRooms(rooms, fromDate, toDate);
                                    // The culture goes to the calculation but is not part of the
                                    // cache key. The first culture used for a given room set and
                                    // range fixes the month names until the cache is cleared.
                                    var avgUtilByMonth = Utils.GetAvgUtilisationByMonth(fromDate, toDate, rooms, bookings, cultureInfo);
                                    return avgUtilByMonth?.ToList();
                                });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Check the cache is still valid for the current config and clear it if not
        /// </summary>
        private void CheckCacheValidity()
        {
            // This takes the same lock as Init, so the config cannot be swapped while it is being
            // compared. Every public read path calls this before it touches the cache, so stale
            // results are cleared before any lookup.
            lock (_configLock)
            {
                // Check to see if config has been updated
                var updatedConfig = AnalyticsData.GetConfig(CustomerId);
                if (updatedConfig != null)
                {
                    // Cached results are dropped only when the stored room or group timestamps are
                    // strictly later than the ones last seen. Times are compared in UTC so that a
                    // difference in DateTimeKind alone cannot trigger or hide a clear.
                    if (updatedConfig.RoomsLastModified.ToUniversalTime() > CurrentConfig.RoomsLastModified.ToUniversalTime() ||
                        updatedConfig.GroupsLastModified.ToUniversalTime() > CurrentConfig.GroupsLastModified.ToUniversalTime())
                    {
                        Log.Debug("Analytics - Clearing cache due to config change");
                        Caching.ClearCache();
                    }

                    // The newer config always replaces the held one, so the next call compares
                    // against these timestamps. If the store returns null, the old config is kept
                    // and the cache is left as it is.
                    CurrentConfig = updatedConfig;
                }
            }
        }

        /// <summary>
        /// Start and End are rebuilt from the UTC times as room-local wall clock times, marked as
        /// Utc kind. If the room is unknown, has no time zone, or its zone name cannot be resolved,
        /// the local time zone of this machine is used instead.
        /// </summary>
        private void NormaliseEventTimes(RoomEvent eventToLog)
        {
            // Get a TimeZoneInfo object to convert the times to the appropriate timezone
            var room = AnalyticsData.GetRoom(eventToLog.RoomUid);
            if (room == null || string.IsNullOrEmpty(room.EffectiveTimeZone) || !TZConvert.TryGetTimeZoneInfo(room.EffectiveTimeZone, out var roomTimeZone))
            {
                roomTimeZone = TimeZoneInfo.Local;
            }

            // Have to do this for each derived event type
            if (eventToLog is BookingEvent booking)
            {
                booking.Start = booking.StartUtc.GetTimeRepresentedAsKind(roomTimeZone, DateTimeKind.Utc);
                booking.End = booking.EndUtc.GetTimeRepresentedAsKind(roomTimeZone, DateTimeKind.Utc);
            }
        }

        #endregion

        #region Private variables and cleanup

        private bool disposedValue;

        /// <summary>
        /// Only the data store is released, and it is set to null. Any call after Dispose then
        /// fails when it reaches the store.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AnalyticsData?.Dispose();
                    AnalyticsData = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
