// Stand-in for Microsoft Graph (v1.0) and the Microsoft identity platform's token endpoint, over HTTPS: issues
// client-credentials tokens to the tenant's app and answers the room, free/busy and calendar routes that the
// Exchange Graph connector calls, from a Tenant's in-memory rooms and calendars.
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace GraphStandIn
{
    /// <summary>
    /// Answers the token route and the Graph routes from the Tenant's memory. Every /v1.0 route
    /// passes through RequireToken, which only checks that the bearer token was issued here and has
    /// not expired. It checks no app permissions, where Graph gives 403 to an app that lacks the
    /// permission a route needs.
    /// </summary>
    public class StandInServer : IAsyncDisposable
    {
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffff";

        private readonly Tenant _tenant;
        private WebApplication _app;

        private StandInServer(Tenant tenant)
        {
            _tenant = tenant;
        }

        public int Port { get; private set; }

        /// <summary>
        /// Serves both the sign-in authority (/{tenant}/oauth2/v2.0/token) and Graph (/v1.0/...).
        /// </summary>
        public string Url => $"https://127.0.0.1:{Port}/";

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 picks a free one) with the given server certificate.
        /// </summary>
        public static async Task<StandInServer> StartAsync(Tenant tenant, X509Certificate2 certificate, int port = 0)
        {
            var server = new StandInServer(tenant);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificate)));
            var app = builder.Build();
            app.MapPost("/{tenantId}/oauth2/v2.0/token", server.Token);
            var graph = app.MapGroup("/v1.0").AddEndpointFilter(server.RequireToken);
            graph.MapGet("/places/{type}", server.ListRooms);
            graph.MapPost("/users/{mailbox}/calendar/getSchedule", server.GetSchedule);
            graph.MapGet("/users/{mailbox}/calendar/calendarView", server.CalendarView);
            graph.MapPost("/users/{mailbox}/calendar/events", server.CreateEvent);
            graph.MapMethods("/users/{mailbox}/calendar/events/{id}", new[] { "PATCH" }, server.UpdateEvent);
            graph.MapDelete("/users/{mailbox}/calendar/events/{id}", server.DeleteEvent);
            server._app = app;
            await app.StartAsync();
            server.Port = new Uri(app.Urls.First()).Port;
            return server;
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

        private async Task<IResult> Token(string tenantId, HttpRequest request)
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "client_credentials")
            {
                return Results.Json(new { error = "unsupported_grant_type", error_description = "Only client_credentials is served" }, statusCode: 400);
            }
            var token = _tenant.IssueToken(tenantId, form["client_id"], form["client_secret"]);
            if (token == null)
            {
                return Results.Json(new { error = "invalid_client", error_description = "Invalid tenant, client id or client secret", error_codes = new[] { 7000215 } }, statusCode: 401);
            }
            var seconds = (int)_tenant.TokenLifetime.TotalSeconds;
            // The access token is a random hex string kept by the Tenant, where the identity
            // platform issues a JWT, and the scope field of the form is not read.
            return Results.Json(new { token_type = "Bearer", expires_in = seconds, ext_expires_in = seconds, access_token = token });
        }

        private async ValueTask<object> RequireToken(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        {
            var header = context.HttpContext.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..] : null;
            return _tenant.IsValidToken(token) ? await next(context) : Error(401, "InvalidAuthenticationToken", "Access token is empty or invalid.");
        }

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }, statusCode: status);

        /// <summary>
        /// One page of $top items from $skip, with a next link to the rest.
        /// </summary>
        private static JsonObject Page<T>(HttpRequest request, IReadOnlyList<T> items, int pageSize, Func<T, JsonNode> write)
        {
            var skip = int.TryParse(request.Query["$skip"], out var s) ? s : 0;
            var top = int.TryParse(request.Query["$top"], out var t) ? Math.Min(t, pageSize) : pageSize;
            var page = new JsonObject { ["value"] = new JsonArray(items.Skip(skip).Take(top).Select(write).ToArray()) };
            if (skip + top < items.Count)
            {
                var query = request.Query.Where(q => q.Key != "$skip" && q.Key != "$top")
                    .Select(q => $"{Uri.EscapeDataString(q.Key)}={Uri.EscapeDataString(q.Value.ToString())}")
                    .Append($"$top={top}").Append($"$skip={skip + top}");
                page["@odata.nextLink"] = $"{request.Scheme}://{request.Host}{request.Path}?{string.Join("&", query)}";
            }
            return page;
        }

        private IResult ListRooms(string type, HttpRequest request)
        {
            if (type != "microsoft.graph.room" && type != "graph.room")
            {
                return Error(400, "BadRequest", $"Place type '{type}' is not served by this stand-in");
            }
            return Results.Json(Page(request, _tenant.Rooms, _tenant.RoomPageSize, r => new JsonObject
            {
                ["id"] = r.Id,
                ["displayName"] = r.DisplayName,
                ["emailAddress"] = r.EmailAddress
            }));
        }

        private async Task<IResult> GetSchedule(string mailbox, HttpRequest request)
        {
            var body = await JsonNode.ParseAsync(request.Body) as JsonObject;
            var start = ReadTime(Get(body, "startTime"));
            var end = ReadTime(Get(body, "endTime"));
            if (start == null || end == null)
            {
                return Error(400, "ErrorInvalidParameter", "startTime and endTime are required");
            }
            var schedules = (Get(body, "schedules") as JsonArray ?? new JsonArray()).Select(n => (string)n).ToList();
            return Results.Json(new JsonObject
            {
                ["value"] = new JsonArray(schedules.Select(id =>
                {
                    var calendar = _tenant.Calendar(id);
                    return (JsonNode)(calendar == null
                        ? new JsonObject
                        {
                            ["scheduleId"] = id,
                            ["error"] = new JsonObject { ["message"] = $"The specified recipient {id} could not be found", ["responseCode"] = "ErrorMailRecipientNotFound" }
                        }
                        : new JsonObject
                        {
                            ["scheduleId"] = id,
                            ["scheduleItems"] = new JsonArray(_tenant.Between(calendar, start.Value, end.Value).Select(e => (JsonNode)new JsonObject
                            {
                                // Every item is reported as busy, where Graph gives each item its
                                // own free/busy status. The reply has no availabilityView or
                                // workingHours, both of which Graph includes, and the mailbox in
                                // the path and the availabilityViewInterval of the body are not
                                // read.
                                ["status"] = "busy",
                                ["subject"] = e.Subject,
                                ["start"] = WriteTime(e.StartUtc),
                                ["end"] = WriteTime(e.EndUtc)
                            }).ToArray())
                        });
                }).ToArray())
            });
        }

        private IResult CalendarView(string mailbox, HttpRequest request)
        {
            var calendar = _tenant.Calendar(mailbox);
            if (calendar == null)
            {
                return UnknownMailbox(mailbox);
            }
            if (!DateTime.TryParse(request.Query["startDateTime"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var start)
                || !DateTime.TryParse(request.Query["endDateTime"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var end))
            {
                return Error(400, "ErrorInvalidParameter", "startDateTime and endDateTime are required");
            }
            // Times are always written in UTC and a Prefer outlook.timezone header is not read,
            // where Graph returns start and end in the zone that header asks for.
            return Results.Json(Page(request, _tenant.Between(calendar, start, end), _tenant.EventPageSize, WriteEvent));
        }

        private async Task<IResult> CreateEvent(string mailbox, HttpRequest request)
        {
            var calendar = _tenant.Calendar(mailbox);
            if (calendar == null)
            {
                return UnknownMailbox(mailbox);
            }
            var room = _tenant.Rooms.First(r => string.Equals(r.EmailAddress, mailbox, StringComparison.OrdinalIgnoreCase));
            var ev = new StandInEvent { OrganizerName = room.DisplayName, OrganizerAddress = room.EmailAddress };
            var error = ReadEvent(await JsonNode.ParseAsync(request.Body) as JsonObject, ev);
            if (error == null && (ev.StartUtc == default || ev.EndUtc == default))
            {
                error = "start and end are required";
            }
            if (error != null)
            {
                return Error(400, "ErrorInvalidRequest", error);
            }
            lock (calendar)
            {
                calendar.Add(ev);
            }
            return Results.Json(WriteEvent(ev), statusCode: 201);
        }

        private async Task<IResult> UpdateEvent(string mailbox, string id, HttpRequest request)
        {
            var ev = Find(mailbox, id);
            if (ev == null)
            {
                return Error(404, "ErrorItemNotFound", "The specified object was not found in the store.");
            }
            var changed = new StandInEvent { StartUtc = ev.StartUtc, EndUtc = ev.EndUtc };
            var error = ReadEvent(await JsonNode.ParseAsync(request.Body) as JsonObject, changed);
            if (error != null)
            {
                return Error(400, "ErrorInvalidRequest", error);
            }
            // Only start, end and subject of a PATCH are kept: body, location, organizer and
            // attendees are read into the copy and then dropped, where Graph updates each property
            // the request sets.
            ev.StartUtc = changed.StartUtc;
            ev.EndUtc = changed.EndUtc;
            ev.Subject = changed.Subject ?? ev.Subject;
            return Results.Json(WriteEvent(ev));
        }

        private IResult DeleteEvent(string mailbox, string id)
        {
            var calendar = _tenant.Calendar(mailbox);
            var ev = Find(mailbox, id);
            if (ev == null)
            {
                return Error(404, "ErrorItemNotFound", "The specified object was not found in the store.");
            }
            lock (calendar)
            {
                calendar.Remove(ev);
            }
            return Results.NoContent();
        }

        private StandInEvent Find(string mailbox, string id)
        {
            var calendar = _tenant.Calendar(mailbox);
            if (calendar == null)
            {
                return null;
            }
            lock (calendar)
            {
                return calendar.FirstOrDefault(e => e.Id == id);
            }
        }

        private static IResult UnknownMailbox(string mailbox) =>
            Error(404, "ErrorInvalidUser", $"The requested user '{mailbox}' is invalid.");

        /// <summary>
        /// A property read case-insensitively.
        /// </summary>
        private static JsonNode Get(JsonObject o, string name) =>
            o?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        /// <summary>
        /// A dateTimeTimeZone as UTC: a value with an offset or "Z" is taken as it is, else it is
        /// read in its named zone (IANA or Windows id).
        /// </summary>
        private static DateTime? ReadTime(JsonNode node)
        {
            var text = (string)Get(node as JsonObject, "dateTime");
            if (text == null)
            {
                return null;
            }
            var value = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            var zone = (string)Get(node as JsonObject, "timeZone");
            var hasOffset = text.EndsWith("Z", StringComparison.OrdinalIgnoreCase) || text.LastIndexOfAny(new[] { '+', '-' }) > 10;
            if (hasOffset || string.IsNullOrEmpty(zone) || zone == "UTC")
            {
                return value.UtcDateTime;
            }
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(value.DateTime, DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById(zone));
        }

        private static JsonObject WriteTime(DateTime utc) => new()
        {
            ["dateTime"] = utc.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
            ["timeZone"] = "UTC"
        };

        private static JsonObject Recipient(string name, string address) => new()
        {
            ["emailAddress"] = new JsonObject { ["name"] = name, ["address"] = address }
        };

        /// <summary>
        /// Copies the properties the body sets onto ev; returns an error message for a time that
        /// cannot be read or an end not after the start.
        /// </summary>
        private static string ReadEvent(JsonObject body, StandInEvent ev)
        {
            try
            {
                ev.Subject = (string)Get(body, "subject") ?? ev.Subject;
                // The body content is stored and later returned as bodyPreview unchanged, where
                // Graph makes bodyPreview from the first 255 characters of the body as plain text.
                ev.BodyPreview = (string)Get(Get(body, "body") as JsonObject, "content") ?? ev.BodyPreview;
                ev.StartUtc = ReadTime(Get(body, "start")) ?? ev.StartUtc;
                ev.EndUtc = ReadTime(Get(body, "end")) ?? ev.EndUtc;
                ev.Location = (string)Get(Get(body, "location") as JsonObject, "displayName") ?? ev.Location;
                var organizer = Get(Get(body, "organizer") as JsonObject, "emailAddress") as JsonObject;
                if (organizer != null)
                {
                    ev.OrganizerName = (string)Get(organizer, "name");
                    ev.OrganizerAddress = (string)Get(organizer, "address");
                }
                if (Get(body, "attendees") is JsonArray attendees)
                {
                    ev.Attendees = attendees.OfType<JsonObject>().Select(a => new StandInAttendee
                    {
                        Name = (string)Get(Get(a, "emailAddress") as JsonObject, "name"),
                        Address = (string)Get(Get(a, "emailAddress") as JsonObject, "address"),
                        Type = (string)Get(a, "type") ?? "required"
                    }).ToList();
                }
            }
            catch (Exception ex) when (ex is FormatException or TimeZoneNotFoundException or InvalidOperationException)
            {
                return ex.Message;
            }
            return ev.StartUtc != default && ev.EndUtc != default && ev.EndUtc <= ev.StartUtc ? "The end must be after the start" : null;
        }

        /// <summary>
        /// isAllDay, isCancelled and sensitivity are fixed here, and originalStartTimeZone is
        /// always UTC, where Graph reports the zone the event was created in.
        /// </summary>
        private static JsonNode WriteEvent(StandInEvent e) => new JsonObject
        {
            ["id"] = e.Id,
            ["subject"] = e.Subject,
            ["bodyPreview"] = e.BodyPreview ?? "",
            ["start"] = WriteTime(e.StartUtc),
            ["end"] = WriteTime(e.EndUtc),
            ["originalStartTimeZone"] = "UTC",
            ["isAllDay"] = false,
            ["isCancelled"] = false,
            ["isOnlineMeeting"] = false,
            ["sensitivity"] = "normal",
            ["location"] = new JsonObject { ["displayName"] = e.Location },
            ["organizer"] = Recipient(e.OrganizerName, e.OrganizerAddress),
            ["attendees"] = new JsonArray(e.Attendees.Select(a =>
            {
                var attendee = Recipient(a.Name, a.Address);
                attendee["type"] = a.Type;
                return (JsonNode)attendee;
            }).ToArray())
        };
    }
}
