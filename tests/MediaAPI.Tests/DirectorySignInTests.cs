/*
 * Runs the media API host against a directory server process started from a shell script. It
 * checks that a directory account signs in, that a wrong password gets 401, and that linking a tag
 * both returns the user and stores it. DirectoryMediaApiFactory adds in-memory settings on top of
 * the base factory's host, so sign-in uses the Combined method against the local server on a
 * chosen port. The test picks a free port, starts the script and polls until the port accepts
 * connections. It swaps the static licence factory after the host starts and restores it in
 * finally.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Shared.Tests;

// The media API's hosts share the program's static configuration and the licence factory: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaAPI.Tests
{
    /// <summary>
    /// The media API's own host signing users in at the directory stand-in (stubs/Ldap/start.sh) on the given port.
    /// </summary>
    public class DirectoryMediaApiFactory(int port) : MediaApiFactory
    {
        /// <summary>
        /// Calls the base configuration first, so these in-memory keys are added after its sources
        /// and take precedence for any key both set.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            base.ConfigureWebHost(builder);
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["userAuthConfig:userAuthenticationMethod"] = "Combined",
                ["userAuthConfig:config:serverOrDomain"] = "127.0.0.1",
                ["userAuthConfig:config:port"] = port.ToString(),
                ["userAuthConfig:config:baseDn"] = "dc=example,dc=com",
            }));
        }
    }

    public class DirectorySignInTests
    {
        private static StringContent Body(object value) => MediaApiTests.Body(value);

        /// <summary>
        /// Reads the response's JSON and returns the one element of its data array; Single throws
        /// unless data holds exactly one element.
        /// </summary>
        private static async Task<JToken> User(HttpResponseMessage response) => (await MediaApiTests.Json(response))["data"].Single();

        [Fact]
        public async Task Directory_user_signs_in_and_links_a_tag()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped straight
            // away so the directory server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Walks up from the test output folder to the first ancestor that contains
            // stubs/Ldap/start.sh; if none has it, root ends up null and Path.Combine throws.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "Ldap", "start.sh"))) root = Path.GetDirectoryName(root);
            // A fresh folder for each run, named with a GUID, is passed to the script and deleted
            // in finally.
            var folder = Path.Combine(Path.GetTempPath(), "ldap-standin-" + Guid.NewGuid().ToString("N"));
            // Kept so that finally can put the process-wide licence factory back for later tests.
            var licences = LicenseFactory.Instance;
            // Passes the port and the folder to the script as arguments; finally kills the process
            // together with its children.
            using var slapd = Process.Start("bash", [Path.Combine(root, "stubs", "Ldap", "start.sh"), port.ToString(), folder]);
            try
            {
                // Polls up to 100 times, 100 ms apart (about ten seconds), until the port accepts
                // a TCP connection; if it never does, the test goes on and the sign-in calls fail.
                for (var i = 0; i < 100 && !await Listening(port); i++) await Task.Delay(100);
                using var app = new DirectoryMediaApiFactory(port);
                var panel = app.Panel("SN-DIR", "admin", "password");
                // After the host's start, which installs the licences of its licence folder (none).
                LicenseFactory.Instance = new TestLicence(LicenseProperty.ReservaApiV1FobPairing);

                // A correct password returns the user with the name and email taken from the
                // directory entry.
                var user = await User(await panel.PostAsync("/users/authenticate", Body(new { username = "ada", password = "ada-pass" })));
                Assert.Equal("Ada Lovelace", (string)user["name"]);
                Assert.Equal("ada@example.com", (string)user["email"]);
                Assert.Equal(HttpStatusCode.Unauthorized, (await panel.PostAsync("/users/authenticate", Body(new { username = "ada", password = "wrong" }))).StatusCode);

                // Linking sends the password again; the tag id goes in with a 0x prefix and comes
                // back without it.
                var linked = await User(await panel.PostAsync("/users/linkTag", Body(new { username = "ada", password = "ada-pass", tagId = "0x04A1B2C3" })));
                Assert.Equal("04A1B2C3", (string)linked["tags"].Single()["id"]);
                // Reads the user back through the host's own data store by a fixed id; it must
                // match the id returned by the linking call.
                var stored = app.Get<IUsersDataStore>().FindUser("6f1c2a9e-3b4d-4e5f-8a7b-1c2d3e4f5a6b");
                Assert.Equal("ada@example.com", stored?.Email);
                Assert.Equal((string)linked["id"], stored.Id);
            }
            finally
            {
                LicenseFactory.Instance = licences;
                // Kill(true) ends the whole process tree, and WaitForExit waits for it to end
                // before the folder is deleted.
                slapd.Kill(true);
                slapd.WaitForExit();
                // An IOException while deleting is ignored, so a folder that is still in use does
                // not fail the test.
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// Returns true once something accepts a TCP connection on the loopback port; a refused
        /// connection raises SocketException and returns false.
        /// </summary>
        private static async Task<bool> Listening(int port)
        {
            using var client = new TcpClient();
            try { await client.ConnectAsync(IPAddress.Loopback, port); return true; }
            catch (SocketException) { return false; }
        }
    }
}
