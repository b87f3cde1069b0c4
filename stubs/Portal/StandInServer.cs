// Stand-in for the portal's session check: answers GET /auth/validate for the PHPSESSID cookie of a known session
// with 200 and the signed-in user in X-Authenticated-User-Id/-Name/-Email (URL-encoded) and
// X-Authenticated-User-Permissions (URL-encoded JSON object, each granted permission set to "true"),
// and with 401 for any other session or none.
using System.Net;
using System.Text.Json;

namespace PortalStandIn
{
    /// <summary>
    /// A signed-in portal session and its user.
    /// </summary>
    public class PortalSession
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public List<string> Permissions { get; set; } = new();
    }

    public class StandInServer : IAsyncDisposable
    {
        private readonly Dictionary<string, PortalSession> _sessions;
        private WebApplication _app;

        private StandInServer(IEnumerable<PortalSession> sessions)
        {
            _sessions = sessions.ToDictionary(s => s.Id);
        }

        public int Port { get; private set; }

        /// <summary>
        /// The url the web API is given as tpsAuth:validateUrl.
        /// </summary>
        public string ValidateUrl => $"http://127.0.0.1:{Port}/auth/validate";

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 picks a free one).
        /// </summary>
        public static async Task<StandInServer> StartAsync(IEnumerable<PortalSession> sessions, int port = 0)
        {
            var server = new StandInServer(sessions);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = server._app = builder.Build();
            app.MapGet("/auth/validate", (HttpContext context) =>
            {
                var id = context.Request.Cookies["PHPSESSID"];
                if (id == null || !server._sessions.TryGetValue(id, out var session))
                {
                    return Results.Unauthorized();
                }
                var headers = context.Response.Headers;
                headers["X-Authenticated-User-Id"] = Uri.EscapeDataString(session.UserId);
                headers["X-Authenticated-User-Name"] = Uri.EscapeDataString(session.Name);
                headers["X-Authenticated-User-Email"] = Uri.EscapeDataString(session.Email);
                headers["X-Authenticated-User-Permissions"] = Uri.EscapeDataString(
                    JsonSerializer.Serialize(session.Permissions.ToDictionary(p => p, p => "true")));
                return Results.Ok();
            });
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
    }
}
