/*
 * Drives the web API end to end through one WebApiHost shared by every test in the class, and
 * inspects the host's services and stores directly where a test needs to plant or check data. Each
 * test takes a bearer token through the password grant, sends manager, analytics, swagger or hub
 * requests, and asserts on status codes and JSON bodies. Data written by one test stays in the
 * shared host, so tests create their own users, groups and settings under distinct names. The
 * backup test starts its own hosts on a separate temporary root, and the analytics test swaps the
 * process-wide licence and restores it afterwards.
 */
using System.Net;
using System.Reflection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.WebAPI;
using Shared.Tests;

namespace WebAPI.Tests
{
    /// <summary>
    /// xUnit creates the WebApiHost fixture once and passes the same instance to each test's
    /// constructor, so the host's stores and tokens live across all tests in this class.
    /// </summary>
    public class WebApiTests : IClassFixture<WebApiHost>
    {
        readonly WebApiHost _host;

        public WebApiTests(WebApiHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Takes the access_token from the password-grant response for "remote"; without an
        /// argument it uses the shared host, and with one it logs in on that host instead, as the
        /// restore test needs. A failed grant has no access_token, so the cast gives null and the
        /// request then goes unauthenticated.
        /// </summary>
        async Task<string> AdminToken(WebApiHost host = null) => (string)(await (host ?? _host).PasswordToken("remote", "9999"))["access_token"];

        [Fact]
        public async Task PasswordGrantForFirstAdmin_ThenRefresh()
        {
            // The first login for this account must report require_password_change as true; its
            // refresh_token feeds the refresh grant below.
            var token = await _host.PasswordToken("remote", "9999");
            Assert.NotNull((string)token["access_token"]);
            Assert.True((bool)token["require_password_change"]);

            // A refresh grant must issue a new access token that differs from the first and still
            // opens the manager status endpoint.
            var refreshed = await _host.Token(("grant_type", "refresh_token"), ("refresh_token", (string)token["refresh_token"]));
            var access = (string)refreshed["access_token"];
            Assert.NotNull(access);
            Assert.NotEqual((string)token["access_token"], access);
            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Get, "/api/manager/status", access)).StatusCode);

            // A wrong password comes back as an error body carrying "invalid_grant", not as a
            // token.
            var wrong = await _host.PasswordToken("remote", "wrong-password");
            Assert.Equal("invalid_grant", (string)wrong["error"]);
        }

        [Fact]
        public async Task ManagerRead_NeedsToken()
        {
            var response = await _host.Send(HttpMethod.Get, "/api/manager/status", await AdminToken());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Checks only a lower bound on roomUsers.
            Assert.True((int)(await WebApiHost.Json(response))["data"]["roomUsers"] >= 2);

            // Both a missing token (null) and an unreadable one must give 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _host.Send(HttpMethod.Get, "/api/manager/status", null)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _host.Send(HttpMethod.Get, "/api/manager/status", "not-a-token")).StatusCode);
        }

        [Fact]
        public async Task Users_CreateReadUpdateDelete_AndRolePolicies()
        {
            var admin = await AdminToken();
            // The new user is created with the role "manager.user"; the response body carries its
            // id and a tempPassword used for the first login below.
            var created = await _host.Send(HttpMethod.Post, "/api/manager/users", admin, new
            {
                username = "viewer",
                email = "viewer@example.com",
                fullName = "Viewer",
                roles = new[] { "manager.user" },
                credentials = new { username = "viewer", email = "viewer@example.com" },
            });
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            var body = await WebApiHost.Json(created);
            var id = (string)body["id"];

            var read = await WebApiHost.Json(await _host.Send(HttpMethod.Get, $"/api/manager/users/{id}", admin));
            Assert.Equal("viewer", (string)read["data"]["username"]);
            // The role sent as "manager.user" is read back among the roles as "user".
            Assert.Contains("user", read["data"]["roles"].Values<string>());

            // The new user logs in with the temporary password: manager.user may read, not write.
            var viewer = (string)(await _host.PasswordToken("viewer", (string)body["tempPassword"]))["access_token"];
            Assert.NotNull(viewer);
            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Get, "/api/manager/users", viewer)).StatusCode);
            // The same token that may list users gets 403 when it tries to delete, so the role
            // gates writes separately from reads.
            Assert.Equal(HttpStatusCode.Forbidden, (await _host.Send(HttpMethod.Delete, $"/api/manager/users/{id}", viewer)).StatusCode);

            // The temporary password is replaced by the user's own one.
            Assert.Equal(HttpStatusCode.NoContent, (await _host.Send(HttpMethod.Post, "/api/manager/users/changePassword", viewer,
                new { currentPassword = (string)body["tempPassword"], newPassword = "viewer-password" })).StatusCode);
            var changed = await _host.PasswordToken("viewer", "viewer-password");
            Assert.NotNull((string)changed["access_token"]);
            // Assert.Null passes only when the key is absent, because a JSON null would be a
            // non-null JValue; after the change the flag is left out of the response.
            Assert.Null(changed["require_password_change"]);

            // The analytics-only default user has no manager role at all.
            var analytics = (string)(await _host.PasswordToken("reserva", "9999"))["access_token"];
            Assert.Equal(HttpStatusCode.Forbidden, (await _host.Send(HttpMethod.Get, "/api/manager/users", analytics)).StatusCode);

            // The update resends the whole user with only fullName changed and expects 204 with no
            // body.
            var updated = await _host.Send(HttpMethod.Put, $"/api/manager/users/{id}", admin, new
            {
                username = "viewer",
                email = "viewer@example.com",
                fullName = "Viewer Renamed",
                roles = new[] { "manager.user" },
                credentials = new { username = "viewer", email = "viewer@example.com" },
            });
            Assert.Equal(HttpStatusCode.NoContent, updated.StatusCode);
            read = await WebApiHost.Json(await _host.Send(HttpMethod.Get, $"/api/manager/users/{id}", admin));
            Assert.Equal("Viewer Renamed", (string)read["data"]["fullName"]);

            Assert.Equal(HttpStatusCode.NoContent, (await _host.Send(HttpMethod.Delete, $"/api/manager/users/{id}", admin)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await _host.Send(HttpMethod.Get, $"/api/manager/users/{id}", admin)).StatusCode);
            // Once the user is deleted, its password grant yields no access_token.
            Assert.Null((string)(await _host.PasswordToken("viewer", "viewer-password"))["access_token"]);
        }

        [Fact]
        public async Task EndpointUsersDelete_PassesOverTaggedUsersWithoutLogin()
        {
            // Written straight to the store, bypassing the API: a user with an auth tag and no
            // credentials, so the bulk delete below meets a user that cannot log in.
            _host.Services.GetRequiredService<Belrofen.Common.IUsersDataStore>().AddUser(new Belrofen.Model.User { SourceId = "tag-only", Email = "tag.only@example.test", FullName = "Tag Only", AuthTags = [new() { TagId = "04A1B2C3" }] });

            // The bulk delete needs confirm=CONFIRM in the query; the test expects OK even with
            // the tag-only user present.
            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Delete, "/api/manager/users/endpoint?confirm=CONFIRM", await AdminToken())).StatusCode);
        }

        [Fact]
        public async Task PasswordOfNewUser_GoesToTheServersGroupOnly()
        {
            var admin = await AdminToken();
            // Enabling notifications with a sender and mail server is the setup under which
            // creating a user sends the reset-password hub message awaited below.
            Assert.Equal(HttpStatusCode.Created, (await _host.Send(HttpMethod.Put, "/api/manager/notifications/settings", admin,
                new { enabled = true, sender = new { email = "rooms@example.test" }, mailServer = new { host = "127.0.0.1", port = 8025 } })).StatusCode);

            // The worker joins the servers group; any other client of the hub only listens.
            await using var worker = new HubConnectionBuilder().WithUrl(_host.Url + "/updates").Build();
            await using var listener = new HubConnectionBuilder().WithUrl(_host.Url + "/updates").Build();
            // Completed by the worker's handler with the password it receives; TrySetResult keeps
            // a second delivery from throwing.
            var mailed = new TaskCompletionSource<string>();
            var overheard = false;
            worker.On<string, object>("SendResetPasswordNotification", (password, _) => mailed.TrySetResult(password));
            listener.On<string, object>("SendResetPasswordNotification", (_, _) => overheard = true);
            await worker.StartAsync();
            await listener.StartAsync();
            // The join must finish before the user is created, or the message could go out before
            // the worker is in the group and never arrive.
            await worker.InvokeAsync("AddToGroup", "servers");

            var created = await _host.Send(HttpMethod.Post, "/api/manager/users", admin, new { username = "mailed", email = "mailed@example.com", roles = new[] { "manager.user" }, credentials = new { username = "mailed" } });
            // The password sent over the hub must equal the tempPassword in the create response;
            // WaitAsync fails the test after 10 seconds instead of hanging.
            Assert.Equal((string)(await WebApiHost.Json(created))["tempPassword"], await mailed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            // Gives a misdirected message time to reach the listener; without the pause the check
            // below could pass before any delivery.
            await Task.Delay(500);
            Assert.False(overheard);
        }

        [Fact]
        public async Task DeviceConfigure_LinksRoomListWithCredentialsNotFromTheMac()
        {
            var admin = await AdminToken();
            // The device is put straight into the store with a MAC address, so the configure call
            // below acts on a known device.
            _host.Services.GetRequiredService<Belrofen.Common.IDeviceDataStore>().Upsert(new Belrofen.Model.Device { Id = "PANEL-W", MacAddress = "00:11:22:33:44:55", Media = "InsideRoom/3.0/Dark" });
            // The response's data field is the new tag's id, passed below as roomListId.
            var tag = (string)(await WebApiHost.Json(await _host.Send(HttpMethod.Post, "/api/manager/tags", admin, new { name = "Configured" })))["data"];

            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Post, "/api/manager/devices/configure", admin, new { id = "PANEL-W", roomListId = tag })).StatusCode);

            // Configuring must leave exactly one hashed credential under the device id, and its
            // password must not verify against the device's MAC.
            var credentials = Assert.Single(_host.Services.GetRequiredService<Belrofen.Common.ICredentialsDataStore>().FindUserHashCredentials("PANEL-W"));
            Assert.False(Belrofen.Common.Encryption.CredentialsHelper.VerifyHashedPassword(credentials.PasswordHash, "00:11:22:33:44:55"));
        }

        [Fact]
        public async Task Groups_PagesStartAtOne()
        {
            var admin = await AdminToken();
            foreach (var name in new[] { "Paging A", "Paging B" })
            {
                Assert.Equal(HttpStatusCode.Created, (await _host.Send(HttpMethod.Post, "/api/manager/groups", admin, new { name, displayName = name })).StatusCode);
            }
            // The unpaged list gives the expected order, including groups added by other tests on
            // the shared host.
            var all = (await WebApiHost.Json(await _host.Send(HttpMethod.Get, "/api/manager/groups?asHierarchy=false", admin)))["data"]
                .Select(g => (string)g["id"]).ToList();

            // With one item per page, page p must return the (p-1)th group: page 1 gives the
            // first. Under zero-based paging, page 1 would give the second group and the last page
            // none, and Assert.Single would fail.
            for (var page = 1; page <= all.Count; page++)
            {
                var paged = (await WebApiHost.Json(await _host.Send(HttpMethod.Get, $"/api/manager/groups?asHierarchy=false&page={page}&itemsPerPage=1", admin)))["data"];
                Assert.Equal(all[page - 1], (string)Assert.Single(paged)["id"]);
            }
        }

        [Fact]
        public async Task ThemeSettingsWithMediaVersion_StoredThenResetAllRemovesThem()
        {
            var admin = await AdminToken();
            var created = await _host.Send(HttpMethod.Post, "/api/manager/themeSettings", admin, new { name = "Custom", mediaVersion = "3.0.0" });
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            // The 201 response's Location header points at the stored item, which is read back to
            // confirm mediaVersion was kept.
            var stored = await WebApiHost.Json(await _host.Send(HttpMethod.Get, created.Headers.Location.PathAndQuery, admin));
            Assert.Equal("3.0.0", (string)stored["data"]["mediaVersion"]);

            // Reset with all=true must return 204 and remove the custom theme from the list read
            // afterwards.
            Assert.Equal(HttpStatusCode.NoContent, (await _host.Send(HttpMethod.Post, "/api/manager/themeSettings/reset?all=true", admin)).StatusCode);

            var names = (await WebApiHost.Json(await _host.Send(HttpMethod.Get, "/api/manager/themeSettings", admin)))["data"].Select(t => (string)t["name"]);
            Assert.DoesNotContain("Custom", names);
        }

        [Fact]
        public async Task NotificationContactWithoutTypes_IsSaved()
        {
            var admin = await AdminToken();
            // A contact with an empty notificationTypes array must still be accepted and saved.
            var contacts = new[] { new { name = "Desk", email = "desk@example.test", notificationTypes = Array.Empty<string>() } };
            Assert.Equal(HttpStatusCode.Created, (await _host.Send(HttpMethod.Put, "/api/manager/notifications/settings", admin, new { enabled = true, contacts })).StatusCode);

            var stored = (await WebApiHost.Json(await _host.Send(HttpMethod.Get, "/api/manager/notifications/settings", admin)))["data"]["contacts"];
            // Assert.Single also requires the stored contacts to hold only the one contact just
            // sent.
            Assert.Equal("desk@example.test", (string)Assert.Single(stored)["email"]);
        }

        [Fact]
        public async Task BackupRestoredIntoFreshAppData_BringsUsersBack()
        {
            var admin = await AdminToken();
            var created = await _host.Send(HttpMethod.Post, "/api/manager/users", admin, new { username = "backedup", email = "backedup@example.com", roles = new[] { "user" }, credentials = new { username = "backedup" } });
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            // The backup endpoint returns a zip, read as raw bytes for the upload below.
            var backup = await _host.Send(HttpMethod.Get, "/api/manager/maintenance/backup", admin);
            var zip = await backup.Content.ReadAsByteArrayAsync();

            // A unique temporary root gives the restore hosts app data of their own, apart from
            // the shared host.
            var root = Path.Combine(Path.GetTempPath(), "webapi-restore-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The fresh host issues its own tokens, so AdminToken is called against it rather
                // than the shared host.
                using (var fresh = new WebApiHost(new(), root))
                {
                    // The zip is uploaded as multipart form data in a field named "file".
                    var request = new HttpRequestMessage(HttpMethod.Put, "/api/manager/maintenance/backup")
                    {
                        Content = new MultipartFormDataContent { { new ByteArrayContent(zip), "file", "backup.zip" } }
                    };
                    request.Headers.Authorization = new("Bearer", await AdminToken(fresh));
                    Assert.Equal(HttpStatusCode.OK, (await fresh.Http.SendAsync(request)).StatusCode);
                }
                // As after the restart the restore asks for.
                using var restarted = new WebApiHost(new(), root);
                var users = await WebApiHost.Json(await restarted.Send(HttpMethod.Get, "/api/manager/users", await AdminToken(restarted)));
                Assert.Contains("backedup", users["data"].Select(u => (string)u["username"]));
            }
            finally
            {
                // An IOException while removing the folder is ignored so cleanup cannot hide the
                // test's result.
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }

        [Fact]
        public async Task AnalyticsReads_UseTheStoreTheWorkerWrites()
        {
            var admin = await AdminToken();
            // LicenseFactory.Instance is process-wide; the previous value is kept and put back in
            // the finally block so later tests see the usual licensing.
            var licences = LicenseFactory.Instance;
            LicenseFactory.Instance = new TestLicence(LicenseProperty.RoomAnalytics);
            try
            {
                // As the worker's analytics monitor writes the store named "analytics" in the shared appsettings.json.
                using (var writer = new Belrofen.Reserva.Analytics.Analytics())
                {
                    // The writer opens the LiteDb file under the host's config folder in ReadWrite
                    // scope and must report success; the using block disposes it before the API
                    // reads.
                    Assert.True(writer.Initialise(DataStoreType.LiteDb, Belrofen.Reserva.Analytics.Analytics.Scope.ReadWrite, null, Path.Combine(_host.AppDataPath, "config", "analytics.db")));
                    writer.SetGroups(new[] { new AnalyticsGroup { Id = "group-1", Name = "Floor 1" } });
                }

                var groups = await _host.Send(HttpMethod.Get, "/api/analytics/rooms/groups", admin);
                Assert.Equal(HttpStatusCode.OK, groups.StatusCode);
                // The groups response is a top-level JSON array, so names are taken from its items
                // directly.
                Assert.Contains("Floor 1", (await WebApiHost.Json(groups)).Select(g => (string)g["name"]));

                // A start date with its own offset is read as that instant.
                var faults = await _host.Send(HttpMethod.Post, "/api/analytics/rooms/faults", admin, new { startDate = "2024-01-01T00:00:00+02:00" });
                Assert.Equal(HttpStatusCode.OK, faults.StatusCode);
            }
            finally
            {
                LicenseFactory.Instance = licences;
            }
        }

        [Fact]
        public async Task SwaggerDocumentsAndUpdatesHub_Answer()
        {
            // Sent with no token, so both swagger documents must be served without authentication.
            var manager = await WebApiHost.Json(await _host.Send(HttpMethod.Get, "/api/swagger/connection-manager-v1.0/swagger.json", null));
            Assert.NotNull(manager["paths"]["/api/manager/users"]);
            var analytics = await WebApiHost.Json(await _host.Send(HttpMethod.Get, "/api/swagger/room-analytics-v1.0/swagger.json", null));
            Assert.NotNull(analytics["paths"]["/api/analytics/rooms"]);

            // The SignalR negotiate call on the updates hub must answer OK with a connectionToken.
            var negotiate = await _host.Http.PostAsync("/updates/negotiate?negotiateVersion=1", null);
            Assert.Equal(HttpStatusCode.OK, negotiate.StatusCode);
            Assert.NotNull((string)(await WebApiHost.Json(negotiate))["connectionToken"]);
        }

        [Theory]
        [InlineData("http://*:5123", ":5123")]
        [InlineData("http://[::]:5124", ":5124")]
        public void TokenCheckAddress_KeepsPortOfWildcardUrl(string urls, string port)
        {
            // Only appDataPath and urls are set; the Startup built from them reads the listening
            // address from urls.
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["appDataPath"] = _host.AppDataPath,
                ["urls"] = urls,
            }).Build();
            var startup = new Startup(_host.Services.GetRequiredService<IWebHostEnvironment>(), config);

            // The private GetIdServerBaseUrl is reached by reflection; if it were renamed,
            // GetMethod would return null and Invoke would throw.
            var baseUrl = (string)typeof(Startup).GetMethod("GetIdServerBaseUrl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(startup, null);

            Assert.EndsWith(port, baseUrl);
        }
    }
}
