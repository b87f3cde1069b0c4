/*
 * Keeps a local event store in step with a room-booking SOAP service and carries out booking
 * actions against it. The constructor only stores its inputs. Initialise must then succeed before
 * any other public member except Test will run, because only it builds the SOAP client and sets
 * the initialised flag. Run starts one fetch per resource at once, waits for all of them, and
 * merges each room's events into the store, keeping the locally held Confirmed and BookedByReserva
 * flags. The booking actions find an event in the store by its local Uid, call the service with
 * the event's SourceId, and change the store only after the service reports success.
 */
using System.Collections.Concurrent;
using System.ServiceModel;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;
using Resource = Belrofen.Model.Resource;

namespace Belrofen.Reserva.Connectors.ResourceScheduler
{
    /// <summary>
    /// The base class's ConnectionData and the private _connectionData field both point to the same
    /// connection object passed to the constructor. Every remote call goes through RsApi with the
    /// cached Credentials.
    /// </summary>
    public class ResourceSchedulerConnector : ReservaConnectorBase, IConnector, IRoomApi
    {
        /// <summary>
        /// Holds the synchronised events, keyed by local Uid. It is read by the booking actions and
        /// written by Run, CreateBooking and the update methods.
        /// </summary>
        private readonly IEventDataStore _eventDataStore;
        private readonly ICredentialsDataStore _credentialsDataStore;
        /// <summary>
        /// Typed copy of the connection data, so the URL, timeout, trace flag and credential key
        /// can be read without a cast.
        /// </summary>
        private readonly ResourceSchedulerConnection _connectionData;
        /// <summary>
        /// Directory for the optional SOAP trace file. An empty value puts the file in the current
        /// directory.
        /// </summary>
        private readonly string _logPath;
        /// <summary>
        /// Set true only as the last step of Initialise, after every check has passed. Nothing sets
        /// it back to false.
        /// </summary>
        private bool _initialised;
        /// <summary>
        /// Cache filled on the first successful read of Credentials and reused after that.
        /// </summary>
        private RSCredentials? _credentials;
        

        /// <summary>
        /// Guid for the Resource Scheduler connection
        /// </summary>
        public Guid Guid => ResourceSchedulerDescriptor.guid;

        /// <summary>
        /// Connection ID
        /// </summary>
        public string ConnectionId => _connectionData.Id;

        /// <summary>
        /// Connection Name
        /// </summary>
        public string ConnectionName => _connectionData.Name;
        
        /// <summary>
        /// Null until Initialise creates it. All Events and Rooms helpers are built from this one
        /// client.
        /// </summary>
        private ResourceSchedulerServiceSoapClient? RsApi { get; set; }
        
        /// <summary>
        /// Loads the credentials lazily from the credentials store and caches them. A null result
        /// is not cached, so each read repeats the store lookup until it succeeds.
        /// </summary>
        private RSCredentials? Credentials
        {
            get
            {
                if (_credentials != null)
                {
                    return _credentials;
                }
                
                // The 'as' cast means a stored credential of any type other than UserCredentials
                // is treated as not found.
                var userCreds = _credentialsDataStore.GetCredentials(_connectionData.Credentials!) as UserCredentials;

                if (userCreds == null)
                {
                    return null;
                }

                // Copies only the username and password into the form that the SOAP helpers take.
                _credentials = new RSCredentials()
                {
                    Username = userCreds.Username,
                    Password = userCreds.Password
                };
                
                return _credentials;
            }
        }

        /// <summary>
        /// Create a new instance of the connector.
        /// </summary>
        /// <param name="connectionData">Connection data</param>
        /// <param name="eventDataStore">Event Data Store</param>
        /// <param name="credentialsDataStore">Credentials Data Store</param>
        /// <param name="logPath">Path to system's log directory</param>
        public ResourceSchedulerConnector(ResourceSchedulerConnection connectionData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore, string logPath = "")
        {
            // A null connectionData throws here, before any field is set. The two data stores are
            // not checked for null.
            ConnectionData = connectionData ?? throw new ArgumentNullException(nameof(connectionData));
            _eventDataStore = eventDataStore;
            _credentialsDataStore = credentialsDataStore;
            _connectionData = connectionData;
            _logPath = logPath;
            
            // Logs through the global Serilog logger, which is separate from the optional
            // per-connection trace logger set up in Initialise.
            Log.Information("ResourceScheduler connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
        }

        /// <summary>
        /// Initialise the connector.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task</returns>
        public Task Initialise(CancellationToken token = default)
        {
            Log.Information("Initialise ResourceScheduler connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
            
            // Cancellation is checked once, at the start. The steps after this run to the end
            // regardless of the token.
            token.ThrowIfCancellationRequested();

            // The URL is checked before credentials, so a bad URL is reported even when
            // credentials are also missing.
            if (!NetUtils.IsValidHttpUrl(_connectionData.Url))
            {
                throw new ArgumentException("ResourceSchedulerConnector - Invalid URL: " + _connectionData.Url, nameof(_connectionData.Url));
            }
            
            // The first read of Credentials does the store lookup. The reads below use the cached
            // object.
            if (Credentials == null)
            {
                throw new ArgumentException("Credentials not found for ResourceSchedulerConnector");
            }

            if (string.IsNullOrEmpty(Credentials.Username))
            {
                throw new ArgumentException("ResourceSchedulerConnector - Missing credential Username");
            }
            
            if (string.IsNullOrEmpty(Credentials.Password))
            {
                throw new ArgumentException("ResourceSchedulerConnector - Missing credential Password");
            }

            // Creates the client from the generated endpoint configuration, with its address
            // replaced by the configured URL.
            RsApi = new ResourceSchedulerServiceSoapClient(ResourceSchedulerServiceSoapClient.EndpointConfiguration.ResourceSchedulerServiceSoap, _connectionData.Url);
            // ServerTimeout limits how long each outgoing SOAP request may take to send.
            RsApi.Endpoint.Binding.SendTimeout = _connectionData.ServerTimeout;
            
            // Check for proxy and set it if necessary
            SetProxy();

            // Trace logging uses its own Serilog logger writing to a per-connection file, so SOAP
            // traffic stays out of the main log.
            if (_connectionData.EnableTraceLog)
            {
                var loggerConfig = new LoggerConfiguration();
                // For example, a connection with Id "abc" and an empty log path writes to
                // "rs-trace-abc.log" in the current directory.
                var tracefile = Path.Combine(_logPath ?? "", $"rs-trace-{_connectionData.Id}.log");
                
                // Files are not rolled over by time, each file is capped at 1 GiB, and at most 31
                // files are kept.
                loggerConfig.WriteTo.File(tracefile,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    rollingInterval: RollingInterval.Infinite, 
                    fileSizeLimitBytes: 1073741824, 
                    retainedFileCountLimit: 31);
                
                var inspector = new LoggingMessageInspector(loggerConfig.CreateLogger());
                var myEndpointBehavior = new LoggingEndpointBehaviour(inspector);
                // The inspector is added as an endpoint behaviour, so every request and reply on
                // this client passes through it.
                RsApi.Endpoint.EndpointBehaviors.Add(myEndpointBehavior);
                
                Log.Information("Resource Scheduler SOAP client trace enabled, logging to: {File}", tracefile);
            }
            
            Log.Information("Resource Scheduler - Endpoint: {Url} (Proxy: {Proxy})", _connectionData.Url, ProxyInfo);
            Log.Information("Resource Scheduler - Username: {Username}", Credentials.Username);
            Log.Information("Resource Scheduler - SOAP client timeout: {Timeout}", _connectionData.ServerTimeout);

            // If any earlier step throws, this line is never reached, and every guarded method
            // keeps throwing NotInitialisedException.
            _initialised = true;

            // All the work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// A string describing the proxy setting, for logging
        /// </summary>
        public string ProxyInfo
        {
            get
            {
                // Reports a proxy only when the binding is a BasicHttpBinding with an explicit
                // ProxyAddress. Before Initialise, RsApi is null and the result is "No proxy".
                if (RsApi?.Endpoint.Binding is BasicHttpBinding { ProxyAddress: not null } binding)
                {
                    return $"Using proxy: {binding.ProxyAddress}";
                }
                else
                {
                    return "No proxy";
                }
            }
        }
        
        /// <summary>
        /// Applies a proxy for the service URL when one is found. Otherwise the binding keeps its
        /// default proxy behaviour.
        /// </summary>
        private void SetProxy()
        {
            if (RsApi?.Endpoint.Binding is BasicHttpBinding binding)
            {
                if (_connectionData.Url != null)
                {
                    Log.Information("Resource Scheduler checking proxy");
                    // The proxy is looked up for the specific service URL, so URLs that bypass the
                    // proxy get no explicit address.
                    var proxy = NetUtils.GetDefaultProxy(_connectionData.Url);
                    if (proxy is not null)
                    {
                        // The system default proxy is switched off so the binding uses the
                        // explicit ProxyAddress set on the next line.
                        binding.UseDefaultWebProxy = false;
                        binding.ProxyAddress = proxy;
                    }
                }
            }
        }

        /// <summary>
        /// Run the connector for the given resources, fetching their event data and populating
        /// the event store.
        /// </summary>
        /// <param name="resources">Resource ID list</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task</returns>
        /// <exception cref="NotInitialisedException"></exception>
        public async Task Run(IEnumerable<Resource> resources, CancellationToken token)
        {
            // Run needs the client and credentials that only Initialise sets up.
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }

            // One Events helper is shared by every per-resource task started below.
            var eventsApi = new Events(RsApi, Credentials);

            // Instead of fetching events in a loop, create a list of tasks for all resources,
            // and wait for all of them to complete before moving on.
            var tasks = new List<Task>();
            // Every resource's work starts at once with no limit on concurrency. A resource whose
            // fetch fails is handled inside its own task, so the others continue.
            foreach (var resource in resources)
            {
                tasks.Add(ProcessResource(eventsApi, resource, token));
            }

            // Wait for all tasks to complete
            await Task.WhenAll(tasks);
        }
        
        /// <summary>
        /// Fetches and then merges for a single resource. A null fetch result, from a non-room
        /// resource or a failed fetch, skips the merge and leaves that resource's stored events
        /// unchanged.
        /// </summary>
        private async Task ProcessResource(Events eventsApi, Resource resource, CancellationToken token)
        {
            // Fetch the events for this resource from the RS API.
            var events = await FetchEventsForResource(eventsApi, resource, Start, End, token);

            // Now that events are fetched, merge them into the event store.
            if (events is not null)
            {
                UpdateEventStore(events, resource.Id, token);
            }
        }

        /// <summary>
        /// Returns the events within the given window for a Room, and null for any other resource
        /// type or on any fetch error.
        /// </summary>
        private async Task<IEnumerable<EventDetail>?> FetchEventsForResource(Events? eventsApi, Resource resource,
                                                                      DateTime start, DateTime end, CancellationToken token)
        {
            // This check is outside the try block, so cancellation throws to the caller instead of
            // being recorded as a sync error.
            token.ThrowIfCancellationRequested();
            IEnumerable<EventDetail>? events;

            if (resource is Room room)
            {
                try
                {
                    // ToList materialises the result once, so the count in the log and the later
                    // merge do not enumerate it again.
                    events = (await eventsApi!.ListEvents(room!, start, end)).ToList();
                    Log.Verbose("Found {Count} events for resource {Name}", events.Count(), resource.Name);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Error on fetching events for resource ID {Id}", resource.Id);

                    // Records the failure on this resource in the store, using the exception
                    // message, so the failure shows in the stored sync state.
                    _eventDataStore.SetEventSyncErrorState(new[] { resource.Id }, ex.Message);
        
                    // We can continue on and try to fetch the other rooms, as this is not a fatal error.
                    return null;
                }
            }
            else
            {
                return null;
            }
            
            return events;
        }

        /// <summary>
        /// Merges one resource's freshly fetched events into the store. The merge callback runs for
        /// each incoming event that matches an event already stored.
        /// </summary>
        private void UpdateEventStore(IEnumerable<EventDetail> events, string resourceId, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            
            try
            {
                // Confirmed and BookedByReserva exist only locally, so they are copied from the
                // stored event to the incoming one. Without this, every Run would clear
                // confirmations and the marker on bookings made here.
                _eventDataStore.MergeEvents(resourceId, events, (newev, oldev) =>
                {
                    newev.Confirmed = oldev.Confirmed;
                    newev.BookedByReserva = oldev.BookedByReserva;
                });
            }
            catch (Exception ex)
            {
                // A merge failure is logged and swallowed, so one resource cannot make Run fail
                // for all the others.
                Log.Warning(ex, "Error on updating event store for resource ID {Id}", resourceId);
            }
        }

        /// <summary>
        /// Get list of resources from the Resource Scheduler
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>List of resources</returns>
        /// <exception cref="NotInitialisedException"></exception>
        /// <exception cref="ConnectorActionUnauthorizedException"></exception>
        public async Task<IEnumerable<Resource>> GetResources(CancellationToken token = default)
        {
            // Test relies on this check. When the connector is not initialised, the exception
            // reaches Test's general catch and becomes a failed result.
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }

            try
            {
                var roomsApi = new Rooms(RsApi, Credentials);
                // The connection Id is passed along with the token when listing the rooms.
                return await roomsApi.ListRooms(_connectionData.Id, token);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // Any SOAP fault is reported as an authorisation failure. Other exceptions pass
                // through unchanged.
                throw new ConnectorActionUnauthorizedException(ex.Message);
            }
        }

        /// <summary>
        /// Get an event from the Resource Scheduler
        /// </summary>
        /// <param name="resource">Room resource</param>
        /// <param name="uid">Unique ID of Event</param>
        /// <returns>Event</returns>
        /// <exception cref="NotInitialisedException"></exception>
        public async Task<EventDetail?> GetEvent(Resource resource, string uid)
        {
            // Same guard as the other public methods, so the remote lookup below always has a
            // client.
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }
            
            var eventsApi = new Events(RsApi, Credentials);

            // The uid is the local store key. The service knows the event only by its SourceId.
            var ev = _eventDataStore.Get(uid);
            if (ev == null)
            {
                // An event missing from the store returns null without a remote call.
                return null;
            }

            return await eventsApi.GetEvent(resource.Id, ev.SourceId);
        }

        /// <summary>
        /// Test the connector, querying the API and reporting back on the result.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task with test result</returns>
        public async Task<ConnectionTestResult> Test(CancellationToken token = default)
        {
            // A concurrent queue is used because the parallel room tasks add messages at the same
            // time.
            var messages = new ConcurrentQueue<string>();
            // Only changed through Interlocked.Increment, because many room tasks finish
            // concurrently.
            var roomsSucceeded = 0;
            // Assigned only on the success path, which is the only path that reads it.
            int totalRooms;
            
            try
            {
                var resources = await GetResources(token);
                // Rooms are sorted by display name with an alphanumeric comparison, so the fetch
                // tasks start in that order. The "Fetched" messages are still queued in the order
                // the tasks finish.
                var rooms = resources.OfType<Room>().OrderBy(r => r.DisplayName, new AlphaNumericComparator(System.Globalization.CultureInfo.CurrentUICulture)).ToList();

                messages.Enqueue($"Found {rooms.Count} rooms");
                totalRooms = rooms.Count;

                // Groups are only counted. No events are fetched for them.
                var groups = resources.OfType<Group>().ToList();
                
                messages.Enqueue($"Found {groups.Count} groups");
                
                var eventsApi = new Events(RsApi, Credentials);
                
                // Instead of fetching events in a loop, create a list of tasks for all rooms,
                // and wait for all of them to complete before moving on.
                var tasks = new List<Task>();
                
                foreach (var room in rooms)
                {
                    // Declared inside the loop, so each task captures the room from its own
                    // iteration.
                    async Task FetchEvents()
                    {
                        // This is outside the try block, so cancellation escapes to the
                        // OperationCanceledException handler instead of being reported as a room
                        // error.
                        token.ThrowIfCancellationRequested();

                        try
                        {
                            var events = (await eventsApi.ListEvents(room, Start, End)).ToList();
                            messages.Enqueue($"Fetched {events.Count} events from '{room.DisplayName}'");
                            
                            // Counts only rooms whose events were fetched without error.
                            Interlocked.Increment(ref roomsSucceeded);
                        }
                        catch (Exception ex)
                        {
                            // Adds the inner exception's message, because a SOAP transport error
                            // often carries its cause only there.
                            string exceptionMessage = ex.Message;
                            if (ex.InnerException != null)
                            {
                                exceptionMessage += " (Inner Exception: " + ex.InnerException.Message + ")";
                            }
                            messages.Enqueue($"Error fetching events from '{room.DisplayName}': {exceptionMessage}");
                        }
                    }
                    
                    tasks.Add(FetchEvents());
                }

                // Wait for all the tasks to complete.
                await Task.WhenAll(tasks);
            }
            catch (OperationCanceledException)
            {
                // Returns the messages gathered so far, with Success false.
                messages.Enqueue("Operation cancelled");
                
                return new ConnectionTestResult()
                {
                    Success = false,
                    Messages = messages.ToList()
                };
            }
            catch (AggregateException ex)
            {
                messages.Enqueue("Test Result Failed:");
                // Flatten the exception and iterate over the inner exceptions
                foreach (var innerException in ex.Flatten().InnerExceptions)
                {
                    messages.Enqueue(innerException.Message);
                }
                
                return new ConnectionTestResult()
                {
                    Success = false,
                    Messages = messages.ToList()
                };
            }
            catch (Exception ex)
            {
                // Handles every other failure, including NotInitialisedException and the fault
                // mapped by GetResources.
                messages.Enqueue("Test Result Failed: " + ex.Message);
                
                // If there's an inner exception, print its message too
                if (ex.InnerException != null)
                {
                    messages.Enqueue("Inner exception: " + ex.InnerException.Message);
                }
                
                return new ConnectionTestResult()
                {
                    Success = false,
                    Messages = messages.ToList()
                };
            }

            // Success stays true even when some rooms failed. For example, 3 fetches succeeding
            // out of 5 rooms gives "Test Complete: 3 succeeded out of 5" with Success true.
            messages.Enqueue($"Test Complete: {roomsSucceeded} succeeded out of {totalRooms}");
            
            return new ConnectionTestResult()
            {
                Success = true,
                Messages = messages.ToList()
            };
        }

        /// <summary>
        /// Create Booking on the Resource Scheduler.
        /// </summary>
        /// <param name="resource">Resource to book</param>
        /// <param name="request">Reservation request parameters</param>
        /// <returns>Task with reservation response</returns>
        /// <exception cref="NotInitialisedException">Connector not initialised</exception>
        public async Task<CreateBookingResponse> CreateBooking(Resource resource, CreateBookingRequest request, CancellationToken cancellationToken = default)
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }

            // Built before the type check, even though only the Room branch uses it.
            var eventsApi = new Events(RsApi, Credentials);

            // A resource that is not a Room skips to the 500 response at the end.
            if (resource is Room room)
            {
                EventDetail ev;
                try
                {
                    // A clash is returned as 409 and any other booking rejection as 400.
                    // Exceptions of any other type reach the caller.
                    ev = await eventsApi.CreateReservation(room, request.Time, request.Duration, request.Subject,  request.TimeZone, request.User, request.Invitees);
                }
                catch (ConflictBookingException ex)
                {
                    return new CreateBookingResponse()
                    {
                        Succeeded = false,
                        Code = 409, // 409 Conflict
                        Message = "Rejected due to clashing booking - " + ex.Message
                    };
                }
                catch (BookingException ex)
                {
                    return new CreateBookingResponse()
                    {
                        Succeeded = false,
                        Code = 400, // 400 Bad Request
                        Message = ex.Message
                    };
                }

                // A null result from the service also falls through to the 500 response.
                if (ev is not null)
                {
                    if (request.AutoConfirm)
                    {
                        // AutoConfirm stores the booking as already confirmed, so CancelBooking
                        // then needs cancelIfConfirmed and ConfirmBooking returns 400.
                        ev.Confirmed = true;
                    }
                    
                    // We need to set this flag so the connector can treat this event differently
                    // to ones already in the booking system.
                    ev.BookedByReserva = true;
                    
                    // Saved at once so the booking is visible before the next Run. When Run merges
                    // it later, the flags are kept because UpdateEventStore copies them across.
                    _eventDataStore.Upsert(ev);
                    
                    // Returns the local Uid, which the other booking actions use as their key.
                    return new CreateBookingResponse()
                    {
                        Succeeded = true,
                        Uid = ev.Uid,
                        RoomId = resource.Id
                    };
                }
            }

            return new CreateBookingResponse
            {
                Succeeded = false,
                Code = 500
            };
        }   

        /// <summary>
        /// Cancels a stored booking on the service, then removes it from the store. The token is
        /// not used.
        /// </summary>
        public async Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request, bool cancelIfConfirmed,
            CancellationToken cancellationToken = default)
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }

            var eventid = request.Uid;
            
            var e = _eventDataStore.Get(eventid);
            if (e == null)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 404,
                    Message = "Appointment not found"
                };
            }

            // A confirmed booking is protected unless the caller explicitly allows cancelling it.
            if (e.Confirmed && cancelIfConfirmed == false)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 400,
                    Message = "Appointment already confirmed."
                };
            }
            
            var eventsApi = new Events(RsApi, Credentials);
            
            // The store entry is removed only after the service reports success, so a failed call
            // leaves the local event in place.
            if (await eventsApi.CancelReservation(e.SourceId))
            {
                _eventDataStore.DeleteEvent(eventid);
                return new ConnectorActionResponse
                {
                    Succeeded = true
                };
            }
            else
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 500,
                    Message = "Failed to cancel appointment"
                };
            }
        }
        

        /// <summary>
        /// Marks a stored booking as confirmed. Only the local store changes, so the result is
        /// returned synchronously through Task.FromResult.
        /// </summary>
        public Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }
            
            var eventid = request.Uid;

            var e = _eventDataStore.Get(eventid);
            if (e == null)
            {
                return Task.FromResult(new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 404,
                    Message = "Appointment not found"
                });
            }

            // Confirming twice is rejected with 400 rather than treated as a success.
            if (e.Confirmed)
            {
                return Task.FromResult(new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 400,
                    Message = "Appointment already confirmed."
                });
            }

            // No confirm API call exists in RS SOAP, so just update the store.
            _eventDataStore.UpdateEvent(eventid, (ev) =>
            {
                ev.Confirmed = true;
            });

            return Task.FromResult(new ConnectorActionResponse
            {
                Succeeded = true
            });
        }

        /// <summary>
        /// Sets a booking's total length to request.Duration minutes, first on the service and then
        /// in the store.
        /// </summary>
        public async Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }
            
            var eventid = request.Uid;
            
            var e = _eventDataStore.Get(eventid);
            if (e == null)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 404,
                    Message = "Appointment not found"
                };
            }
            
            var eventsApi = new Events(RsApi, Credentials);
            
            // Duration is the new total length measured from the start, not an amount added on.
            if (await eventsApi.SetDuration(e.SourceId, request.Duration))
            {
                _eventDataStore.UpdateEvent(eventid, (ev) =>
                {
                    // The end time is recomputed from the stored start time. For example, a start
                    // of 10:00 with Duration 45 gives an end of 10:45. This requires the stored
                    // event to have a StartTime.
                    ev.EndTime = ev.StartTime!.Value.AddMinutes(request.Duration);
                });
            
                return new ConnectorActionResponse
                {
                    Succeeded = true
                };
            }
            else
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 500,
                    Message = "Failed to extend appointment"
                };
            }
        }

        /// <summary>
        /// Ends a booking immediately on the service, then cuts the stored end time to the present
        /// moment.
        /// </summary>
        public async Task<ConnectorActionResponse> EndBooking(EndBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("ResourceScheduler connector not initialised - " + ConnectionData?.Id);
            }
            
            var eventid = request.Uid;
            
            var e = _eventDataStore.Get(eventid);
            if (e == null)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 404,
                    Message = "Appointment not found"
                };
            }
            
            var eventsApi = new Events(RsApi, Credentials);
            
            if (await eventsApi.EndNow(e.SourceId))
            {
                _eventDataStore.UpdateEvent(eventid, (ev) =>
                {
                    // Uses this machine's UTC clock, not a time reported by the service.
                    ev.EndTime = DateTime.UtcNow;
                });
            
                return new ConnectorActionResponse
                {
                    Succeeded = true
                };
            }
            else
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 500,
                    Message = "Failed to end appointment"
                };
            }
        }

        /// <summary>
        /// Explicit interface implementation backed by the base ConnectionData. Setting it does not
        /// change _connectionData, which the other members read, so they keep using the connection
        /// given to the constructor.
        /// </summary>
        ConnectionBase IConnector.ConnectionData
        {
            get => ConnectionData;
            set => ConnectionData = value;
        }
    }
}
