/*
 * Connects the room-booking host to one Exchange Web Services endpoint. Initialise must succeed
 * first: it checks the URL and credentials and builds the EwsClientFactory and Events that every
 * later call uses, and the other members check this flag first. GetResources lists the rooms, and
 * Run reads every room's calendar concurrently into the event store. The booking actions look up
 * the stored event by Uid, change the appointment in the room mailbox through its ResourceEmail
 * and SourceId, and update the store only after EWS succeeds. Failures come back as response
 * codes: 404 for an unknown Uid, 400 for a refused request, 409 for a clash, and 500 when the
 * change is not carried out.
 */
using Microsoft.Exchange.WebServices.Data;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.ExchangeEws.Ews;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;
using Resource = Belrofen.Model.Resource;

namespace Belrofen.Reserva.Connectors.ExchangeEws
{
    /// <summary>
    /// Joins the EWS call layer (Events) to the hosts: rooms come from the server's room lists,
    /// each room's calendar is read into the event store, and bookings are made, confirmed,
    /// changed and cancelled in the room's mailbox first, with the store updated only when EWS
    /// accepts them.
    /// </summary>
    public class ExchangeEwsConnector : ReservaConnectorBase, IConnector, IRoomApi
    {
        private readonly IEventDataStore _eventDataStore;
        private readonly ICredentialsDataStore _credentialsDataStore;
        private readonly ExchangeEwsConnection _connectionData;
        /// <summary>
        /// Both stay null until Initialise succeeds; _initialised is set after them, so
        /// CheckInitialised passing means they are usable.
        /// </summary>
        private EwsClientFactory _clientFactory;
        private Events _events;
        private bool _initialised;

        public Guid Guid => ExchangeEwsDescriptor.guid;

        public string ConnectionId => _connectionData.Id;

        public string ConnectionName => _connectionData.Name;

        public ExchangeEwsConnector(ExchangeEwsConnection connectionData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore)
        {
            ConnectionData = connectionData ?? throw new ArgumentNullException(nameof(connectionData));
            _connectionData = connectionData;
            _eventDataStore = eventDataStore;
            _credentialsDataStore = credentialsDataStore;

            Log.Information("Exchange EWS connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
        }

        public Task Initialise(CancellationToken token = default)
        {
            Log.Information("Initialise Exchange EWS connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
            token.ThrowIfCancellationRequested();

            if (!NetUtils.IsValidHttpUrl(_connectionData.Url))
            {
                throw new ArgumentException("ExchangeEwsConnector - Invalid URL: " + _connectionData.Url, nameof(_connectionData.Url));
            }

            // The connection holds only a reference; the username and password are looked up in
            // the credentials store. A missing reference, or credentials that are not
            // UserCredentials, fail the same way.
            if (_connectionData.Credentials == null || _credentialsDataStore.GetCredentials(_connectionData.Credentials) is not UserCredentials credentials)
            {
                throw new ArgumentException("Credentials not found for ExchangeEwsConnector");
            }

            // Only the username is checked here; the password goes to EwsClientFactory as stored.
            if (string.IsNullOrEmpty(credentials.Username))
            {
                throw new ArgumentException("ExchangeEwsConnector - Missing credential Username");
            }

            _clientFactory = new EwsClientFactory(_connectionData.Url, credentials);
            _events = new Events(_clientFactory);
            // Set last, so an exception in any check above leaves the connector uninitialised and
            // later calls throw NotInitialisedException.
            _initialised = true;

            Log.Information("Exchange EWS - Endpoint: {Url}, Username: {Username}, Impersonation: {Impersonation}", _connectionData.Url, credentials.Username, _connectionData.UseImpersonation);
            return Task.CompletedTask;
        }

        private void CheckInitialised()
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("Exchange EWS connector not initialised - " + ConnectionData?.Id);
            }
        }

        /// <summary>
        /// The rooms of every room list on the server, each once; a room's SourceId is its mailbox
        /// address.
        /// </summary>
        public async Task<IEnumerable<Resource>> GetResources(CancellationToken token = default)
        {
            CheckInitialised();

            // A null mailbox gives the service account's own client, without impersonation, for
            // listing room lists and rooms.
            var service = await _clientFactory.GetClient(null);
            var rooms = new List<Resource>();
            // Room lists and rooms are fetched one call at a time, each retried on a busy server;
            // the null mailbox here only affects the log message.
            foreach (var roomList in await EwsCommon.RetryBusy(() => service.GetRoomLists(token), null, false, token))
            {
                foreach (var room in await EwsCommon.RetryBusy(() => service.GetRooms(roomList, token), roomList.Address, false, token))
                {
                    // A room found in several room lists is added once, matched by address without
                    // regard to case, and keeps the name from the first list that contained it.
                    if (!rooms.Any(r => string.Equals(r.SourceId, room.Address, StringComparison.OrdinalIgnoreCase)))
                    {
                        rooms.Add(new Room
                        {
                            SourceId = room.Address,
                            EmailAddress = room.Address,
                            Name = room.Name,
                            ConnectionId = _connectionData.Id
                        });
                    }
                }
            }
            return rooms;
        }

        public async Task Run(IEnumerable<Resource> resources, CancellationToken token)
        {
            CheckInitialised();

            // Non-room resources are ignored. Because ProcessRoom catches every error except
            // cancellation, WhenAll fails only when the operation is cancelled.
            await Task.WhenAll(resources.OfType<Room>().Select(room => ProcessRoom(room, token)));
        }

        /// <summary>
        /// Reads the room's calendar in [Start, End] and merges it into the store; a failure marks
        /// only this room in error, and the other rooms carry on.
        /// </summary>
        private async Task ProcessRoom(Room room, CancellationToken token)
        {
            try
            {
                // The description flag is passed on here and again to ToEventDetail, so the body
                // is both fetched and copied only when PopulateEventDescription is set.
                var appointments = await _events.ListEvents(room.SourceId, Start, End, _connectionData.UseImpersonation, _connectionData.PopulateEventDescription, token);
                var events = appointments.Select(a => ToEventDetail(room, a, _connectionData.PopulateEventDescription)).ToList();
                Log.Verbose("Found {Count} events for resource {Name}", events.Count, room.Name);

                // The flags are also kept on the appointment, but a copy in a room mailbox may lack
                // them, so the store's own values are kept too.
                _eventDataStore.MergeEvents(room.Id, events, (newev, oldev) =>
                {
                    // Once the store has a flag set, it stays set: a stored Confirmed true with a
                    // fresh false gives true. A null BookedByReserva on either side counts as
                    // false.
                    newev.Confirmed = newev.Confirmed || oldev.Confirmed;
                    newev.BookedByReserva = newev.BookedByReserva == true || oldev.BookedByReserva == true;
                });
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Log.Warning(ex, "Error on reading events for resource ID {Id}", room.Id);
                // Only this room's events are marked with the error message; the exception is not
                // rethrown.
                _eventDataStore.SetEventSyncErrorState(new[] { room.Id }, ex.Message);
            }
        }

        /// <summary>
        /// The store's copy of an appointment: SourceId is the persistent id of a booking made
        /// here, else the EWS item id, and Uid hashes it with the room's store id. ResourceEmail
        /// holds the room mailbox, which the booking actions address.
        /// </summary>
        private static EventDetail ToEventDetail(Resource room, Appointment appointment, bool withDescription)
        {
            // A booking made through this connector carries a persistent id property; any other
            // appointment falls back to its EWS item id.
            var sourceId = appointment.TryGetProperty(PropertySets.PersistentId, out string persistentId) ? persistentId : appointment.Id.UniqueId;
            var organizer = appointment.Organizer;
            return new EventDetail
            {
                Uid = Crypto.Hash256(room.Id, sourceId),
                SourceId = sourceId,
                RoomId = room.Id,
                ResourceEmail = room.SourceId,
                Subject = appointment.Subject,
                Location = appointment.Location,
                StartTime = EwsCommon.UtcTime(appointment.Start, appointment.StartTimeZone),
                EndTime = EwsCommon.UtcTime(appointment.End, appointment.EndTimeZone),
                TimeZone = DateUtils.GetIanaTimeZoneId(appointment.StartTimeZone?.Id),
                AllDay = appointment.IsAllDayEvent,
                Cancelled = appointment.IsCancelled,
                Private = appointment.Sensitivity == Sensitivity.Private,
                IsOnline = appointment.IsOnlineMeeting,
                Description = withDescription ? appointment.Body?.Text : null,
                Organiser = organizer == null ? null : new NameEmail { Name = organizer.Name, Email = organizer.Address },
                Invitees = appointment.RequiredAttendees.Select(a => new Invitee { Name = a.Name, Email = a.Address, IsRequired = true })
                    .Concat(appointment.OptionalAttendees.Select(a => new Invitee { Name = a.Name, Email = a.Address })).ToList(),
                Confirmed = appointment.TryGetProperty(PropertySets.ConfirmedByReserva, out bool confirmed) && confirmed,
                BookedByReserva = appointment.TryGetProperty(PropertySets.BookedByReserva, out string _)
            };
        }

        public async Task<ConnectionTestResult> Test(CancellationToken token = default)
        {
            var messages = new List<string>();
            try
            {
                // GetResources performs the initialisation check, so an uninitialised connector
                // ends up in the outer catch as a failed result rather than throwing.
                var rooms = (await GetResources(token)).OfType<Room>().ToList();
                messages.Add($"Found {rooms.Count} rooms");

                var succeeded = 0;
                foreach (var room in rooms)
                {
                    try
                    {
                        // An error in one room is recorded in the messages and the loop goes on.
                        // Success stays true even when no room succeeds, e.g. "0 succeeded out of
                        // 3".
                        var events = await _events.ListEvents(room.SourceId, Start, End, _connectionData.UseImpersonation, false, token);
                        messages.Add($"Fetched {events.Count()} events from '{room.DisplayName}'");
                        succeeded++;
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        messages.Add($"Error fetching events from '{room.DisplayName}': {ex.Message}");
                    }
                }
                messages.Add($"Test Complete: {succeeded} succeeded out of {rooms.Count}");
            }
            catch (Exception ex)
            {
                // Also catches cancellation, so a cancelled test returns a failed result with the
                // messages gathered so far.
                messages.Add("Test Result Failed: " + ex.Message);
                return new ConnectionTestResult { Success = false, Messages = messages };
            }

            return new ConnectionTestResult { Success = true, Messages = messages };
        }

        public async Task<CreateBookingResponse> CreateBooking(Resource resource, CreateBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            if (resource is not Room room)
            {
                // Only rooms can be booked; any other resource type gets code 500 without
                // contacting EWS.
                return new CreateBookingResponse { Succeeded = false, Code = 500 };
            }

            Appointment appointment;
            try
            {
                appointment = await _events.CreateEvent(room, request.Time, request.Duration, request.Subject, request.TimeZone, request.User,
                    request.Invitees, request.AutoConfirm, _connectionData.UseImpersonation, cancellationToken);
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
            catch (BookingException ex)
            {
                return new CreateBookingResponse { Succeeded = false, Code = 400, Message = ex.Message };
            }

            var ev = ToEventDetail(room, appointment, false);
            // Lets the event store tell this booking apart from the room's other meetings.
            ev.BookedByReserva = true;
            // The store gets the booking at once, without waiting for the next ProcessRoom poll,
            // and the Uid returned below can be used straight away in confirm, cancel, extend or
            // end calls.
            _eventDataStore.Upsert(ev);

            return new CreateBookingResponse
            {
                Succeeded = true,
                Uid = ev.Uid,
                RoomId = resource.Id
            };
        }

        private static ConnectorActionResponse Failed(int code, string message)
        {
            return new ConnectorActionResponse { Succeeded = false, Code = code, Message = message };
        }

        public async Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request, bool cancelIfConfirmed, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            // A confirmed booking is cancelled only when the caller passes cancelIfConfirmed;
            // otherwise the request is refused with 400 and EWS is not contacted.
            if (e.Confirmed && cancelIfConfirmed == false)
            {
                return Failed(400, "Appointment already confirmed.");
            }

            // The mailbox is addressed with the room email and source id kept on the stored event.
            // The stored event is deleted only after EWS reports success.
            if (!await _events.CancelEvent(e.ResourceEmail, e.SourceId, _connectionData.UseImpersonation, cancellationToken))
            {
                return Failed(500, "Failed to cancel appointment");
            }

            _eventDataStore.DeleteEvent(request.Uid);
            return new ConnectorActionResponse { Succeeded = true };
        }

        public async Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            if (e.Confirmed)
            {
                return Failed(400, "Appointment already confirmed.");
            }

            // The Confirmed flag in the store is set only after EWS confirms, so on failure the
            // booking stays unconfirmed in both places.
            if (!await _events.ConfirmEvent(e.ResourceEmail, e.SourceId, _connectionData.UseImpersonation, cancellationToken))
            {
                return Failed(500, "Failed to confirm appointment");
            }

            _eventDataStore.UpdateEvent(request.Uid, ev => ev.Confirmed = true);
            return new ConnectorActionResponse { Succeeded = true };
        }

        /// <summary>
        /// request.Duration is the new length in minutes counted from the booking's start.
        /// </summary>
        public async Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            // The new end is counted from the stored start, not from the current end: a 09:00 UTC
            // start with Duration 90 ends at 10:30 UTC. A stored event with no StartTime makes
            // .Value throw.
            return await ChangeEndTime(e, e.StartTime!.Value.AddMinutes(request.Duration), "Failed to extend appointment", cancellationToken);
        }

        public async Task<ConnectorActionResponse> EndBooking(EndBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            // The end becomes the current UTC time; the same conflict and failure handling as
            // ExtendBooking applies through ChangeEndTime.
            return await ChangeEndTime(e, DateTime.UtcNow, "Failed to end appointment", cancellationToken);
        }

        /// <summary>
        /// Moves the appointment's end in the room mailbox, then the stored event's; an end that
        /// runs into another meeting is refused with 409.
        /// </summary>
        private async Task<ConnectorActionResponse> ChangeEndTime(EventDetail e, DateTime endTimeUtc, string failure, CancellationToken token)
        {
            Appointment appointment;
            try
            {
                appointment = await _events.UpdateEventEndTime(e.ResourceEmail, e.SourceId, endTimeUtc, _connectionData.UseImpersonation, token);
            }
            catch (ConflictBookingException ex)
            {
                return Failed(409, "Rejected due to clashing booking - " + ex.Message);
            }

            // A null appointment means EWS did not make the change, and the caller's failure
            // message is returned with code 500.
            if (appointment == null)
            {
                return Failed(500, failure);
            }

            // The stored end is taken from the appointment EWS returned, converted to UTC, rather
            // than from endTimeUtc, so the store mirrors what the server kept.
            _eventDataStore.UpdateEvent(e.Uid, ev => ev.EndTime = EwsCommon.UtcTime(appointment.End, appointment.EndTimeZone));
            return new ConnectorActionResponse { Succeeded = true };
        }
    }
}
