// Stand-in for a Facilitor REST/JSON API: answers the routes the Facilitor connector (011) calls
// (reservablerooms, bookingrooms and reservations list/create/update/delete, each under the API url)
// from in-memory rooms and reservations, and refuses any request without the right X-FACILITOR-API-Key.
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FacilitorStandIn
{
    /// <summary>
    /// A reservable room; a combined room lists the ids of the rooms it takes up in Parts.
    /// </summary>
    public class StandInRoom
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<int> Parts { get; set; } = new();

        /// <summary>
        /// The physical rooms this room takes up: its parts, or itself.
        /// </summary>
        public IEnumerable<int> Physical => Parts.Count > 0 ? Parts : new[] { Id };
    }

    /// <summary>
    /// A reservation as the connector writes it: the "reservation" object of a POST or PUT.
    /// </summary>
    public class StandInReservation
    {
        [JsonPropertyName("id")] public int? Id { get; set; }
        [JsonPropertyName("from")] public DateTime? From { get; set; }
        [JsonPropertyName("to")] public DateTime? To { get; set; }
        [JsonPropertyName("description")] public string Description { get; set; }
        [JsonPropertyName("host")] public int? Host { get; set; }
        [JsonPropertyName("contact")] public int? Contact { get; set; }
        [JsonPropertyName("visitorscount")] public int? Visitorscount { get; set; }
        [JsonPropertyName("status")] public int? Status { get; set; }
        [JsonPropertyName("resroom")] public int? ResRoom { get; set; }

        public StandInReservation Copy() => (StandInReservation)MemberwiseClone();
    }

    public class StandInServer : IAsyncDisposable
    {
        private static readonly string[] StatusNames = { "", "Option", "Definitive", "Blocked", "Expired" };

        private readonly Dictionary<int, StandInRoom> _rooms;
        private readonly Dictionary<int, StandInReservation> _reservations = new();
        private readonly string _apiKey;
        private readonly int _maxPageSize;
        private int _lastId;
        private WebApplication _app;

        private StandInServer(IEnumerable<StandInRoom> rooms, string apiKey, int maxPageSize)
        {
            _rooms = rooms.ToDictionary(r => r.Id);
            _apiKey = apiKey;
            _maxPageSize = maxPageSize;
        }

        public int Port { get; private set; }

        /// <summary>
        /// The API url a Facilitor connection is given.
        /// </summary>
        public string Url => $"http://127.0.0.1:{Port}/api/";

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 picks a free one); list pages hold at most maxPageSize items.
        /// </summary>
        public static async Task<StandInServer> StartAsync(IEnumerable<StandInRoom> rooms, string apiKey, int maxPageSize = 100, int port = 0)
        {
            var server = new StandInServer(rooms, apiKey, maxPageSize);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = server._app = builder.Build();
            app.Use(async (context, next) =>
            {
                if (context.Request.Headers["X-FACILITOR-API-Key"] != server._apiKey)
                {
                    await Results.Json(Error("Invalid API key"), statusCode: 401).ExecuteAsync(context);
                    return;
                }
                await next(context);
            });
            app.MapGet("/api/reservablerooms.json", (HttpRequest q) =>
                server.Page(q, "reservablerooms", server._rooms.Values.Select(r => new { id = r.Id, name = r.Name })));
            app.MapGet("/api/bookingrooms.json", (HttpRequest q) =>
                server.Page(q, "bookingrooms", server._rooms.Values.Select(r => new { id = r.Id, physicalrooms = r.Physical.Select(p => new { id = p }) })));
            app.MapGet("/api/reservations.json", (HttpRequest q) => server.List(q));
            app.MapPost("/api/reservations.json", (ReservationBody body) => server.Save(null, body?.Reservation));
            app.MapPut("/api/reservations/{id:int}.json", (int id, ReservationBody body) => server.Save(id, body?.Reservation));
            app.MapDelete("/api/reservations/{id:int}.json", (int id) =>
            {
                lock (server._reservations)
                {
                    return server._reservations.Remove(id) ? Results.Ok() : Results.Json(Error("Reservation not found"), statusCode: 404);
                }
            });
            await app.StartAsync();
            server.Port = new Uri(app.Urls.First()).Port;
            return server;
        }

        public class ReservationBody
        {
            [JsonPropertyName("reservation")] public StandInReservation Reservation { get; set; }
        }

        /// <summary>
        /// Completes on Ctrl+C or SIGTERM.
        /// </summary>
        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        /// <summary>
        /// A copy of the reservation with this id, or null.
        /// </summary>
        public StandInReservation Get(int id)
        {
            lock (_reservations)
            {
                return _reservations.TryGetValue(id, out var r) ? r.Copy() : null;
            }
        }

        private static object Error(string message) => new { error = new { message } };

        /// <summary>
        /// One page of items as {"total_count", "limit", "offset", key: [...]}, read from the limit
        /// and offset query parameters.
        /// </summary>
        private IResult Page<T>(HttpRequest request, string key, IEnumerable<T> items)
        {
            var all = items.ToList();
            var limit = Math.Min(int.TryParse(request.Query["limit"], out var l) && l > 0 ? l : _maxPageSize, _maxPageSize);
            var offset = int.TryParse(request.Query["offset"], out var o) && o > 0 ? o : 0;
            return Results.Json(new Dictionary<string, object>
            {
                ["total_count"] = all.Count,
                ["limit"] = limit,
                ["offset"] = offset,
                [key] = all.Skip(offset).Take(limit)
            });
        }

        /// <summary>
        /// Reservations filtered by resroom (comma-separated ids), id, and start_from / end_to
        /// (reservations starting from the one and ending up to the other).
        /// </summary>
        private IResult List(HttpRequest request)
        {
            var query = request.Query;
            var rooms = ((string)query["resroom"])?.Split(',').Select(int.Parse).ToHashSet();
            int? id = int.TryParse(query["id"], out var i) ? i : null;
            DateTime? from = query.ContainsKey("start_from") ? DateTime.Parse(query["start_from"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : null;
            DateTime? to = query.ContainsKey("end_to") ? DateTime.Parse(query["end_to"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : null;
            lock (_reservations)
            {
                var found = _reservations.Values
                    .Where(r => (rooms == null || rooms.Contains(r.ResRoom.Value)) && (id == null || r.Id == id)
                        && (from == null || r.From >= from) && (to == null || r.To <= to))
                    .OrderBy(r => r.From).Select(Reply).ToList();
                return Page(request, "reservations", found);
            }
        }

        /// <summary>
        /// Creates a reservation (id null) or sets the given fields of an existing one; refused with
        /// 409 when it would overlap another reservation of a room sharing a physical room.
        /// </summary>
        private IResult Save(int? id, StandInReservation change)
        {
            if (change == null)
            {
                return Results.Json(Error("No reservation given"), statusCode: 400);
            }
            lock (_reservations)
            {
                StandInReservation r;
                if (id == null)
                {
                    r = new StandInReservation { Id = ++_lastId };
                }
                else if (!_reservations.TryGetValue(id.Value, out var stored))
                {
                    return Results.Json(Error("Reservation not found"), statusCode: 404);
                }
                else
                {
                    r = stored.Copy();
                }
                r.From = change.From?.ToUniversalTime() ?? r.From;
                r.To = change.To?.ToUniversalTime() ?? r.To;
                r.Description = change.Description ?? r.Description;
                r.Host = change.Host ?? r.Host;
                r.Contact = change.Contact ?? r.Contact;
                r.Visitorscount = change.Visitorscount ?? r.Visitorscount;
                r.Status = change.Status ?? r.Status;
                r.ResRoom = change.ResRoom ?? r.ResRoom;

                if (r.From == null || r.To == null || r.To <= r.From || r.ResRoom == null || !_rooms.ContainsKey(r.ResRoom.Value))
                {
                    return Results.Json(Error("A reservation needs a known resroom and from before to"), statusCode: 400);
                }
                var physical = _rooms[r.ResRoom.Value].Physical.ToList();
                if (_reservations.Values.Any(o => o.Id != r.Id && o.From < r.To && o.To > r.From
                    && _rooms[o.ResRoom.Value].Physical.Intersect(physical).Any()))
                {
                    return Results.Json(Error("The room is already reserved at that time"), statusCode: 409);
                }
                _reservations[r.Id.Value] = r;
                return Results.Json(new { reservation = Reply(r) });
            }
        }

        private object Reply(StandInReservation r) => new
        {
            id = r.Id,
            from = r.From,
            to = r.To,
            description = r.Description,
            host = r.Host == null ? null : new { id = r.Host },
            contact = r.Contact == null ? null : new { id = r.Contact },
            visitorscount = r.Visitorscount,
            status = r.Status == null ? null : new { id = r.Status, name = StatusNames.ElementAtOrDefault(r.Status.Value) },
            resroom = new { id = r.ResRoom, name = _rooms[r.ResRoom.Value].Name },
            reservation = r.Id
        };
    }
}
