/*
 * Routes room-booking operations (create, cancel, confirm, extend, end) to the connector that
 * serves a room's connection, and answers questions about connections such as read-only access and
 * user-authentication support. Connectors are built by the connector factory from stored
 * connection records and cached by connection id in one dictionary. The cache is filled for every
 * stored connection while the service is constructed, and lazily on a cache miss afterwards. A
 * booking call finds its room from the request's resource id or from the stored event's room id,
 * then takes the room's connection id, then the cached or newly loaded connector. When no
 * connector is found, or it does not implement IRoomApi, the call returns a 404 response rather
 * than throwing; null requests or empty ids throw.
 */
using Microsoft.Extensions.Configuration;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;
using Serilog.Context;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class ConnectionsService
    {
        readonly IRoomFacilitiesDataStore _roomData;
        readonly IConnectorFactory _connectorFactory;
        private readonly UpdateService _updateService;
        private readonly AnalyticsService _analyticsService;
        readonly string _appDataPath;
        readonly string _logPath;
        IConnectionDataStore ConnectionData { get; }
        IEventDataStore EventData { get; }
        ICredentialsDataStore CredentialsData { get; }

        /// <summary>
        /// Cache of live connectors keyed by connection id; every read and write locks on the
        /// dictionary itself, because LoadData runs loads concurrently and lookups can add entries.
        /// </summary>
        readonly Dictionary<string, IConnector> _connections = new Dictionary<string, IConnector>();

        #region Constructor

        public ConnectionsService(IEventDataStore eventDataStore, IConnectionDataStore connectionDataStore,
            ICredentialsDataStore credentialsDataStore, IRoomFacilitiesDataStore roomData, IConnectorFactory connectorFactory,
            IConfiguration config, UpdateService updateService, AnalyticsService analyticsService)
        {
            ConnectionData = connectionDataStore;
            EventData = eventDataStore;
            CredentialsData = credentialsDataStore;
            _roomData = roomData;
            _connectorFactory = connectorFactory;
            _updateService = updateService;
            _analyticsService = analyticsService;

            // Missing configuration keys become empty strings, so the factory never receives a
            // null path.
            _appDataPath = config["appDataPath"] ?? "";
            _logPath = config["logPath"] ?? "";

            // Connectors are loaded before the constructor returns, so construction blocks until
            // every stored connection has been attempted.
            LoadData();
        }

        #endregion

        #region Loading

        internal void LoadData()
        {
            List<Task> tasks = new List<Task>();
            foreach (ConnectionBase connection in ConnectionData.GetConnections())
            {
                tasks.Add(LoadConnector(connection));
            }

           // Blocks the caller synchronously until every load has finished; LoadConnector reports
           // its failures by logging and returning null, so one failing connection does not stop
           // the others.
           Task.WhenAll(tasks).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds a connector for one connection record and stores it under the connection's id,
        /// replacing any earlier entry. Returns null for a null or disabled record, when the
        /// factory returns null, or when the factory throws. Licensing failures are logged as
        /// warnings with only the exception message, argument errors as warnings with the
        /// exception, and any other exception as an error.
        /// </summary>
        private async Task<IConnector> LoadConnector(ConnectionBase connection, CancellationToken token = default)
        {
            if (connection == null)
            {
                return null;
            }

            if (!connection.Enabled)
            {
                // The doubled braces leave a literal Serilog placeholder named after the Name
                // property, which the trailing argument fills.
                Log.Warning($"Skipping disabled connection - {{{nameof(ConnectionBase.Name)}}}", connection.Name);
                return null;
            }

            try
            {
                var connector = await _connectorFactory.CreateConnector(connection, EventData, CredentialsData,
                    _appDataPath, _logPath, token);
                if (connector != null)
                {
                    lock (_connections)
                    {
                        _connections[connection.Id] = connector;
                    }
                    return connector;
                }
                else
                {
                    Log.Warning($"Unable to create connector instance - {{{nameof(ConnectionBase.Name)}}}", connection.Name);
                }
            }
            catch (ArgumentException ex)
            {
                Log.Warning(ex, $"Unable to create connector instance - {{{nameof(ConnectionBase.Name)}}}", connection.Name);
            }
            catch (FeatureNotLicensedException ex)
            {
                Log.Warning(ex.Message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Unable to create connector instance - {{{nameof(ConnectionBase.Name)}}}", connection.Name);
            }

            return null;
        }

        /// <summary>
        /// Reads the stored event, takes its room id and resolves that room's connector; an unknown
        /// event or an event without a room id yields null.
        /// </summary>
        private IConnector GetRoomConnectorFromEvent(string eventId)
        {
            var eventDetail = EventData.Get(eventId);
            var roomId = eventDetail?.RoomId;
            return string.IsNullOrEmpty(roomId) ? null : GetRoomConnector(roomId, out _);
        }

        /// <summary>
        /// The room is set through the out parameter even when no connector is found, so callers
        /// can hand it on to the connector.
        /// </summary>
        private IConnector GetRoomConnector(string roomId, out Room room)
        {
            room = _roomData.FindRoom(roomId);
            if (room == null)
            {
                return null;
            }

            var connectionId = room.ConnectionId;
            return GetConnector(connectionId);
        }

        /// <summary>
        /// Checks the cache first. On a miss it reads the connection record again and, only if its
        /// type is licensed, creates the connector by blocking on LoadConnector's task. A disabled
        /// or failing connection is never cached, so each later lookup for it tries the load again.
        /// </summary>
        private IConnector GetConnector(string connectionId)
        {
            lock (_connections)
            {
                if (_connections.ContainsKey(connectionId))
                {
                    return _connections[connectionId];
                }
            }

            ConnectionBase connection = GetConnection(connectionId);
            if (connection != null && _connectorFactory.IsConnectorLicensed(connection.ConnectionTypeGuid))
            {
                return LoadConnector(connection).Result;
            }

            return null;
        }

        private ConnectionBase GetConnection(string connectionId)
        {
            return ConnectionData.GetConnection(connectionId);
        }

        #endregion

        /// <summary>
        /// False when the connection or its type descriptor is unknown.
        /// </summary>
        public bool ConnectorSupportsUserAuthentication(string connectionId)
        {
            var connection = GetConnection(connectionId);
            var descriptor = connection == null ? null : _connectorFactory.GetDescriptor(connection.ConnectionTypeGuid);
            return descriptor?.SupportsUserAuthentication ?? false;
        }

        /// <summary>
        /// Can load and cache a connector as a side effect through GetConnector.
        /// </summary>
        public bool IsConnectorAvailable(string connectionId)
        {
            var connector = GetConnector(connectionId);
            return connector != null;
        }

        /// <summary>
        /// Decided by the connection type's descriptor; an unknown connection or descriptor counts
        /// as writable.
        /// </summary>
        public bool IsRoomReadOnly(Room room)
        {
            var connection = GetConnection(room.ConnectionId);
            if (connection != null)
            {
                var descriptor = _connectorFactory.GetDescriptor(connection.ConnectionTypeGuid);
                if (descriptor != null)
                {
                    return descriptor.WebServiceReadOnly;
                }
            }
            return false;
        }

        /// <summary>
        /// An access level set on the room takes precedence. For example, a room with no Access on
        /// a connection whose descriptor has WebServiceReadOnly true gets ReadOnly.
        /// </summary>
        public ResourceAccess GetRoomAccessLevel(Room room)
        {
            var access = room.Access;
            if (!access.HasValue)
            {
                return IsRoomReadOnly(room)
                    ? ResourceAccess.ReadOnly
                    : ResourceAccess.ReadWrite;
            }

            return access.GetValueOrDefault();
        }

        /// <summary>
        /// The request's ResourceId is used as the room id. On success the new event's uid is
        /// passed to the update service before the response is returned, so the caller only sees
        /// the response after that call completes. A failed response is logged and returned
        /// unchanged.
        /// </summary>
        public async Task<CreateBookingResponse> CreateBooking(CreateBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrEmpty(request.ResourceId))
            {
                throw new ArgumentNullException(nameof(request.ResourceId));
            }

            Log.Debug($"Create booking for resource ID {{{nameof(CreateBookingRequest.ResourceId)}}}", request.ResourceId);
            var connector = GetRoomConnector(request.ResourceId, out var room);
            if (connector != null && connector is IRoomApi roomConnector)
            {
                // Pushing the connection id and name onto Serilog's log context tags every entry
                // logged during the connector call; the using blocks remove them again when the
                // call ends.
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    var response = await roomConnector.CreateBooking(room, request, cancellationToken).ConfigureAwait(false);
                    if (response.Succeeded)
                    {
                        await _updateService.NewEvent(response.Uid, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        Log.Debug($"Create booking request failed - {{{nameof(ConnectorActionResponse.Message)}}}", response.Message);
                    }

                    return response;
                }
            }

            // Reached when the room is unknown, its connection yields no connector, or the
            // connector does not implement room operations.
            return new CreateBookingResponse
            {
                Succeeded = false,
                Code = 404,
                Message = $"Connection not found for room ID {request.ResourceId}"
            };
        }

        /// <summary>
        /// A false cancelIfConfirmed marks a no-show cancellation: it is logged differently and, if
        /// the connector reports success, the event is recorded as a no-show in analytics.
        /// </summary>
        public async Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request, bool cancelIfConfirmed,
            CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrEmpty(request.Uid))
            {
                throw new ArgumentNullException(nameof(request.Uid));
            }

            // The event is read before the connector call, so the no-show analytics entry uses the
            // event as it was stored beforehand; a missing event returns 404 without reaching any
            // connector.
            var eventDetail = EventData.Get(request.Uid);
            if (eventDetail == null)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 404,
                    Message = $"Event not found for event ID {request.Uid}"
                };
            }

            if (!cancelIfConfirmed)
            {
                Log.Debug("Event No-Show - Cancel booking ID {BookingId}", request.Uid);
            }
            else
            {
                Log.Debug("Cancel booking ID {BookingId}", request.Uid);
            }

            // The event is looked up again by uid here to find its room's connector.
            var connector = GetRoomConnectorFromEvent(request.Uid);
            if (connector != null && connector is IRoomApi roomConnector)
            {
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    var response = await roomConnector.CancelBooking(request, cancelIfConfirmed, cancellationToken).ConfigureAwait(false);
                    if (response.Succeeded && !cancelIfConfirmed)
                    {
                        _analyticsService.LogNoShow(eventDetail);
                    }

                    return response;
                }
            }

            return new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 404,
                Message = $"Connection not found for event ID {request.Uid}"
            };
        }

        /// <summary>
        /// Unlike CancelBooking there is no separate event check, so an unknown event falls through
        /// to the same 404 as a missing connector.
        /// </summary>
        public async Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (string.IsNullOrEmpty(request.Uid))
            {
                throw new ArgumentNullException(nameof(request.Uid));
            }

            Log.Debug("Confirm booking ID {BookingId}", request.Uid);
            var connector = GetRoomConnectorFromEvent(request.Uid);
            if (connector != null && connector is IRoomApi roomConnector)
            {
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    return await roomConnector.ConfirmBooking(request, cancellationToken).ConfigureAwait(false);
                }
            }

            return new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 404,
                Message = $"Connection not found for event ID {request.Uid}"
            };
        }

        public async Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (string.IsNullOrEmpty(request.Uid))
            {
                throw new ArgumentNullException(nameof(request.Uid));
            }

            Log.Debug("Extend booking ID {BookingId}", request.Uid);
            var connector = GetRoomConnectorFromEvent(request.Uid);
            if (connector != null && connector is IRoomApi roomConnector)
            {
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    // if the new end time is the same as the original end time, end the event
                    if (request.Duration == 0)
                    {
                        // A zero duration becomes an end request carrying only the uid and user,
                        // so the connector's EndBooking runs instead of ExtendBooking.
                        EndBookingRequest endRequest = new EndBookingRequest()
                        {
                            Uid = request.Uid,
                            User = request.User
                        };
                        return await roomConnector.EndBooking(endRequest, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        return await roomConnector.ExtendBooking(request, cancellationToken).ConfigureAwait(false);
                    }
                }
            }

            return new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 404,
                Message = $"Connection not found for event ID {request.Uid}"
            };
        }

        /// <summary>
        /// Uses the same routing as ConfirmBooking and passes the request straight to the
        /// connector's EndBooking.
        /// </summary>
        public async Task<ConnectorActionResponse> EndBooking(EndBookingRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (string.IsNullOrEmpty(request.Uid))
            {
                throw new ArgumentNullException(nameof(request.Uid));
            }

            Log.Debug("End booking ID {BookingId}", request.Uid);
            var connector = GetRoomConnectorFromEvent(request.Uid);
            if (connector != null && connector is IRoomApi roomConnector)
            {
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    return await roomConnector.EndBooking(request, cancellationToken).ConfigureAwait(false);
                }
            }

            return new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 404,
                Message = $"Connection not found for event ID {request.Uid}"
            };
        }
    }
}
