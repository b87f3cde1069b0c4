/*
 * Runs the web API's real host through WebApplicationFactory on Kestrel, on a loopback port chosen
 * by briefly binding a TcpListener to port 0. The app data and log paths are set as environment
 * variables under a temporary root. Caller settings are layered over appsettings.json in
 * ConfigureWebHost, which reads Url and _settings while the server is being built; the constructor
 * therefore sets them before StartServer. Helpers post to /connect/token with the fixed client
 * credentials and send JSON requests with a bearer token. Dispose stops the host, disposes the
 * client, and deletes the root only when the host created it.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Belrofen.Reserva.WebAPI;

namespace WebAPI.Tests
{
    /// <summary>
    /// The web API's own host (Program.Main, Startup, appsettings.json) on Kestrel at 127.0.0.1 and a free port, with a
    /// temporary app data folder, so tokens are introspected over HTTP as in a real start.
    /// </summary>
    public sealed class WebApiHost : WebApplicationFactory<Program>
    {
        public const string ClientId = "webclient";
        public const string ClientSecret = "webclient-secret";
        public const string Scopes = "openid profile api.user manager.read manager.readwrite offline_access";

        readonly string _root;
        readonly bool _ownsRoot;

        public string Url { get; }

        public string AppDataPath => Path.Combine(_root, "data");

        public HttpClient Http { get; }

        readonly Dictionary<string, string> _settings;

        public WebApiHost() : this(new Dictionary<string, string>()) { }

        /// <param name="settings">further settings over appsettings.json, e.g. tpsAuth:validateUrl</param>
        /// <param name="root">a folder of the caller's, kept on dispose; by default a new one, removed on dispose</param>
        internal WebApiHost(Dictionary<string, string> settings, string root = null)
        {
            // Must be assigned before StartServer, because ConfigureWebHost reads it while the
            // server is built.
            _settings = settings;
            _ownsRoot = root == null;
            _root = root ?? Path.Combine(Path.GetTempPath(), "webapi-tests-" + Guid.NewGuid().ToString("N"));
            // Port 0 makes the OS pick a free port. The listener is stopped again so that Kestrel
            // can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";

            // Read by ProgramBase.Initialise before the host is built.
            Environment.SetEnvironmentVariable("APP_DATA_PATH", AppDataPath);
            // Logs sit under the same root as the data, so deleting the root removes both.
            Environment.SetEnvironmentVariable("LOG_PATH", Path.Combine(_root, "logs"));

            // Kestrel listens on a real socket, so the HttpClient below reaches the API over HTTP
            // at Url.
            UseKestrel(options => options.Listen(IPAddress.Loopback, port));
            StartServer();
            Http = new HttpClient { BaseAddress = new Uri(Url) };
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseEnvironment("Production");
            // The caller's settings are added last. Configuration sources added later win on the
            // same key, so they can also override urls or the licence path.
            builder.ConfigureAppConfiguration(config => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["urls"] = Url,
                ["licenceConfig:licencePath"] = Path.Combine(_root, "licences"),
            }).AddInMemoryCollection(_settings));
        }

        public async Task<JObject> Token(params (string Key, string Value)[] form)
        {
            var fields = new Dictionary<string, string> { ["client_id"] = ClientId, ["client_secret"] = ClientSecret };
            // Form entries overwrite the defaults by key, so a caller can replace client_id or
            // client_secret.
            foreach (var (key, value) in form)
            {
                fields[key] = value;
            }
            var response = await Http.PostAsync("/connect/token", new FormUrlEncodedContent(fields));
            // The body is parsed whatever the status code, so error responses come back as a
            // JObject too. A body that is not JSON makes Parse throw.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public Task<JObject> PasswordToken(string username, string password) =>
            Token(("grant_type", "password"), ("username", username), ("password", password), ("scope", Scopes));

        public async Task<HttpResponseMessage> Send(HttpMethod method, string path, string token, object body = null)
        {
            var request = new HttpRequestMessage(method, path);
            // With a null token, no Authorization header is sent and the request goes out
            // anonymous.
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            if (body != null)
            {
                // JObject.FromObject requires the body to serialise to a JSON object; arrays or
                // plain values are rejected.
                request.Content = new StringContent(JObject.FromObject(body).ToString(), System.Text.Encoding.UTF8, "application/json");
            }
            return await Http.SendAsync(request);
        }

        public static async Task<JToken> Json(HttpResponseMessage response) => JToken.Parse(await response.Content.ReadAsStringAsync());

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Http.Dispose();
                // A root passed in by the caller is left in place.
                if (_ownsRoot)
                {
                    // IOException is swallowed so that a file still held open does not fail the
                    // test's disposal.
                    try { Directory.Delete(_root, true); } catch (IOException) { }
                }
            }
        }
    }
}
