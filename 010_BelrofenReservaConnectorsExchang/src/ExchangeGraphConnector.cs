/*
 * Connects Reserva to room calendars in Exchange Online through Microsoft Graph, acting as the app
 * rather than as a signed-in user. Initialise builds a GraphServiceClient from stored key
 * credentials, and it must run before the sync and booking methods, which otherwise throw
 * NotInitialisedException. GetResources lists the tenant's rooms. Run pulls each room's calendar
 * view into IEventDataStore. The booking methods find an event in that store by Uid, change the
 * room's calendar through the Events helper, and only then write the store. Store misses come back
 * as 404, clashes as 409, and Graph errors on cancel and end-time changes as 500.
 */
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Microsoft.Graph;
using Microsoft.Graph.Models.ODataErrors;
using Serilog;
using Event = Microsoft.Graph.Models.Event;
using Resource = Belrofen.Model.Resource;
using Room = Belrofen.Reserva.Model.RoomFacilities.Room;

namespace Belrofen.Reserva.Connectors.ExchangeGraph
{
    /// <summary>
    /// Exchange Online through Microsoft Graph with an app's own credentials: the tenant's rooms,
    /// the bookings of each room's calendar pulled into the event store, and booking actions sent
    /// to the room's calendar first, the store updated only when Graph accepts them.
    /// </summary>
    public class ExchangeGraphConnector : ReservaConnectorBase, IConnector, IRoomApi
    {
        /// <summary>
        /// Holds the synced copies of every room's bookings; the booking methods read Uid,
        /// SourceId, ResourceEmail and the times from it to reach Graph.
        /// </summary>
        private readonly IEventDataStore _eventDataStore;
        private readonly ICredentialsDataStore _credentialsDataStore;
        /// <summary>
        /// The same object as the base ConnectionData, kept with its ExchangeGraphConnection type
        /// for the credentials reference, CloudInstance and PollingBatchSize.
        /// </summary>
        private readonly ExchangeGraphConnection _connectionData;
        /// <summary>
        /// Null until Initialise runs; each call builds a new Events or Rooms helper on it.
        /// </summary>
        private GraphServiceClient _client;
        /// <summary>
        /// The gate read by CheckInitialised; only Initialise sets it.
        /// </summary>
        private bool _initialised;

        public Guid Guid => ExchangeGraphDescriptor.guid;

        public string ConnectionId => _connectionData.Id;

        public string ConnectionName => _connectionData.Name;

        public ExchangeGraphConnector(ExchangeGraphConnection connectionData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore)
        {
            // A null connection throws here, before any store is captured.
            ConnectionData = connectionData ?? throw new ArgumentNullException(nameof(connectionData));
            _connectionData = connectionData;
            _eventDataStore = eventDataStore;
            _credentialsDataStore = credentialsDataStore;

            Log.Information("ExchangeGraph connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
        }

        /// <summary>
        /// Reads the app credentials (KeyId the application id, SecondaryId the tenant, KeyValue
        /// the client secret) and builds the Graph client; nothing is sent until the first call.
        /// </summary>
        public Task Initialise(CancellationToken token = default)
        {
            Log.Information("Initialise ExchangeGraph connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
            token.ThrowIfCancellationRequested();

            // Credentials is a reference that is looked up in the credentials store. A missing
            // reference, a missing entry, or an entry that is not KeyCredentials each end as null
            // and raise the ArgumentException below.
            var keyCredentials = _connectionData.Credentials == null ? null : _credentialsDataStore.GetCredentials(_connectionData.Credentials) as KeyCredentials;
            if (keyCredentials == null)
            {
                throw new ArgumentException("Credentials not found for ExchangeGraphConnector");
            }

            var appCredentials = new AppCredentials
            {
                AppId = keyCredentials.KeyId,
                TenantId = keyCredentials.SecondaryId,
                ClientSecret = keyCredentials.KeyValue
            };
            // The cloud instance picks both the sign-in authority and the Graph endpoint the
            // client talks to.
            _client = GraphServiceClientFactory.GetClient(appCredentials, _connectionData.CloudInstance);
            Log.Information("ExchangeGraph - Cloud instance: {CloudInstance}, App: {AppId}", _connectionData.CloudInstance, appCredentials.AppId);

            // Set last, so a failed credential lookup leaves the connector uninitialised and every
            // later call refused.
            _initialised = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called at the start of each sync and booking method; the exception names the connection
        /// id.
        /// </summary>
        private void CheckInitialised()
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("ExchangeGraph connector not initialised - " + ConnectionData?.Id);
            }
        }

        public async Task<IEnumerable<Resource>> GetResources(CancellationToken token)
        {
            CheckInitialised();

            var rooms = new List<Resource>();
            // Rooms streams the tenant's rooms page by page. The Graph room id becomes SourceId,
            // and the store's own Id is not set here.
            await foreach (var room in new Rooms(_client).GetRooms(token))
            {
                rooms.Add(new Room
                {
                    SourceId = room.Id,
                    ConnectionId = _connectionData.Id,
                    Name = room.DisplayName,
                    EmailAddress = room.EmailAddress
                });
            }
            // A tenant with no rooms gives an empty list, not null.
            return rooms;
        }

        /// <summary>
        /// Fetches the rooms' bookings PollingBatchSize rooms at a time and merges each room's into
        /// the event store, keeping the local Confirmed and BookedByReserva flags; a room whose
        /// fetch fails is marked in error and keeps its stored events.
        /// </summary>
        public async Task Run(IEnumerable<Resource> resources, CancellationToken token)
        {
            CheckInitialised();

            var eventsApi = new Events(_client);
            // The calendar is addressed by mailbox, so rooms without an email address are skipped:
            // they are neither updated nor marked in error.
            var rooms = resources.OfType<Room>().Where(r => !string.IsNullOrEmpty(r.EmailAddress)).ToList();
            // Chunk needs a positive size, so Math.Max turns a zero or negative PollingBatchSize
            // into 1. For example, 25 rooms with a batch size of 10 are fetched in groups of 10,
            // 10 and 5, and each group is awaited as a whole before the next one starts.
            foreach (var batch in rooms.Chunk(Math.Max(1, _connectionData.PollingBatchSize)))
            {
                // ListEvents reports failures in its response instead of throwing, so one room's
                // error does not fault WhenAll. WhenAll keeps the input order, so responses[i]
                // belongs to batch[i].
                var responses = await Task.WhenAll(batch.Select(r => eventsApi.ListEvents(r.EmailAddress, Start, End, token)));
                for (var i = 0; i < batch.Length; i++)
                {
                    // Checked for each room, so a cancelled sync stops before writing further
                    // rooms to the store.
                    token.ThrowIfCancellationRequested();
                    var room = batch[i];
                    if (!responses[i].Success)
                    {
                        Log.Warning(responses[i].Exception, "Error on fetching events for resource ID {Id}", room.Id);
                        // Only the room's sync state records the error; its stored events are left
                        // as they were.
                        _eventDataStore.SetEventSyncErrorState(new[] { room.Id }, responses[i].Error);
                        continue;
                    }

                    var events = responses[i].Events.Select(e => ToEventDetail(room, e)).ToList();
                    Log.Verbose("Found {Count} events for resource {Name}", events.Count, room.Name);
                    try
                    {
                        // The callback receives a fetched event and its stored counterpart and
                        // copies over the flags that exist only locally, since Graph has no field
                        // for confirmation or for who booked.
                        _eventDataStore.MergeEvents(room.Id, events, (newev, oldev) =>
                        {
                            newev.Confirmed = oldev.Confirmed;
                            newev.BookedByReserva = oldev.BookedByReserva;
                        });
                    }
                    catch (Exception ex)
                    {
                        // A store failure is logged and the loop moves on to the next room,
                        // without setting an error state for this one.
                        Log.Warning(ex, "Error on updating event store for resource ID {Id}", room.Id);
                    }
                }
            }
        }

        /// <summary>
        /// The store's copy of a Graph event: Uid hashes the store room id with the event id.
        /// </summary>
        private static EventDetail ToEventDetail(Resource room, Event e)
        {
            // Uid hashes the store room id with the Graph event id. The same event synced again
            // for the same room therefore gets the same Uid, and the same Graph id under two rooms
            // gives two Uids. Times arrive in UTC because ListEvents asks for UTC. A null IsAllDay
            // or IsCancelled counts as false, and an original time zone with no IANA match falls
            // back to "UTC".
            return new EventDetail
            {
                Uid = Crypto.Hash256(room.Id, e.Id),
                SourceId = e.Id,
                RoomId = room.Id,
                ResourceEmail = room.EmailAddress,
                Subject = e.Subject,
                Description = e.BodyPreview,
                StartTime = e.Start?.ToDateTimeUtc(),
                EndTime = e.End?.ToDateTimeUtc(),
                AllDay = e.IsAllDay == true,
                Cancelled = e.IsCancelled == true,
                Private = e.Sensitivity == Microsoft.Graph.Models.Sensitivity.Private,
                IsOnline = e.IsOnlineMeeting,
                Location = e.Location?.DisplayName,
                TimeZone = DateUtils.GetIanaTimeZoneId(e.OriginalStartTimeZone) ?? "UTC",
                Organiser = e.Organizer?.EmailAddress == null ? null : new NameEmail
                {
                    Name = e.Organizer.EmailAddress.Name,
                    Email = e.Organizer.EmailAddress.Address
                },
                Invitees = e.Attendees?.Select(a => new Invitee
                {
                    Name = a.EmailAddress?.Name,
                    Email = a.EmailAddress?.Address,
                    IsRequired = a.Type == Microsoft.Graph.Models.AttendeeType.Required
                }).ToList()
            };
        }

        public async Task<ConnectionTestResult> Test(CancellationToken token = default)
        {
            var messages = new List<string>();
            try
            {
                // Kept inside the try, so an uninitialised connector is reported as a failed test
                // rather than thrown.
                CheckInitialised();
                var rooms = (await GetResources(token)).OfType<Room>().ToList();
                messages.Add($"Found {rooms.Count} rooms");

                var eventsApi = new Events(_client);
                var succeeded = 0;
                foreach (var room in rooms)
                {
                    // Rooms are fetched one at a time, unlike the batches in Run. A failing room
                    // is counted but does not fail the test: if 2 of 5 rooms fail, Success is
                    // still true and the last message reads "3 succeeded out of 5".
                    var response = await eventsApi.ListEvents(room.EmailAddress, Start, End, token);
                    if (response.Success)
                    {
                        succeeded++;
                        messages.Add($"Fetched {response.Events.Count()} events from '{room.DisplayName}'");
                    }
                    else
                    {
                        messages.Add($"Error fetching events from '{room.DisplayName}': {response.Error}");
                    }
                }
                messages.Add($"Test Complete: {succeeded} succeeded out of {rooms.Count}");
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the per-room fetches, such as missing
                // credentials, a failed room listing or cancellation.
                messages.Add("Test Result Failed: " + ex.Message);
                if (ex.InnerException != null)
                {
                    messages.Add("Inner exception: " + ex.InnerException.Message);
                }
                return new ConnectionTestResult { Success = false, Messages = messages };
            }

            return new ConnectionTestResult { Success = true, Messages = messages };
        }

        public async Task<CreateBookingResponse> CreateBooking(Resource resource, CreateBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            // Only a Room with a mailbox can be booked; anything else is refused with 500 without
            // calling Graph.
            if (resource is not Room room || string.IsNullOrEmpty(room.EmailAddress))
            {
                return new CreateBookingResponse { Succeeded = false, Code = 500 };
            }

            EventDetail ev;
            try
            {
                // The requested time is converted to UTC before it reaches Graph. CreateEvent
                // checks availability first and throws ConflictBookingException on a clash; other
                // Graph errors are not caught here.
                var created = await new Events(_client).CreateEvent(room, request.Time.ToUniversalTime(), request.Duration, request.Subject,
                    request.User, request.Invitees, cancellationToken);
                // Built with the same ToEventDetail as Run, so the next sync of this event gives
                // the same Uid, and its merge keeps the flags set below.
                ev = ToEventDetail(room, created);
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

            // With AutoConfirm false, the booking still needs ConfirmBooking, and until then
            // CancelBooking can remove it without cancelIfConfirmed.
            ev.Confirmed = request.AutoConfirm;
            // Lets the event store tell this booking apart from the ones made in Exchange.
            ev.BookedByReserva = true;
            // Written only after Graph has accepted the event, so a refused booking never reaches
            // the store.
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

        public async Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request, bool cancelIfConfirmed,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            // The stored event supplies the room mailbox and the Graph event id that the delete
            // needs.
            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            // A confirmed booking is cancelled only when the caller passes cancelIfConfirmed =
            // true; otherwise the call returns 400 without contacting Graph.
            if (e.Confirmed && cancelIfConfirmed == false)
            {
                return Failed(400, "Appointment already confirmed.");
            }

            try
            {
                // Deleted from the room's calendar first. On an ODataError the store entry is kept
                // and the error message is returned with 500.
                await new Events(_client).CancelEvent(e.ResourceEmail, e.SourceId, cancellationToken);
            }
            catch (ODataError ex)
            {
                return Failed(500, "Failed to cancel appointment - " + ex.Error?.Message);
            }
            // Removed locally only after Graph has accepted the delete.
            _eventDataStore.DeleteEvent(request.Uid);
            return new ConnectorActionResponse { Succeeded = true };
        }

        public Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Task.FromResult(Failed(404, "Appointment not found"));
            }

            // A second confirmation is refused with 400 instead of counting as success.
            if (e.Confirmed)
            {
                return Task.FromResult(Failed(400, "Appointment already confirmed."));
            }

            // Confirmation is a local flag, so only the store changes.
            _eventDataStore.UpdateEvent(request.Uid, (ev) =>
            {
                ev.Confirmed = true;
            });

            return Task.FromResult(new ConnectorActionResponse { Succeeded = true });
        }

        /// <summary>
        /// request.Duration is the new length in minutes counted from the booking's start.
        /// </summary>
        public async Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            // For a booking starting at 10:00, a Duration of 90 sets the end to 11:30 whatever the
            // old end was, so a smaller Duration shortens it. StartTime must be set, or Value
            // throws.
            return await ChangeEndTime(e, e.StartTime!.Value.AddMinutes(request.Duration), cancellationToken);
        }

        /// <summary>
        /// Ends the booking now, but never less than one minute after its start.
        /// </summary>
        public async Task<ConnectorActionResponse> EndBooking(EndBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Failed(404, "Appointment not found");
            }

            // For a booking starting at 10:00, ending it at 10:30 sets 10:30, while ending it at
            // 10:00:20 sets 10:01, so the booking never gets a zero or negative length.
            var now = DateTime.UtcNow;
            var minimumEnd = e.StartTime!.Value.AddMinutes(1);
            return await ChangeEndTime(e, now > minimumEnd ? now : minimumEnd, cancellationToken);
        }

        /// <summary>
        /// Moves the booking's end in the room's calendar and then in the store; refused with 409
        /// when a later end runs into another booking, 500 when Graph refuses the change.
        /// </summary>
        private async Task<ConnectorActionResponse> ChangeEndTime(EventDetail e, DateTime endTime, CancellationToken token)
        {
            // Events needs only the mailbox, plus a name for the conflict message, so a Room is
            // rebuilt from the stored event instead of being looked up.
            var room = new Room { Name = e.ResourceEmail, EmailAddress = e.ResourceEmail };
            try
            {
                // The stored end is passed so that Events checks only the added span for clashes,
                // and skips the check when the booking gets shorter. EndTime must be set.
                await new Events(_client).UpdateEventEndTime(room, e.SourceId, e.EndTime!.Value, endTime, token);
            }
            catch (ConflictBookingException ex)
            {
                return Failed(409, "Rejected due to clashing booking - " + ex.Message);
            }
            catch (ODataError ex)
            {
                return Failed(500, "Failed to change appointment end - " + ex.Error?.Message);
            }

            // The store changes only after Graph has accepted the new end.
            _eventDataStore.UpdateEvent(e.Uid, (ev) =>
            {
                ev.EndTime = endTime;
            });
            return new ConnectorActionResponse { Succeeded = true };
        }
    }
}
