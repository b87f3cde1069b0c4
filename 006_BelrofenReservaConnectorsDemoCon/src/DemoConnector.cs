/*
 * Serves a fixed set of five demo rooms and keeps their bookings in a JSON calendar file per
 * connection, reached only through DemoCalendar.Update so that each read, change and write happens
 * under that file's exclusive lock. Initialise must run first, because the room and booking calls
 * go through CheckInitialised. Run seeds the calendar with DayPlan meetings and copies its
 * bookings into the event store. CreateBooking, CancelBooking, ExtendBooking and EndBooking change
 * the calendar first and touch the store only after that change succeeded. A calendar booking and
 * its store copy are linked by SourceId, which the store event keeps.
 */
using Belrofen.Common;
using Belrofen.Common.Encryption;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;
using Resource = Belrofen.Model.Resource;

namespace Belrofen.Reserva.Connectors.DemoConnector
{
    /// <summary>
    /// A connector that talks to no server: it offers a fixed set of demo rooms, keeps their
    /// bookings in its own calendar file (see DemoCalendar), fills each room day in the query
    /// window with a few demo meetings, and books against that calendar.
    /// </summary>
    public class DemoConnector : ReservaConnectorBase, IConnector, IRoomApi
    {
        /// <summary>
        /// Demo room SourceIds are this prefix plus the room's number.
        /// </summary>
        public const string RoomPrefix = "demo-room-";

        /// <summary>
        /// The order fixes the room numbers: index i becomes RoomPrefix + (i + 1), so Boardroom is
        /// demo-room-1 and Huddle Space is demo-room-5; reordering moves existing calendar entries
        /// and FilledDays keys to other rooms.
        /// </summary>
        private static readonly string[] RoomNames = { "Boardroom", "Meeting Room 1", "Meeting Room 2", "Training Room", "Huddle Space" };

        /// <summary>
        /// The demo meetings of a day (UTC start hour, length in minutes, subject).
        /// </summary>
        private static readonly (int Hour, int Minutes, string Subject)[] DayPlan =
        {
            (9, 30, "Team stand-up"), (10, 60, "Client call"), (13, 90, "Project review"), (15, 45, "Planning")
        };

        private readonly IEventDataStore _eventDataStore;
        private readonly DemoConnection _connectionData;
        private readonly string _appDataPath;
        /// <summary>
        /// Set only by Initialise; until then the room and booking calls throw
        /// NotInitialisedException.
        /// </summary>
        private bool _initialised;

        public Guid Guid => DemoDescriptor.guid;

        public string ConnectionId => _connectionData.Id;

        public string ConnectionName => _connectionData.Name;

        /// <summary>
        /// With a null app data path the result is the relative path demo/&lt;id&gt;.json, which
        /// DemoCalendar.Update resolves against the current directory.
        /// </summary>
        private string CalendarPath => Path.Combine(_appDataPath ?? "", "demo", _connectionData.Id + ".json");

        public DemoConnector(DemoConnection connectionData, IEventDataStore eventDataStore, string appDataPath)
        {
            // The connection is stored both as the base's ConnectionData and as the typed field;
            // only a null connection is rejected, while the event store and app data path are
            // taken as given.
            ConnectionData = connectionData ?? throw new ArgumentNullException(nameof(connectionData));
            _connectionData = connectionData;
            _eventDataStore = eventDataStore;
            _appDataPath = appDataPath;

            Log.Information("Demo connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
        }

        /// <summary>
        /// Only sets the flag; cancellation is checked once, before that.
        /// </summary>
        public Task Initialise(CancellationToken token = default)
        {
            Log.Information("Initialise Demo connector instance - {Name} - {Id}", ConnectionData.Name, ConnectionData.Id);
            token.ThrowIfCancellationRequested();
            _initialised = true;
            return Task.CompletedTask;
        }

        private void CheckInitialised()
        {
            if (!_initialised)
            {
                throw new NotInitialisedException("Demo connector not initialised - " + ConnectionData?.Id);
            }
        }

        public Task<IEnumerable<Resource>> GetResources(CancellationToken token)
        {
            CheckInitialised();

            // Builds new Room objects on each call, setting only SourceId, ConnectionId and Name.
            IEnumerable<Resource> rooms = RoomNames.Select((name, i) => new Room
            {
                SourceId = RoomPrefix + (i + 1),
                ConnectionId = _connectionData.Id,
                Name = name
            }).ToList();
            return Task.FromResult(rooms);
        }

        /// <summary>
        /// Fills the window's new room days with demo meetings, then merges each room's calendar
        /// bookings into the event store, keeping the local Confirmed and BookedByReserva flags.
        /// </summary>
        public Task Run(IEnumerable<Resource> resources, CancellationToken token)
        {
            CheckInitialised();

            // Resources that are not Room are skipped, so they get neither demo meetings nor store
            // merges.
            var rooms = resources.OfType<Room>().ToList();
            // All seeding runs inside one locked update, so two programs running at once cannot
            // both add meetings for the same room day.
            var calendar = DemoCalendar.Update(CalendarPath, c =>
            {
                // Days before the window are never filled again, so their records can go.
                c.Events.RemoveAll(e => e.EndTime < Start);
                // Keys start with the fixed-width date, so ordinal order is date order; a key for
                // the window's first day is that date plus '/' and the room, so it compares
                // greater and is kept.
                c.FilledDays.RemoveWhere(d => string.CompareOrdinal(d, Start.ToString("yyyy-MM-dd")) < 0);
                for (var day = Start; day < End; day = day.AddDays(1))
                {
                    foreach (var room in rooms)
                    {
                        // HashSet.Add returns false for a key it already holds, so each room day
                        // is seeded at most once, even after its meetings are cancelled.
                        if (!c.FilledDays.Add(day.ToString("yyyy-MM-dd") + "/" + room.SourceId))
                        {
                            continue;
                        }
                        foreach (var p in DayPlan)
                        {
                            // The (13, 90) plan entry, for example, gives a meeting from 13:00 to
                            // 14:30 on that day.
                            var meeting = new EventDetail
                            {
                                SourceId = Guid.NewGuid().ToString("N"),
                                RoomId = room.SourceId,
                                Subject = p.Subject,
                                StartTime = day.AddHours(p.Hour),
                                EndTime = day.AddHours(p.Hour).AddMinutes(p.Minutes),
                                TimeZone = "UTC"
                            };
                            // A slot already booked through the room API keeps its booking.
                            if (!Clashes(c, meeting))
                            {
                                c.Events.Add(meeting);
                            }
                        }
                    }
                }
                // Returning the calendar itself hands the caller the state just written, which the
                // loop below reads without the lock.
                return c;
            });

            // The token is checked only here, once per room, not during the file update.
            foreach (var room in rooms)
            {
                token.ThrowIfCancellationRequested();
                // Keeps every booking that overlaps the window, including ones that start before
                // Start or run past End.
                var events = calendar.Events.Where(e => e.RoomId == room.SourceId && e.EndTime > Start && e.StartTime < End)
                    .Select(e => ToStoreEvent(room, e)).ToList();
                Log.Verbose("Found {Count} events for resource {Name}", events.Count, room.Name);

                // The events carry the store room id and Uid from ToStoreEvent; the flags are
                // copied from the stored version because CreateBooking sets them after the
                // calendar is written, and ConfirmBooking changes only the store.
                _eventDataStore.MergeEvents(room.Id, events, (newev, oldev) =>
                {
                    newev.Confirmed = oldev.Confirmed;
                    newev.BookedByReserva = oldev.BookedByReserva;
                });
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The store's copy of a calendar booking: Uid hashes the store room id with the booking id.
        /// </summary>
        private static EventDetail ToStoreEvent(Resource room, EventDetail booking)
        {
            // Changes the passed booking in place; callers use it only after DemoCalendar.Update
            // has written the file, so the file keeps the demo SourceId in RoomId while the store
            // gets the store room id.
            booking.RoomId = room.Id;
            booking.Uid = Crypto.Hash256(room.Id, booking.SourceId);
            return booking;
        }

        public async Task<ConnectionTestResult> Test(CancellationToken token = default)
        {
            // Goes through GetResources, so it throws before Initialise; whenever it returns, it
            // reports success, with one message for the count and one per room.
            var rooms = (await GetResources(token)).ToList();
            var messages = new List<string> { $"Found {rooms.Count} rooms" };
            messages.AddRange(rooms.Select(r => $"Found room '{r.DisplayName}'"));
            return new ConnectionTestResult
            {
                Success = true,
                Messages = messages
            };
        }

        public Task<CreateBookingResponse> CreateBooking(Resource resource, CreateBookingRequest request, CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            // Only Room resources whose SourceId has the demo prefix belong to this connector;
            // anything else, including a null SourceId, fails with 500.
            if (resource is not Room room || room.SourceId?.StartsWith(RoomPrefix) != true)
            {
                return Task.FromResult(new CreateBookingResponse
                {
                    Succeeded = false,
                    Code = 500
                });
            }

            // Built outside the lock with a fresh SourceId, so Clashes never mistakes an existing
            // booking for this one; Duration is in minutes, and the organiser takes the name of
            // the invitee whose email matches User (ignoring case), or no name if none matches.
            var booking = new EventDetail
            {
                SourceId = Guid.NewGuid().ToString("N"),
                RoomId = room.SourceId,
                Subject = request.Subject,
                StartTime = request.Time,
                EndTime = request.Time.AddMinutes(request.Duration),
                TimeZone = request.TimeZone,
                Invitees = request.Invitees,
                Organiser = string.IsNullOrEmpty(request.User) ? null : new NameEmail
                {
                    Email = request.User,
                    Name = request.Invitees?.FirstOrDefault(i => string.Equals(i.Email, request.User, StringComparison.OrdinalIgnoreCase))?.Name
                }
            };

            // The clash check and the insert share one locked update, so two requests for the same
            // slot cannot both succeed.
            var booked = DemoCalendar.Update(CalendarPath, c =>
            {
                if (Clashes(c, booking))
                {
                    return false;
                }
                c.Events.Add(booking);
                return true;
            });

            if (!booked)
            {
                return Task.FromResult(new CreateBookingResponse
                {
                    Succeeded = false,
                    Code = 409, // 409 Conflict
                    Message = "Rejected due to clashing booking"
                });
            }

            // Only a booking that was written to the calendar reaches the store, and AutoConfirm
            // decides whether it starts out confirmed.
            var ev = ToStoreEvent(room, booking);
            ev.Confirmed = request.AutoConfirm;
            // Lets the event store tell this booking apart from the calendar's own meetings.
            ev.BookedByReserva = true;
            _eventDataStore.Upsert(ev);

            return Task.FromResult(new CreateBookingResponse
            {
                Succeeded = true,
                Uid = ev.Uid,
                RoomId = resource.Id
            });
        }

        /// <summary>
        /// True when another booking of the same room overlaps the given one.
        /// </summary>
        private static bool Clashes(DemoCalendar calendar, EventDetail booking)
        {
            // The overlap is half-open: 9:00–9:30 and 9:30–10:00 do not clash, while 9:00–9:45 and
            // 9:30–10:00 do; equal SourceIds are skipped so that ChangeEndTime can check a booking
            // that is still in the list.
            return calendar.Events.Any(e => e.RoomId == booking.RoomId && e.SourceId != booking.SourceId
                && e.StartTime < booking.EndTime && e.EndTime > booking.StartTime);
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

        public Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request, bool cancelIfConfirmed,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            // The booking is found in the store by Uid, and the calendar is then reached through
            // the stored event's SourceId.
            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Task.FromResult(NotFound());
            }

            if (e.Confirmed && cancelIfConfirmed == false)
            {
                return Task.FromResult(new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 400,
                    Message = "Appointment already confirmed."
                });
            }

            // The store event is deleted only when the calendar held the booking; otherwise the
            // store keeps it and the call fails with 500.
            if (DemoCalendar.Update(CalendarPath, c => c.Events.RemoveAll(b => b.SourceId == e.SourceId) > 0))
            {
                _eventDataStore.DeleteEvent(request.Uid);
                return Task.FromResult(new ConnectorActionResponse { Succeeded = true });
            }

            return Task.FromResult(new ConnectorActionResponse
            {
                Succeeded = false,
                Code = 500,
                Message = "Failed to cancel appointment"
            });
        }

        public Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Task.FromResult(NotFound());
            }

            // A second confirm fails with 400 instead of succeeding again.
            if (e.Confirmed)
            {
                return Task.FromResult(new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 400,
                    Message = "Appointment already confirmed."
                });
            }

            // Confirmation is a local flag, so only the store changes.
            _eventDataStore.UpdateEvent(request.Uid, (ev) =>
            {
                ev.Confirmed = true;
            });

            return Task.FromResult(new ConnectorActionResponse { Succeeded = true });
        }

        /// <summary>
        /// request.Duration is the new length in minutes counted from the booking's start; an end
        /// that runs into the room's next booking is refused as a clash.
        /// </summary>
        public Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Task.FromResult(NotFound());
            }

            // StartTime comes from the store copy; for example, a 10:00 start with Duration 90
            // gives an 11:30 end, which is refused with 409 if the room's next booking starts at
            // 11:00, and a smaller Duration shortens the booking the same way.
            var endTime = e.StartTime!.Value.AddMinutes(request.Duration);
            return Task.FromResult(ChangeEndTime(request.Uid, e.SourceId, b => endTime, "Failed to extend appointment"));
        }

        /// <summary>
        /// Ends the booking now, but never less than one minute after its start; a booking that
        /// has already ended is left as it is.
        /// </summary>
        public Task<ConnectorActionResponse> EndBooking(EndBookingRequest request,
            CancellationToken cancellationToken = default)
        {
            CheckInitialised();

            var e = _eventDataStore.Get(request.Uid);
            if (e == null)
            {
                return Task.FromResult(NotFound());
            }

            var now = DateTime.UtcNow;
            // b is the calendar's booking. With a 10:00 start, now 10:20 gives 10:20 and now
            // 10:00:30 gives 10:01; a booking that ended at 9:50, with now 10:20, gives null,
            // which ChangeEndTime returns as 500 with this message and no change.
            return Task.FromResult(ChangeEndTime(request.Uid, e.SourceId, b => b.EndTime < now ? null
                : now > b.StartTime!.Value.AddMinutes(1) ? now : b.StartTime.Value.AddMinutes(1), "Failed to end appointment"));
        }

        /// <summary>
        /// Moves a booking's end to newEnd(booking) in the calendar and then in the store; refused
        /// with 409 when the new end runs into another booking, and 500 when the booking is not in
        /// the calendar or newEnd gives null.
        /// </summary>
        private ConnectorActionResponse ChangeEndTime(string uid, string sourceId, Func<EventDetail, DateTime?> newEnd, string failure)
        {
            // Captured by the lambda so that the end written to the calendar can also be written
            // to the store once the lock is released.
            DateTime? endTime = null;
            var code = DemoCalendar.Update(CalendarPath, c =>
            {
                var booking = c.Events.FirstOrDefault(b => b.SourceId == sourceId);
                endTime = booking == null ? null : newEnd(booking);
                if (endTime == null)
                {
                    return 500;
                }

                var oldEnd = booking.EndTime;
                booking.EndTime = endTime;
                if (Clashes(c, booking))
                {
                    // The old end is restored before Update writes the file, so a refused change
                    // leaves the calendar as it was.
                    booking.EndTime = oldEnd;
                    return 409;
                }
                return 200;
            });

            if (code == 409)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 409, // 409 Conflict
                    Message = "Rejected due to clashing booking"
                };
            }
            if (code == 500)
            {
                return new ConnectorActionResponse
                {
                    Succeeded = false,
                    Code = 500,
                    Message = failure
                };
            }

            // Reached only when the code is 200; the store gets the same end time that the
            // calendar now holds.
            _eventDataStore.UpdateEvent(uid, (ev) =>
            {
                ev.EndTime = endTime;
            });
            return new ConnectorActionResponse { Succeeded = true };
        }
    }
}
