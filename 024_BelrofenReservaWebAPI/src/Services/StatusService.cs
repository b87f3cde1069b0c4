/*
 * Builds status reports for rooms, connections, devices and room utilisation by combining the
 * room, connection, device, event and user stores with the connection data service. Room and
 * connection results both go through GetConnectionStatusDetail, which runs a fixed sequence of
 * checks where the first match wins. GetResourceStatus turns that detail into a room status and
 * consults current events only when the connection is Active. GetResourceSyncStatus judges a
 * room's last sync by its result, the connection's polling interval and any overdue device. Backup
 * logs are read from a file under the configured app data path, where each marked line carries a
 * Base64-encoded JSON record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using ConnectionBase = Belrofen.Model.ConnectionBase;

namespace Belrofen.Reserva.WebAPI.Services
{
    /// <summary>
    /// Holds no mutable state beyond the readonly dependencies set in the constructor.
    /// </summary>
    public class StatusService
    {
        private readonly IRoomFacilitiesDataStore _roomDataStore;
        private readonly IConnectionDataStore _connectionDataStore;
        private readonly IDeviceDataStore _deviceDataStore;
        private readonly IEventDataStore _eventDataStore;
        /// <summary>
        /// Supplies connection type descriptors and connection-level sync state. It is separate
        /// from _connectionDataStore, which supplies connection records and counts.
        /// </summary>
        private readonly IConnectionDataService _connectionDataService;
        /// <summary>
        /// Read only for the "appDataPath" key in GetBackupLogs.
        /// </summary>
        private readonly IConfiguration _config;
        private readonly IUsersDataStore _usersDataStore;
        private readonly IMapper _mapper;

        /// <summary>
        /// Stores each dependency without null checks, so a missing one only fails when a method
        /// first uses it.
        /// </summary>
        public StatusService(IRoomFacilitiesDataStore roomDataStore,
            IConnectionDataStore connectionDataStore,
            IDeviceDataStore deviceDataStore,
            IEventDataStore eventDataStore,
            IConnectionDataService connectionDataService,
            IUsersDataStore usersDataStore,
            IConfiguration config, IMapper mapper)
        {
            _roomDataStore = roomDataStore;
            _connectionDataStore = connectionDataStore;
            _deviceDataStore = deviceDataStore;
            _eventDataStore = eventDataStore;
            _connectionDataService = connectionDataService;
            _usersDataStore = usersDataStore;
            _config = config;
            _mapper = mapper;
        }

        /// <summary>
        /// Each device figure calls one of the public filter methods, so the device store is
        /// queried four times per call. Each pair of counts with and without includeDisabled or
        /// includeResolved gives a total and its enabled or unresolved subset.
        /// </summary>
        public GeneralStatusDTO GetGeneralStatus()
        {
            return new GeneralStatusDTO
            {
                EnabledConnections = _connectionDataStore.Count(includeDisabled: false),
                Connections = _connectionDataStore.Count(includeDisabled: true),
                ConnectedDevices = GetConnectedDevices().Count(),
                MissingDevices = GetOverdueDevices().Count(),
                OfflineDevices = GetOfflineDevices().Count(),
                PendingDevices = GetPendingDevices().Count(),
                EnabledRooms = _roomDataStore.RoomsCount(includeDisabled: false),
                Rooms = _roomDataStore.RoomsCount(includeDisabled: true),
                Groups = _roomDataStore.GroupsCount(),
                UnresolvedIssues = _roomDataStore.IssuesCount(includeResolved: false),
                Issues = _roomDataStore.IssuesCount(includeResolved: true),
                Profiles = _roomDataStore.ProfilesCount(),
                Tags = _roomDataStore.TagsCount(),
                ThemeSettings = _roomDataStore.ThemeSettingsCount(),
                UngroupedEnabledRooms = _roomDataStore.UngroupedRoomsCount(includeDisabled: false),
                UngroupedRooms = _roomDataStore.UngroupedRoomsCount(includeDisabled: true),
                RoomUsers = _usersDataStore.UsersCount()
            };
        }

        /// <summary>
        /// The inner join drops rooms whose ConnectionId matches no connection. The result is
        /// deferred LINQ, so the store queries and per-room status work run each time the sequence
        /// is enumerated.
        /// </summary>
        public IEnumerable<RoomStatusDTO> GetRoomStatus(string connectionId = null, bool includeDisabled = false)
        {
            var rooms = _roomDataStore.GetRooms(connectionId, includeDisabled: includeDisabled);
            // The anonymous projection computes GetStatusDetail once per room/connection pair, so
            // the device and event store lookups are not repeated for each status field of the
            // DTO.
            var roomsWithStatus = rooms.Join(_connectionDataStore.GetConnections(), r => r.ConnectionId, c => c.Id,
                    (r, c) => new System.Tuple<Model.RoomFacilities.Room, ConnectionBase>(r, c))
                .Select(c => new
                {
                    c,
                    status = GetStatusDetail(c.Item2, c.Item1)
                })
                .Select(c => new RoomStatusDTO
                {
                    Id = c.c.Item1.Id,
                    Name = c.c.Item1.Name,
                    DisplayName = c.c.Item1.DisplayName,
                    Description = c.c.Item1.Description ?? "",
                    GroupId = c.c.Item1.ParentGroup?.Id,
                    GroupNamePath = c.c.Item1.GroupNamePath,
                    Tags = c.c.Item1.Tags,
                    Status = c.status.ResourceStatus,
                    ConnectionId = c.c.Item2.Id,
                    ConnectionName = c.c.Item2.Name,
                    ConnectionType = c.c.Item2.ConnectionType,
                    ConnectionStatus = c.status.ConnectionStatus,
                    Enabled = c.c.Item1.Enabled,
                    Deleted = c.c.Item1.Deleted,
                    LastStatusMessage = c.status.LastStatusMessage,
                    SyncStatus = c.status.ResourceSyncStatus,
                    DeviceSerial = c.status.Devices
                });

            // Sorts by DisplayName in ascending order with a comparator built on the current UI
            // culture, so the order can vary with the request's culture.
            return roomsWithStatus.OrderBy(r => r.DisplayName,
                new AlphaNumericComparator(System.Globalization.CultureInfo.CurrentUICulture, SortDirection.Ascending));
        }

        /// <summary>
        /// Connections are materialised first and the list is built eagerly, so only the final
        /// ordering is deferred. GetConnectionStatusDetail is called without a room, so it checks
        /// all enabled rooms of each connection.
        /// </summary>
        public IEnumerable<ConnectionStatusDTO> GetConnectionStatus()
        {
            var connectionsStatus = _connectionDataStore.GetConnections().ToList();
            var statusRes = new List<ConnectionStatusDTO>();

            foreach (var c in connectionsStatus)
            {
                var item = _mapper.Map<ConnectionStatusDTO>(c);
                item.StatusDetail = GetConnectionStatusDetail(c);

                // Overdue and Error both summarise to Error, so the error lookup below also runs
                // for overdue connections. It may find nothing and leave LastError empty.
                item.Status = ConnectionStatusSummaryFromDetail(item.StatusDetail);

                if (item.Status == ConnectionStatus.Error)
                {
                    // An error recorded on the connection itself takes precedence. A null sync
                    // state leaves LastError null.
                    var syncState = _connectionDataService.GetSyncState(c.Id);
                    item.LastError = syncState?.LastError;

                    if (string.IsNullOrEmpty(item.LastError))
                    {
                        // Report errors that were encountered during sync for one or more rooms during the last sync. 
                        // This will usually be auth errors. If no error recorded, just return the first one found.
                        var rids = _roomDataStore.GetRoomIds(c.Id);
                        // If no room has a non-empty LastError, LastError keeps its null or empty
                        // value.
                        var ss = _eventDataStore.GetResourceSyncState(rids);
                        var errs = ss.Where(r => !string.IsNullOrEmpty(r.LastError));
                        if (errs.Any())
                        {
                            item.LastError = $"One or more errors fetching room data. First: {errs.First().LastError}";
                        }
                    }
                }

                statusRes.Add(item);
            }

            // Orders by Name with the same culture-sensitive comparator used for rooms.
            return statusRes.OrderBy(c => c.Name,
                new AlphaNumericComparator(System.Globalization.CultureInfo.CurrentUICulture, SortDirection.Ascending));
        }

        /// <summary>
        /// Rooms with no matching connection are dropped by the join. The remaining rooms are
        /// grouped by GetResourceStatus and folded into one DTO. With no rooms, Aggregate returns
        /// the seed DTO unchanged.
        /// </summary>
        public UtilisationStatusDTO GetUtilisationStatus()
        {
            var rooms = _roomDataStore.GetRooms().ToList();

            var utilisation = (from r in rooms
                    join c in _connectionDataStore.GetConnections() on r.ConnectionId equals c.Id
                    select new System.Tuple<Model.RoomFacilities.Room, ConnectionBase>(r, c))
                .Select(c => new
                {
                    c,
                    status = GetResourceStatus(c.Item2, c.Item1)
                })
                .GroupBy(c => c.status, c => c.c.Item1)
                .Select(gr => new {Status = gr.Key, Count = gr.Count()})
                .Aggregate(new UtilisationStatusDTO(), (ustatus, gr) =>
                {
                    // Adds the count of every status group, so Inactive, Error, Deleted and
                    // Unknown rooms are included. For example, 3 Occupied, 2 Available and 1
                    // Inactive give TotalActiveRooms 6 and InUse 3.
                    ustatus.TotalActiveRooms += gr.Count;
                    ustatus.InUse += gr.Status == ResourceStatus.Occupied ? gr.Count : 0;
                    return ustatus;
                });

            return utilisation;
        }

        public List<Model.BackupLog> GetBackupLogs()
        {
            // A relative appDataPath is resolved against the process's current working directory.
            var appDataPath = Path.GetFullPath(_config["appDataPath"] ?? "");
            var logPath = Path.Combine(appDataPath, "backups.log");
            var logs = new List<Model.BackupLog>();

            if (File.Exists(logPath))
            {
                // Lines are streamed, and only lines containing the marker are decoded. A payload
                // that is not valid Base64 or JSON throws and ends the whole call.
                var allLogs = File.ReadLines(logPath);
                foreach (var log in allLogs)
                {
                    if (log.Contains("Log object: "))
                    {
                        logs.Add(GetBackupLogFromSerilog(log));
                    }
                }
            }

            return logs;
        }

        /// <summary>
        /// Changes each DTO in place and returns the same sequence. Connections are fetched once
        /// and searched linearly for each room.
        /// </summary>
        public IEnumerable<RoomDTO> PopulateResourceStatus(IEnumerable<RoomDTO> rooms)
        {
            var connections = _connectionDataStore.GetConnections();
            foreach (var roomDto in rooms)
            {
                if (roomDto.RoomSummary == null)
                {
                    roomDto.RoomSummary = new RoomSummaryDTO();
                }

                // Only fetch status if room is enabled, otherwise mark as inactive, as we don't care about its status
                var connection = !string.IsNullOrEmpty(roomDto.ConnectionId)
                    ? connections.FirstOrDefault(c => c.Id == roomDto.ConnectionId)
                    : null;
                // A disabled room, or one with no or unknown connection, is marked Inactive for
                // both status and sync status, and the store lookups are skipped.
                if (!roomDto.Enabled || connection == null)
                {
                    roomDto.RoomSummary.Status = ResourceStatus.Inactive;
                    roomDto.RoomSummary.SyncStatus = ResourceSyncStatus.Inactive;
                    continue;
                }

                // Maps to the model Room because the status helpers take that type.
                // GetConnectionStatusDetail reloads the room from the store by Id, so only Id and
                // Deleted of this mapped copy affect the result.
                var room = _mapper.Map<Model.RoomFacilities.Room>(roomDto);
                var devices = _deviceDataStore.GetDevices(room.Id);
                var syncState = _eventDataStore.GetResourceSyncState(room.Id);

                roomDto.RoomSummary.Status = GetResourceStatus(connection, room);
                roomDto.RoomSummary.SyncStatus = GetResourceSyncStatus(connection, syncState, devices);
            }

            return rooms;
        }

        #region Private

        /// <summary>
        /// Takes everything after the first occurrence of the marker. That text must be Base64 of
        /// UTF-8 JSON, otherwise Convert or JsonConvert throws.
        /// </summary>
        private Model.BackupLog GetBackupLogFromSerilog(string fullLog)
        {
            var base64LogString = fullLog.Substring(fullLog.IndexOf(@"Log object: ") + @"Log object: ".Length);
            var logBytes = Convert.FromBase64String(base64LogString);
            var logString = System.Text.Encoding.UTF8.GetString(logBytes);

            return JsonConvert.DeserializeObject<Model.BackupLog>(logString);
        }

        /// <summary>
        /// Holds display descriptions rather than enum values, ready to copy into RoomStatusDTO.
        /// </summary>
        struct StatusDetail
        {
            public string ConnectionStatus;
            public string ResourceStatus;
            public string ResourceSyncStatus;
            public string LastStatusMessage;
            public string Devices;
        }

        /// <summary>
        /// Devices and sync state are fetched once and shared by the sync status, the message and
        /// the serial list. GetConnectionStatusDetail runs twice per room, once directly and once
        /// inside GetResourceStatus. A stored LastError, even an empty one, wins over the generic
        /// message because only null triggers the fallback.
        /// </summary>
        private StatusDetail GetStatusDetail(ConnectionBase connection, Model.RoomFacilities.Room room)
        {
            var devices = _deviceDataStore.GetDevices(room.Id);
            var syncState = _eventDataStore.GetResourceSyncState(room.Id);

            var syncStatus = GetResourceSyncStatus(connection, syncState, devices);

            return new StatusDetail
            {
                ConnectionStatus = GetConnectionStatusDetail(connection, room).GetDescription(),
                ResourceStatus = GetResourceStatus(connection, room).GetDescription(),
                ResourceSyncStatus = syncStatus.GetDescription(),
                LastStatusMessage = syncState?.LastError ?? GetLastStatusMessage(syncStatus),
                Devices = GetDevicesSerials(devices)
            };
        }

        /// <summary>
        /// Overdue and Error collapse to Error. NotLoaded, NotLicensed, Inactive, Unknown and any
        /// other value fall to Inactive.
        /// </summary>
        private ConnectionStatus ConnectionStatusSummaryFromDetail(ConnectionStatusDetail connectionStatusDetail)
        {
            switch (connectionStatusDetail)
            {
                case ConnectionStatusDetail.Active:
                    return ConnectionStatus.Active;
                case ConnectionStatusDetail.Overdue:
                case ConnectionStatusDetail.Error:
                    return ConnectionStatus.Error;
                case ConnectionStatusDetail.Disabled:
                    return ConnectionStatus.Disabled;
                default:
                    return ConnectionStatus.Inactive;
            }
        }

        /// <summary>
        /// Checks run in order and the first match wins: NotLoaded, NotLicensed, Disabled, room
        /// sync failure, connection sync error, Overdue, Inactive, then Active. For example, an
        /// unlicensed connection with failing rooms reports NotLicensed.
        /// </summary>
        private ConnectionStatusDetail GetConnectionStatusDetail(ConnectionBase connection,
            Model.RoomFacilities.Room room = null)
        {
            // If descriptor for connection type (transport) not loaded, we can't do anything with the connection. 
            // This will be null for ConnectionTypes that were once loaded (e.g. entry in DB), but not anymore...
            var descriptor = _connectionDataService.GetDescriptor(connection.ConnectionTypeGuid);
            if (descriptor == null)
            {
                return ConnectionStatusDetail.NotLoaded;
            }

            // If connection is not licensed, we treat it as disabled in the system
            if (!connection.IsLicensed)
            {
                return ConnectionStatusDetail.NotLicensed;
            }

            // If connection is disabled in system, return disabled
            if (!connection.Enabled)
            {
                return ConnectionStatusDetail.Disabled;
            }

            // If connection has error, it is in Error
            var rooms = room == null
                ? _roomDataStore.GetRooms(connection.Id, includeDisabled: false)
                : new[] {_roomDataStore.FindRoom(room.Id)};
            var roomIds = rooms.Select(r => r.Id);
            var syncState = _eventDataStore.GetResourceSyncState(roomIds);
            // Success == false is true only for a non-null result that failed. States with no
            // LastSyncResult do not count as errors here.
            if (syncState.Any(s => s.LastSyncResult?.Success == false))
            {
                return ConnectionStatusDetail.Error;
            }

            // Check any system errors caused during sync
            var connectionSyncState = _connectionDataService.GetSyncState(connection.Id);
            if (!string.IsNullOrEmpty(connectionSyncState?.LastError) ||
                !string.IsNullOrEmpty(connectionSyncState?.LastResourceSyncError))
            {
                return ConnectionStatusDetail.Error;
            }

            // If connection is overdue, it is in Overdue
            var connectionOverdue =
                new TimeSpan(0, 1,
                    0); // Allow for 1 minute of wiggle room before we say the connection is overdue (client calibration)
            var now = DateTime.UtcNow;
            // Each room's deadline is LastSyncSuccessTime plus PollingInterval seconds plus one
            // minute. For example, interval 300 and last success 10:00:00 give 10:06:00, so
            // 10:06:01 is overdue. A state with no success time uses DateTime.MinValue and counts
            // as overdue at once.
            if (connection.PollingInterval.HasValue &&
                syncState.Any(s =>
                    now > (s.LastSyncSuccessTime?.AddSeconds(connection.PollingInterval.Value).Add(connectionOverdue) ??
                           DateTime.MinValue)))
            {
                return ConnectionStatusDetail.Overdue;
            }

            // If no rooms or all are disabled, return "inactive"
            if (!rooms.Any(r => r.Enabled))
            {
                return ConnectionStatusDetail.Inactive;
            }

            // Return active
            return ConnectionStatusDetail.Active;
        }

        /// <summary>
        /// Device Ids are joined with "; ", and no devices give an empty string.
        /// </summary>
        private string GetDevicesSerials(IEnumerable<Belrofen.Model.Device> devices)
        {
            var ids = devices.Select(d => d.Id);
            if (ids.Any())
            {
                return string.Join("; ", ids);
            }

            return "";
        }

        /// <summary>
        /// Deleted is checked before anything about the connection, so a deleted room reports
        /// Deleted even when its connection fails.
        /// </summary>
        private ResourceStatus GetResourceStatus(ConnectionBase connection, Model.RoomFacilities.Room room)
        {
            if (room.Deleted)
            {
                return ResourceStatus.Deleted;
            }

            var connectionStatus = GetConnectionStatusDetail(connection, room);

            switch (connectionStatus)
            {
                case ConnectionStatusDetail.Unknown:
                    return ResourceStatus.Unknown;
                case ConnectionStatusDetail.Overdue:
                case ConnectionStatusDetail.Error:
                    return ResourceStatus.Error;
                case ConnectionStatusDetail.Active:
                    // Three-valued result: null gives Unknown, true gives Occupied and false gives
                    // Available.
                    var hasEvent = _eventDataStore.HasCurrentEvent(room.Id);
                    if (hasEvent == null)
                    {
                        return ResourceStatus.Unknown;
                    }

                    return hasEvent == true ? ResourceStatus.Occupied : ResourceStatus.Available;
                // NotLoaded, NotLicensed, Disabled and Inactive details all land here as Inactive.
                default:
                    return ResourceStatus.Inactive;
            }
        }

        // We use device to explain a failure to ping by the player
        private ResourceSyncStatus GetResourceSyncStatus(ConnectionBase connection,
            Belrofen.Model.ResourceSyncState syncState,
            IEnumerable<Belrofen.Model.Device> devices)
        {
            // A missing sync state or a missing last result both give Unknown.
            if (syncState == null || syncState.LastSyncResult == null)
            {
                return ResourceSyncStatus.Unknown;
            }

            if (syncState.LastSyncResult.Success)
            {
                var overdueTolerance =
                    new TimeSpan(0, 1,
                        0); // Allow for 1 minute of wiggle room before we say the resource is overdue, so we don't get false negatives
                var now = DateTime.UtcNow;
                // The deadline is LastSyncSuccessTime plus PollingInterval seconds plus one
                // minute. For example, interval 60 and success at 12:00:00 give 12:02:00. With no
                // success time the fallback UtcNow is read after now, so it is never earlier, and
                // unlike the connection check this does not report Overdue.
                if (connection.PollingInterval.HasValue && (syncState.LastSyncSuccessTime?.AddSeconds(connection
                                    .PollingInterval.Value)
                                .Add(overdueTolerance) ??
                            DateTime.UtcNow) < now)
                {
                    return ResourceSyncStatus.Overdue;
                }

                // Reached only when the last sync succeeded on time. Only an Overdue device
                // matters, while Online, Offline or Pending devices leave the room UpToDate.
                if (devices.Any())
                {
                    if (devices.Any(d => d.GetDeviceStatus() == DeviceStatus.Overdue))
                    {
                        return ResourceSyncStatus.PlayerOverdue;
                    }
                }

                return ResourceSyncStatus.UpToDate;
            }

            // An unsuccessful last result gives SyncError whatever the timing or devices.
            return ResourceSyncStatus.SyncError;
        }

        /// <summary>
        /// GetDevices is called when this method is invoked, but the Where filter is deferred, so
        /// each device's status is evaluated during enumeration.
        /// </summary>
        public IEnumerable<Belrofen.Model.Device> GetConnectedDevices()
        {
            return _deviceDataStore.GetDevices().Where(d => d.GetDeviceStatus() == DeviceStatus.Online);
        }

        public IEnumerable<Belrofen.Model.Device> GetOverdueDevices()
        {
            return _deviceDataStore.GetDevices().Where(d => d.GetDeviceStatus() == DeviceStatus.Overdue);
        }

        public IEnumerable<Belrofen.Model.Device> GetOfflineDevices()
        {
            return _deviceDataStore.GetDevices().Where(d => d.GetDeviceStatus() == DeviceStatus.Offline);
        }

        public IEnumerable<Belrofen.Model.Device> GetPendingDevices()
        {
            return _deviceDataStore.GetDevices().Where(d => d.GetDeviceStatus() == DeviceStatus.Pending);
        }

        /// <summary>
        /// Fallback text used when the sync state carries no LastError. Unknown and any unlisted
        /// status give "Unknown".
        /// </summary>
        private string GetLastStatusMessage(ResourceSyncStatus status)
        {
            switch (status)
            {
                case ResourceSyncStatus.UpToDate:
                    return "Success";
                case ResourceSyncStatus.Overdue:
                    return "Awaiting sync with data source";
                case ResourceSyncStatus.PlayerOverdue:
                    return "Player overdue";
                case ResourceSyncStatus.SyncError:
                    return "Sync Error";
                default:
                    return "Unknown";
            }
        }

        #endregion
    }
}
