using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.Facilitor.FacilitorApi;
using Belrofen.Reserva.Model;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Serilog;
using Resource = Belrofen.Model.Resource;
using Room = Belrofen.Reserva.Model.RoomFacilities.Room;

namespace Belrofen.Reserva.Connectors.Facilitor
{
    /// <summary>
    /// Reads the Facilitor reservable rooms and their reservations into the event store. Booking
    /// actions go to the Facilitor API first, and the store is updated only when the API accepts
    /// them. A room's SourceId is its Facilitor room id, an event's SourceId its reservation id.
    /// </summary>
    public class FacilitorConnector : ReservaConnectorBase, IConnector, IRoomApi
    {
        private readonly IEventDataStore _eventDataStore;
        private readonly ICredentialsDataStore _credentialsDataStore;
        private readonly FacilitorConnection _connectionData;
        /// <summary>
        /// Built by Initialise; null until then.
        /// </summary>
        private FacilitorApiService _api;

        public Guid Guid => FacilitorDescriptor.guid;

        public string ConnectionId => _connectionData.Id;

        public string ConnectionName => _connectionData.Name;

        public FacilitorConnector(FacilitorConnection connectionData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore)
        {
            ConnectionData = connectionData ?? throw new ArgumentNullException(nameof(connectionData));
            _connectionData = connectionData;
            _eventDataStore = eventDataStore;
            _credentialsDataStore = credentialsDataStore;

            Log.Information("Facilitor connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
        }

        /// <summary>
        /// Checks the URL and the key credentials (KeyId is the API user, KeyValue the API key) and
        /// builds the API client.
        /// </summary>
        public Task Initialise(CancellationToken token = default)
        {
            Log.Information("Initialise Facilitor connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
            token.ThrowIfCancellationRequested();

            if (!NetUtils.IsValidHttpUrl(_connectionData.URL))
            {
                throw new ArgumentException("FacilitorConnector - Invalid URL: " + _connectionData.URL, nameof(_connectionData.URL));
            }

            var credentials = _connectionData.Credentials == null ? null : _credentialsDataStore.GetCredentials(_connectionData.Credentials) as KeyCredentials;
            if (string.IsNullOrEmpty(credentials?.KeyValue))
            {
                throw new ArgumentException("FacilitorConnector - Missing API key");
            }

            // A cache of its own: CachingService() shares one static cache, where two connections
            // would read each other's room lists under the service's fixed keys.
            var cache = new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
            _api = new FacilitorApiService(credentials.KeyId, credentials.KeyValue, _connectionData.URL, new HttpClient(), cache);
            return Task.CompletedTask;
        }

        private void CheckInitialised()
        {
            if (_api == null)
            {
                throw new NotInitialisedException("Facilitor connector not initialised - " + ConnectionData?.Id);
            }
        }

        /// <summary>
        /// The reservable rooms; those that take up several physical rooms are combined rooms.
        /// </summary>
        public async Task<IEnumerable<Resource>> GetResources(CancellationToken token = default)
        {
            CheckInitialised();

            var combiRooms = await _api.GetCombiRooms(token);
            return (await _api.GetReservableRooms(token)).Select(r => new Room
            {
                SourceId = r.Id.ToString(),
                ConnectionId = _connectionData.Id,
                Name = r.Name,
                IsCombo = combiRooms.ContainsKey(r.Id.Value)
            }).ToList<Resource>();
        }

        /// <summary>
        /// Merges each room's reservations in the window into the event store, keeping the local
        /// Confirmed and BookedByReserva flags; a room whose fetch fails is marked in error and
        /// the others carry on.
        /// </summary>
        public async Task Run(IEnumerable<Resource> resources, CancellationToken token)
        {
            CheckInitialised();

            foreach (var room in resources.OfType<Room>())
            {
                token.ThrowIfCancellationRequested();
                List<EventDetail> events;
                try
                {
                    events = (await _api.ListEvents(int.Parse(room.SourceId), Start, End, token)).Select(r => ToEvent(room, r)).ToList();
                    Log.Verbose("Found {Count} events for resource {Name}", events.Count, room.Name);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    Log.Warning(ex, "Error on fetching events for resource ID {Id}", room.Id);
                    _eventDataStore.SetEventSyncErrorState(new[] { room.Id }, ex.Message);
                    continue;
                }

                _eventDataStore.MergeEvents(room.Id, events, (newev, oldev) =>
                {
                    newev.Confirmed = oldev.Confirmed;
                    newev.BookedByReserva = oldev.BookedByReserva;
                });
            }
        }

        /// <summary>
        /// The store's copy of a reservation: Uid hashes the store room id with the reservation id,
        /// and the subject is the reservation's description, where CreateEvent writes it.
        /// </summary>
        private EventDetail ToEvent(Resource room, Reservation reservation)
        {
            var sourceId = reservation.Id.ToString();
            var organiser = _api.GetEventOrganiser(reservation);
            return new EventDetail
            {
                Uid = Crypto.Hash256(room.Id, sourceId),
                SourceId = sourceId,
                RoomId = room.Id,
                Subject = reservation.Description,
                StartTime = reservation.From,
                EndTime = reservation.To,
                TimeZone = "UTC",
                AllDay = FacilitorEvents.IsAllDay(reservation),
                Organiser = organiser == null ? null : new NameEmail { Name = organiser }
            };
        }

        public async Task<ConnectionTestResult> Test(CancellationToken token = default)
        {
            var messages = new List<string>();
            try
            {
                var rooms = (await GetResources(token)).OfType<Room>().ToList();
                messages.Add($"Found {rooms.Count} rooms");
                foreach (var room in rooms)
                {
                    var events = await _api.ListEvents(int.Parse(room.SourceId), Start, End, token);
                    messages.Add($"Fetched {events.Count} events from '{room.DisplayName}'");
                }
            }
            catch (Exception ex)
            {
                messages.Add("Test Result Failed: " + ex.Message);
                return new ConnectionTestResult
                {
                    Success = false,
                    Messages = messages
                };
            }

            return new ConnectionTestResult
            {
                Success = true,
                Messages = messages
            };
        }

        /// <summary>
        /// Reserves the room in Facilitor: definitive when the booking is confirmed at once, else
        /// an option that ConfirmBooking makes definitive.
        /// </summary>
        public async Task<CreateBookingResponse> CreateBooking(Resource resource, CreateBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            if (resource is not Room room || !int.TryParse(room.SourceId, out var roomId))
            {
                return new CreateBookingResponse
                {
                    Succeeded = false,
                    Code = 500
                };
            }

            Reservation reservation;
            try
            {
                reservation = await _api.CreateEvent(roomId, request.Time, request.Time.AddMinutes(request.Duration), request.Subject,
                    request.AutoConfirm ? ReservationStatus.Definitive : ReservationStatus.Option, token: cancellationToken);
            }
            catch (ConflictBookingException ex)
            {
                return new CreateBookingResponse
                {
                    Succeeded = false,
                    Code = 409, // 409 Conflict
                    Message = "Rejected due to clashing booking - " + ex.Message
                };
            }

            var ev = ToEvent(room, reservation);
            ev.Confirmed = request.AutoConfirm;
            // Lets the event store tell this booking apart from the ones made in Facilitor.
            ev.BookedByReserva = true;
            _eventDataStore.Upsert(ev);

            return new CreateBookingResponse
            {
                Succeeded = true,
                Uid = ev.Uid,
                RoomId = resource.Id
            };
        }

        private static ConnectorActionResponse NotFound()
        {
            return new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 404,
                Message = "Appointment not found"
            };
        }

        private static ConnectorActionResponse AlreadyConfirmed()
        {
            return new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 400,
                Message = "Appointment already confirmed."
            };
        }

        public async Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request, bool cancelIfConfirmed,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return NotFound();
            }
            if (e.Confirmed && cancelIfConfirmed == false)
            {
                return AlreadyConfirmed();
            }

            try
            {
                await _api.CancelEvent(int.Parse(e.SourceId), cancellationToken);
            }
            catch (BookingException ex)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 500,
                    Message = "Failed to cancel appointment - " + ex.Message
                };
            }

            _eventDataStore.DeleteEvent(request.Uid);
            return new ConnectorActionResponse { Succeeded = true };
        }

        public async Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return NotFound();
            }
            if (e.Confirmed)
            {
                return AlreadyConfirmed();
            }

            await _api.SetEventStatus(int.Parse(e.SourceId), ReservationStatus.Definitive, cancellationToken);
            _eventDataStore.UpdateEvent(request.Uid, (ev) =>
            {
                ev.Confirmed = true;
            });
            return new ConnectorActionResponse { Succeeded = true };
        }

        /// <summary>
        /// request.Duration is the new length in minutes counted from the booking's start.
        /// </summary>
        public Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            return ChangeEndTime(request.Uid, e => e.StartTime!.Value.AddMinutes(request.Duration), cancellationToken);
        }

        public Task<ConnectorActionResponse> EndBooking(EndBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            return ChangeEndTime(request.Uid, e => DateTime.UtcNow, cancellationToken);
        }

        /// <summary>
        /// Moves the reservation's end to newEnd(stored event) in Facilitor, then in the store; an
        /// end that runs into another reservation is refused with 409.
        /// </summary>
        private async Task<ConnectorActionResponse> ChangeEndTime(string uid, Func<EventDetail, DateTime> newEnd, CancellationToken cancellationToken)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(uid);
            if (e == null)
            {
                return NotFound();
            }

            var endTime = newEnd(e);
            try
            {
                await _api.UpdateEventEndTime(int.Parse(e.SourceId), endTime, cancellationToken);
            }
            catch (ConflictBookingException ex)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 409, // 409 Conflict
                    Message = "Rejected due to clashing booking - " + ex.Message
                };
            }

            _eventDataStore.UpdateEvent(uid, (ev) =>
            {
                ev.EndTime = endTime;
            });
            return new ConnectorActionResponse { Succeeded = true };
        }
    }
}
