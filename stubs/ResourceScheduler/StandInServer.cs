// Stand-in for a Resource Scheduler server's SOAP 1.1 web service (document/literal, HTTPS): answers the
// operations the Resource Scheduler connector calls, from a Scheduler's in-memory resources and reservations.
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using TimeZoneConverter;

namespace ResourceSchedulerStandIn
{
    public class StandInServer : IAsyncDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Rs = "http://PeopleCube.ResourceScheduler.WebService/2007/05";
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly Scheduler _scheduler;
        private readonly string _username;
        private readonly string _password;
        private WebApplication _app;

        private StandInServer(Scheduler scheduler, string username, string password)
        {
            _scheduler = scheduler;
            _username = username;
            _password = password;
        }

        public int Port { get; private set; }

        public string Url => $"https://127.0.0.1:{Port}/resourcescheduler.WebService/ResourceSchedulerService.asmx";

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 picks a free one) with the given server certificate.
        /// </summary>
        public static async Task<StandInServer> StartAsync(Scheduler scheduler, X509Certificate2 certificate, string username, string password, int port = 0)
        {
            var server = new StandInServer(scheduler, username, password);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificate)));
            server._app = builder.Build();
            server._app.MapPost("/{**path}", server.Handle);
            await server._app.StartAsync();
            server.Port = new Uri(server._app.Urls.First()).Port;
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

        private async Task Handle(HttpContext context)
        {
            XElement reply;
            try
            {
                var envelope = (await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted)).Root;
                var credentials = envelope.Element(Soap + "Header")?.Element(Rs + "RSCredentials");
                var operation = envelope.Element(Soap + "Body").Elements().First();
                if ((string)credentials?.Element(Rs + "Username") != _username || (string)credentials?.Element(Rs + "Password") != _password)
                {
                    reply = Fault("Client", "Invalid Resource Scheduler credentials");
                }
                else
                {
                    var name = operation.Name.LocalName;
                    var result = Dispatch(name, operation);
                    reply = result == null
                        ? Fault("Client", $"Operation {name} is not served by this stand-in")
                        : new XElement(Rs + (name + "Response"), result);
                }
            }
            catch (Exception ex) when (ex is XmlException or FormatException or ArgumentException or InvalidOperationException or NullReferenceException)
            {
                reply = Fault("Client", "Malformed request: " + ex.Message);
            }

            context.Response.StatusCode = reply.Name == Soap + "Fault" ? 500 : 200;
            context.Response.ContentType = "text/xml; charset=utf-8";
            var document = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", reply)));
            await context.Response.WriteAsync(document.ToString(SaveOptions.DisableFormatting));
        }

        private static XElement Fault(string code, string message) =>
            new(Soap + "Fault", new XElement("faultcode", "s:" + code), new XElement("faultstring", message));

        private XElement Dispatch(string operation, XElement body)
        {
            var resultName = operation + "Result";
            var request = body.Element(Rs + "request");
            var data = body.Element(Rs + "data");
            switch (operation)
            {
                case "GetResourceSummariesByDescription":
                    return new XElement(Rs + resultName, _scheduler.FindResources((string)request?.Element(Rs + "Description"))
                        .Select(r => new XElement(Rs + "ResourceSummaryData", Valid(),
                            new XElement(Rs + "Id", r.Id), Optional("Description", r.Description),
                            Optional("EmailAddress", r.EmailAddress), new XElement(Rs + "IsCombo", r.IsCombo))));

                case "GetReservationsByResource":
                    var start = DateTime.Parse((string)request.Element(Rs + "Start"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    var end = DateTime.Parse((string)request.Element(Rs + "End"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    return new XElement(Rs + resultName, _scheduler.ListByResource((int)request.Element(Rs + "ResourceId"), start, end)
                        .Select(r => Reservation("ReservationData", r)));

                case "GetReservation":
                    var id = (int)request.Element(Rs + "ReservationId");
                    var found = _scheduler.Get(id);
                    return found != null
                        ? Reservation(resultName, found)
                        : new XElement(Rs + resultName, Valid(new BrokenRule("Id", $"Reservation {id} does not exist", "ReservationExists")));

                case "GetNewReservation":
                    return Reservation(resultName, new StandInReservation { Start = "", TimeZoneId = "" });

                case "AssignResourceToReservation":
                    var toAssign = ReadReservation(data, new List<BrokenRule>());
                    return Reservation(resultName, toAssign, _scheduler.Assign(toAssign, (int)request.Element(Rs + "ResourceId")).ToArray());

                case "SubmitReservation":
                    var rules = new List<BrokenRule>();
                    var toSubmit = ReadReservation(data, rules);
                    if (rules.Count == 0)
                    {
                        rules = _scheduler.Submit(toSubmit);
                    }
                    return Reservation(resultName, toSubmit, rules.ToArray());

                case "DeleteReservation":
                    var toDelete = ReadReservation(data, new List<BrokenRule>());
                    var stored = _scheduler.Get(toDelete.Id);
                    return stored != null && _scheduler.Delete(toDelete.Id)
                        ? Reservation(resultName, stored)
                        : Reservation(resultName, toDelete, new BrokenRule("Id", $"Reservation {toDelete.Id} does not exist", "ReservationExists"));

                default:
                    return null;
            }
        }

        /// <summary>
        /// BaseData's own members, which come first in every data element; the rule lists are
        /// always sent, empty when valid.
        /// </summary>
        private static object[] Valid(params BrokenRule[] rules) => new object[]
        {
            new XElement(Rs + "IsValid", rules.Length == 0),
            new XElement(Rs + "BrokenBusinessRules", rules.Select(r => new XElement(Rs + "BrokenRuleData",
                new XElement(Rs + "Property", r.Property), new XElement(Rs + "Description", r.Description),
                new XElement(Rs + "RuleName", r.RuleName), new XElement(Rs + "RuleSeverity", "Error")))),
            new XElement(Rs + "AllChildBrokenBusinessRules")
        };

        private static XElement Optional(string name, string value) => value == null ? null : new XElement(Rs + name, value);

        /// <summary>
        /// The schedule is sent as its local start and duration (ticks), without an end.
        /// </summary>
        private static XElement Reservation(string name, StandInReservation r, params BrokenRule[] rules) =>
            new(Rs + name, Valid(rules),
                new XElement(Rs + "ReservationBaseData", Valid(),
                    new XElement(Rs + "Id", r.Id),
                    Optional("Description", r.Description),
                    Optional("Notes", r.Notes),
                    new XElement(Rs + "IsPrivate", r.IsPrivate),
                    Optional("CreatedForUserName", r.CreatedForUserName),
                    Optional("CreatedForUserEmail", r.CreatedForUserEmail),
                    Optional("BookingSource", r.BookingSource),
                    new XElement(Rs + "Attendees", r.Attendees.Select(a => new XElement(Rs + "ReservationAttendeeData", Valid(),
                        Optional("FullName", a.FullName), Optional("EmailAddress", a.EmailAddress))))),
                new XElement(Rs + "ScheduleData", Valid(),
                    new XElement(Rs + "Start", r.Start),
                    new XElement(Rs + "Duration", r.Duration),
                    new XElement(Rs + "TimeZoneId", r.TimeZoneId)),
                new XElement(Rs + "Resources", r.ResourceIds.Select(id => new XElement(Rs + "ReservationResourceData", Valid(),
                    new XElement(Rs + "ResourceId", id), new XElement(Rs + "IsCombo", false)))));

        /// <summary>
        /// Reads a reservation sent by the client; a start that cannot be placed in time is added
        /// to rules.
        /// </summary>
        private static StandInReservation ReadReservation(XElement data, List<BrokenRule> rules)
        {
            var rbd = data.Element(Rs + "ReservationBaseData");
            var sd = data.Element(Rs + "ScheduleData");
            var r = new StandInReservation
            {
                Id = (int?)rbd?.Element(Rs + "Id") ?? 0,
                Description = (string)rbd?.Element(Rs + "Description"),
                Notes = (string)rbd?.Element(Rs + "Notes"),
                IsPrivate = (bool?)rbd?.Element(Rs + "IsPrivate") ?? false,
                CreatedForUserName = (string)rbd?.Element(Rs + "CreatedForUserName"),
                CreatedForUserEmail = (string)rbd?.Element(Rs + "CreatedForUserEmail"),
                BookingSource = (string)rbd?.Element(Rs + "BookingSource"),
                Attendees = rbd?.Element(Rs + "Attendees")?.Elements(Rs + "ReservationAttendeeData")
                    .Select(a => new StandInAttendee { FullName = (string)a.Element(Rs + "FullName"), EmailAddress = (string)a.Element(Rs + "EmailAddress") })
                    .ToList() ?? new List<StandInAttendee>(),
                Start = (string)sd?.Element(Rs + "Start") ?? "",
                Duration = (long?)sd?.Element(Rs + "Duration") ?? 0,
                TimeZoneId = (string)sd?.Element(Rs + "TimeZoneId") ?? "",
                ResourceIds = data.Element(Rs + "Resources")?.Elements(Rs + "ReservationResourceData")
                    .Select(e => (int)e.Element(Rs + "ResourceId")).ToList() ?? new List<int>()
            };

            if (!DateTime.TryParseExact(r.Start, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var startLocal))
            {
                rules.Add(new BrokenRule("Start", $"Start '{r.Start}' is not a time ({TimeFormat})", "StartRequired"));
            }
            else if (!TZConvert.TryGetTimeZoneInfo(r.TimeZoneId, out var zone))
            {
                rules.Add(new BrokenRule("TimeZoneId", $"Unknown time zone '{r.TimeZoneId}'", "TimeZoneExists"));
            }
            else
            {
                r.StartUtc = TimeZoneInfo.ConvertTimeToUtc(startLocal, zone);
            }
            return r;
        }
    }
}
