/*
 * Runs the media API's real host in-process and drives it over HTTP as panels and admin users
 * would. Test data goes straight into the host's own data stores through Get. One MediaApiFactory
 * is shared by every test in the class, so data accumulates across tests, and each test keeps to
 * its own serials, group ids and room ids. Panel builds clients that carry the player headers and,
 * optionally, Basic credentials. Some steps poll because device changes are only written with a
 * delayed flush.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Common.Licensing;
using Belrofen.Connection.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Connectors.DemoConnector;
using Belrofen.Reserva.MediaAPI;
using Belrofen.Reserva.MediaAPI.Services;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Shared.Tests;

namespace MediaAPI.Tests
{
    /// <summary>
    /// The media API's own host (Program.Main) in-process on a test server, with its shipped
    /// appsettings.json and a temporary app data folder.
    /// </summary>
    public class MediaApiFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// A fresh folder for each factory, holding app data, logs and licences; Dispose removes
        /// it.
        /// </summary>
        public string AppData { get; } = Path.Combine(Path.GetTempPath(), "mediaapi-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The host is only built on the first CreateClient or Services access, so setting the
        /// variables here is early enough. The variables are process-wide.
        /// </summary>
        public MediaApiFactory()
        {
            // Program.Main reads the app data and log folders from these before the host is built.
            Environment.SetEnvironmentVariable("APP_DATA_PATH", AppData);
            // Logs go to the same folder, so deleting AppData also removes them.
            Environment.SetEnvironmentVariable("LOG_PATH", AppData);
            // ThemesService reads media_registration/ beside the entry assembly (the test host here).
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "media_registration"));
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // The host environment and the "environment" config key are both set to Production.
            // The licence path is moved under AppData so licence files stay in the temp folder.
            builder.UseEnvironment("Production");
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["environment"] = "Production",
                ["licenceConfig:licencePath"] = Path.Combine(AppData, "licences"),
            }));
        }

        /// <summary>
        /// Resolves from the running host's root services. The tests rely on these being the same
        /// stores that requests read.
        /// </summary>
        public T Get<T>() => Services.GetRequiredService<T>();

        /// <summary>
        /// Every request carries the serial, the current media "InsideRoom/3.0/Dark", a UTC
        /// timezone and a loopback IP.
        /// </summary>
        public HttpClient Panel(string serial, string user = null, string password = null, bool deviceAuth = false)
        {
            var client = CreateClient();
            client.DefaultRequestHeaders.Add("x-player-serial-number", serial);
            client.DefaultRequestHeaders.Add("x-player-current-media", "InsideRoom/3.0/Dark");
            client.DefaultRequestHeaders.Add("x-player-timezone", "UTC");
            client.DefaultRequestHeaders.Add("x-player-ip-address", "127.0.0.1");
            if (deviceAuth)
            {
                // With this capability the panel's Basic credentials are its own serial and auth
                // hash; without it, an admin user's credentials are used.
                client.DefaultRequestHeaders.Add("x-player-capabilities", "{\"deviceAuth\":true}");
            }
            if (user != null)
            {
                // For example, "admin" and "password" give the header value "Basic
                // YWRtaW46cGFzc3dvcmQ=".
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
            }
            return client;
        }

        protected override void Dispose(bool disposing)
        {
            // The host is disposed first so it no longer holds the folder's files. A delete that
            // still fails with IOException is ignored.
            base.Dispose(disposing);
            try { Directory.Delete(AppData, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The fixture builds one host for all tests here, so the stores are never reset between tests.
    /// </summary>
    public class MediaApiTests : IClassFixture<MediaApiFactory>
    {
        private readonly MediaApiFactory _app;

        public MediaApiTests(MediaApiFactory app)
        {
            _app = app;
        }

        internal static async Task<JToken> Json(HttpResponseMessage response)
        {
            // Asserting the status first makes an error response fail clearly instead of as a JSON
            // parse error.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Property names are matched case-insensitively because responses use both "Data" and
        /// "resource" casings. The cast throws if the token is not an object.
        /// </summary>
        private static JToken Field(JToken token, string name) => ((JObject)token).GetValue(name, StringComparison.OrdinalIgnoreCase);

        internal static StringContent Body(object value) => new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

        /// <summary>Pairs a device as the web API's configure does: room list plus credentials hashed from a random secret.</summary>
        private void Configure(string serial, string roomListId)
        {
            // The device must already exist: GetDevice returns it for a registered or directly
            // upserted device. The password behind the hash is random and never known, so a panel
            // can only learn its AuthHash from /device/status.
            var device = _app.Get<IDeviceDataStore>().GetDevice(serial);
            device.RoomListId = roomListId;
            _app.Get<IDeviceDataStore>().Upsert(device);
            _app.Get<ICredentialsDataStore>().AddCredentials(new UserHashCredentials { Username = serial, PasswordHash = CredentialsHelper.HashPassword(Guid.NewGuid().ToString()) });
        }

        [Fact]
        public async Task Device_registers_then_reads_its_status_once_configured()
        {
            var panel = _app.Panel("SN-REG");
            // The registration is accepted at once, but the MAC is only written with the delayed
            // device flush.
            Assert.Equal(HttpStatusCode.OK, (await panel.PostAsync("/device/register", Body(new { macAddress = "00:11:22:33:44:55" }))).StatusCode);

            // Another request of the panel within the 30 s write delay must not drop the pending MAC.
            Assert.Equal(HttpStatusCode.Unauthorized, (await panel.GetAsync("/")).StatusCode);

            // Polls for up to 45 one-second steps, which covers the 30 s write delay with margin.
            var devices = _app.Get<IDeviceDataStore>();
            for (var i = 0; i < 45 && devices.GetDevice("SN-REG")?.MacAddress == null; i++)
            {
                await Task.Delay(1000);
            }
            Assert.Equal("00:11:22:33:44:55", devices.GetDevice("SN-REG")?.MacAddress);

            // Registered but not configured, the device may not read its status.
            Assert.Equal(HttpStatusCode.Unauthorized, (await panel.GetAsync("/device/status")).StatusCode);
            Configure("SN-REG", "list-1");

            // Once configured, the status holds the room list id and a non-empty AuthHash.
            var data = Field(await Json(await panel.GetAsync("/device/status")), "Data");
            var device = Field(data, "Device");
            Assert.Equal("list-1", (string)Field(device, "RoomListId"));
            Assert.False(string.IsNullOrEmpty((string)Field(device, "AuthHash")));
        }

        [Fact]
        public async Task Authenticated_device_reads_room_lists_and_room_events()
        {
            var rooms = _app.Get<IRoomFacilitiesDataStore>();
            var group = rooms.AddGroup(new Group { Id = "group-1", Name = "Floor 1" });
            var room = rooms.AddRoom(new Room { Id = "room-a", Name = "Room A", ParentGroup = group, Enabled = true });
            // The event starts five minutes from now and lasts an hour, so it is upcoming whenever
            // the test runs.
            _app.Get<IEventDataStore>().Upsert(new EventDetail
            {
                RoomId = room.Id,
                Subject = "Review",
                StartTime = DateTime.UtcNow.AddMinutes(5),
                EndTime = DateTime.UtcNow.AddMinutes(65)
            });
            // Upserting a device with a MAC stands in for the registration step that the previous
            // test waits for.
            _app.Get<IDeviceDataStore>().Upsert(new Device { Id = "SN-ROOM", MacAddress = "AA:BB:CC:DD:EE:FF" });
            Configure("SN-ROOM", group.Id);

            // A configured device without credentials still may not list rooms.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Panel("SN-ROOM").GetAsync("/")).StatusCode);

            // The status needs only the serial header. Its AuthHash then serves as the Basic
            // password together with the deviceAuth capability.
            var status = Field(Field(await Json(await _app.Panel("SN-ROOM").GetAsync("/device/status")), "Data"), "Device");
            var panel = _app.Panel("SN-ROOM", "SN-ROOM", (string)Field(status, "AuthHash"), deviceAuth: true);

            // The root path returns the room lists as a JSON array.
            Assert.IsType<JArray>(await Json(await panel.GetAsync("/")));

            // The room's connection is not loaded here: its events are still served.
            var events = await Json(await panel.GetAsync($"/{group.Id}?resourceId={room.Id}"));
            var resource = Field(events, "resource").First;
            Assert.Equal(room.Id, (string)Field(resource, "id"));
            Assert.Equal("Review", (string)Field(Field(resource, "event").First, "subject"));

            // The registered panel's room is written with the next device flush (30 s).
            var devices = _app.Get<IDeviceDataStore>();
            // The room the panel asked for is written only with the next flush, so this polls like
            // the registration test.
            for (var i = 0; i < 45 && devices.GetDevice("SN-ROOM")?.ResourceId == null; i++)
            {
                await Task.Delay(1000);
            }
            Assert.Equal(room.Id, devices.GetDevice("SN-ROOM")?.ResourceId);
        }

        [Fact]
        public async Task Room_list_and_booking_go_through_the_loaded_connector()
        {
            // LicenseFactory.Instance is static, so the previous instance is kept and restored in
            // finally for the other tests.
            var licences = LicenseFactory.Instance;
            LicenseFactory.Instance = new TestLicence(LicenseProperty.SIS);
            try
            {
                // The media API opens connections read-only; the web API writes them.
                var connections = new ConnectionData(new DataStore { DataStoreType = DataStoreType.LiteDb, DataStoreName = Path.Combine(_app.AppData, "config", "connections.db") }, false);
                // The file path is the connections database under the host's app data folder,
                // which the host opens read-only.
                var connectionId = connections.AddConnection(new DemoConnection { Name = "Demo", Enabled = true });
                var rooms = _app.Get<IRoomFacilitiesDataStore>();
                var group = rooms.AddGroup(new Group { Id = "group-2", Name = "Floor 2" });
                // The SourceId ties the room to one of the demo connector's rooms, so bookings for
                // it go through the connector.
                rooms.AddRoom(new Room { Id = "room-b", Name = "Room B", SourceId = DemoConnector.RoomPrefix + "1", ConnectionId = connectionId, ParentGroup = group, Enabled = true });
                var admin = _app.Panel("SN-BOOK", "admin", "password");

                // Other tests add their own lists, so this picks the one with id "group-2" instead
                // of assuming a single list.
                var list = (await Json(await admin.GetAsync("/"))).Single(l => (string)Field(l, "id") == "group-2");
                Assert.Equal("room-b", (string)Field(Field(Field(list, "settings"), "rooms").Single(), "id"));

                // Tomorrow at 10:00 UTC, for 30 minutes, so the booking is always in the future.
                var start = DateTime.UtcNow.Date.AddDays(1).AddHours(10);
                var booking = new { ResourceId = "room-b", Subject = "Stand-up", Time = start, Duration = 30 };
                Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("/group-2/create", Body(booking))).StatusCode);

                // Reading the room's events back shows the booking went through to the connector's
                // calendar.
                var events = Field(Field(await Json(await admin.GetAsync("/group-2?resourceId=room-b")), "resource").First, "event");
                Assert.Contains(events, e => (string)Field(e, "subject") == "Stand-up");
            }
            finally
            {
                LicenseFactory.Instance = licences;
            }
        }

        [Fact]
        public async Task Facilities_by_default_are_those_of_enabled_rooms()
        {
            var rooms = _app.Get<IRoomFacilitiesDataStore>();
            var licences = LicenseFactory.Instance;
            // The licence is swapped and restored as in the booking test, this time enabling
            // facility management.
            LicenseFactory.Instance = new TestLicence(LicenseProperty.FacilityManagementApp);
            try
            {
                rooms.AddRoom(new Room { Id = "room-on", Name = "On", Enabled = true });
                rooms.AddRoom(new Room { Id = "room-off", Name = "Off", Enabled = false });
                rooms.AddFacility(new RoomFacility { RoomId = "room-on", Type = RoomFacility.FacilityType.Screen });
                rooms.AddFacility(new RoomFacility { RoomId = "room-off", Type = RoomFacility.FacilityType.Lights });

                // With no filter, the facilities returned are those of enabled rooms only;
                // room-off's facility is left out.
                var facilities = Field(await Json(await _app.Panel("SN-FAC", "admin", "password").GetAsync("/facilities")), "Data");
                var roomIds = facilities.Select(f => (string)Field(f, "RoomId")).ToList();
                Assert.Contains("room-on", roomIds);
                Assert.DoesNotContain("room-off", roomIds);
            }
            finally
            {
                LicenseFactory.Instance = licences;
            }
        }

        [Fact]
        public void Read_only_room_leaves_the_shared_profile_bookable()
        {
            var profile = new MediaProfile { Name = "Default" };
            // Called statically with no host. Only the readOnly flag differs between the two
            // calls, and the profile itself is not changed.
            Assert.False(RoomFacilitiesService.GetLegacyRoomDisplaySettings(profile, readOnly: true).Create);
            Assert.True(RoomFacilitiesService.GetLegacyRoomDisplaySettings(profile).Create);
        }

        [Fact]
        public async Task Theme_registers_and_second_fetch_with_its_etag_is_not_modified()
        {
            var admin = _app.Panel("SN-THEME", "admin", "password");
            // The media name and version match the panel header, and the registered version "3.0"
            // is found below as semantic version 3.0.0.
            var media = new[] { new { name = "InsideRoom", version = "3.0", description = "Panel", themes = new[] { new { name = "Dark" } } } };
            Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("/theme/1.0/register", Body(media))).StatusCode);
            Assert.NotNull(_app.Get<IRoomFacilitiesDataStore>().FindMedia("InsideRoom", Semver.SemVersion.Parse("3.0.0")));

            using (var logo = new MemoryStream(Encoding.UTF8.GetBytes("<svg/>")))
            {
                // The logo is stored under the same key that LogoId points to, and the theme
                // response embeds it as base64.
                await _app.Get<IFileStore>().AddFile("$/logos/logo.svg", logo);
            }
            _app.Get<IRoomFacilitiesDataStore>().AddThemeSettings(new ThemeSettings { Name = "Default", IsDefault = true, SelectedTheme = "Dark", LogoId = "$/logos/logo.svg" });

            // The first segment is the room list id.
            var first = await admin.GetAsync("/list-1/theme/1.0/InsideRoom/3.0");
            var theme = await Json(first);
            Assert.Equal("Dark", (string)Field(Field(theme, "theme"), "name"));
            Assert.False(string.IsNullOrEmpty((string)Field(Field(Field(theme, "images"), "logo"), "base64_data")));

            var again = new HttpRequestMessage(HttpMethod.Get, "/list-1/theme/1.0/InsideRoom/3.0");
            // The first response's ETag is sent back unchanged; TryAddWithoutValidation passes its
            // quoted form through without parsing.
            again.Headers.TryAddWithoutValidation("If-None-Match", first.Headers.GetValues("ETag").First());
            Assert.Equal(HttpStatusCode.NotModified, (await admin.SendAsync(again)).StatusCode);
        }

        [Fact]
        public async Task User_authenticates_with_local_password()
        {
            // The user and their password hash are stored separately and linked only by username.
            _app.Get<IUsersDataStore>().AddUser(new User { Username = "jane", Email = "jane@example.com", FullName = "Jane Doe" });
            _app.Get<ICredentialsDataStore>().AddCredentials(new UserHashCredentials { Username = "jane", PasswordHash = CredentialsHelper.HashPassword("s3cret") });
            var panel = _app.Panel("SN-USER", "admin", "password");

            // The request itself is authorised as admin. The body's email and password are the
            // ones checked, and a match returns the user's details in Data.
            var data = Field(await Json(await panel.PostAsync("/users/authenticate", Body(new { email = "jane@example.com", password = "s3cret" }))), "Data");
            Assert.Equal("Jane Doe", (string)Field(data.First, "Name"));

            // A wrong password gives 401 rather than an empty result.
            Assert.Equal(HttpStatusCode.Unauthorized, (await panel.PostAsync("/users/authenticate", Body(new { email = "jane@example.com", password = "wrong" }))).StatusCode);
        }
    }
}
