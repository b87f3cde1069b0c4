/*
 * Drives UsersImportExport and DevicesImportExport against Fake proxies of the data store
 * interfaces. Handlers keyed by method name answer lookups, and the recorded calls show what was
 * saved. User import splits rows into new users and updates to users found by FindUser, and it
 * normalises tag ids; export writes one CSV row per user. Device import resolves a room-list tag
 * and a room name into ids. A short row, a misspelt header or an unknown room list makes the
 * import throw an exception naming the field or value, and no save call is made.
 */
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Common.ImportExport;
using Belrofen.Reserva.Model.RoomFacilities;

namespace ReservaCommon.Tests
{
    public class ImportExportTests
    {
        /// <summary>
        /// The exact header lines, used both to build the input and to compare export output.
        /// </summary>
        private const string UsersHeader = "id,email,full_name,tag,tag_type\n";
        private const string DevicesHeader = "serial,type,ip_address,mac_address,room_list,resource\n";

        [Fact]
        public async Task ImportUsersAddsNewUsersAndUpdatesKnownOnes()
        {
            var (users, fake) = Fake<IUsersDataStore>.Create();
            // FindUser's second argument is compared with the email, so only the second row counts
            // as an existing user; every other call gets null.
            fake.Handlers["FindUser"] = a => (string)a[1] == "known@example.com" ? new User { Id = "u-1" } : null;

            // The first row's tag "04 a1 b2" should be stored as 04A1B2, without spaces and in
            // upper case, and its empty tag_type should become MIFARE Classic.
            var result = await UsersImportExport.ImportUsers(new StringReader(UsersHeader +
                "s1,new@example.com,New User,04 a1 b2,\n" +
                "s2,known@example.com,Known User,,\n"), users);

            Assert.True(result.Success);
            Assert.Equal((1, 1), (result.Added, result.Updated));
            // Each save method is called once with its whole batch: one added user and one updated
            // user.
            var added = Assert.Single((IEnumerable<User>)fake.Calls.Single(c => c.Method == "AddUsers").Args[0]);
            Assert.Equal("New User", added.FullName);
            Assert.Equal("04A1B2", added.AuthTags.Single().TagId);
            Assert.Equal("MIFARE Classic", added.AuthTags.Single().TagTypeInternal);
            var updated = Assert.Single((IEnumerable<User>)fake.Calls.Single(c => c.Method == "UpdateUsers").Args[0]);
            Assert.Equal("u-1", updated.Id);
        }

        [Theory]
        [InlineData(UsersHeader + "s1,a@example.com\n", typeof(ImportUserException), "full_name")]
        [InlineData("id,mail,full_name,tag,tag_type\ns1,a@example.com,A,,\n", typeof(ImportUserInvalidHeaderException), "email")]
        public async Task ImportUsersNamesTheMissingFieldAndSavesNothing(string csv, Type exceptionType, string field)
        {
            var (users, fake) = Fake<IUsersDataStore>.Create();

            // ThrowsAnyAsync also accepts subclasses, so the header exception counts as an
            // ImportUserException; IsType then checks the exact type.
            var e = await Assert.ThrowsAnyAsync<ImportUserException>(() => UsersImportExport.ImportUsers(new StringReader(csv), users));

            Assert.IsType(exceptionType, e);
            Assert.Contains($"'{field}'", e.Message);
            // No save call is made, so a failed import leaves the store untouched.
            Assert.DoesNotContain(fake.Calls, c => c.Method is "AddUsers" or "UpdateUsers");
        }

        [Fact]
        public async Task ExportUsersWritesOneRowPerUser()
        {
            var (users, fake) = Fake<IUsersDataStore>.Create();
            // Returns one user with a tag, one with a null tag list and one with an empty list;
            // the last two both give empty tag columns.
            fake.Handlers["GetUsers"] = _ => new[]
            {
                new User { SourceId = "s1", Email = "a@example.com", FullName = "Ann", AuthTags = new List<UserTag> { new() { TagId = "04A1", TagType = "MIFARE Classic" } } },
                new User { SourceId = "s2", Email = "b@example.com", FullName = "Bob" },
                new User { SourceId = "s3", Email = "c@example.com", FullName = "Cy", AuthTags = new List<UserTag>() }
            };
            var writer = new StringWriter();

            await UsersImportExport.ExportUsers(writer, users);

            // Line endings are turned into \n, so the comparison does not depend on which newline
            // the export writes.
            Assert.Equal(UsersHeader + "s1,a@example.com,Ann,04A1,MIFARE Classic\ns2,b@example.com,Bob,,\ns3,c@example.com,Cy,,\n",
                writer.ToString().Replace("\r\n", "\n"));
        }

        [Fact]
        public async Task ImportDevicesFindsTheRoomAmongTheTaggedRooms()
        {
            var (devices, deviceFake) = Fake<IDeviceDataStore>.Create();
            // Only D2 is known, so D2 is updated and D1 is added.
            deviceFake.Handlers["GetDevice"] = a => (string)a[0] == "D2" ? new Device { Id = "D2", Type = "old" } : null;
            var (rooms, roomFake) = Fake<IRoomFacilitiesDataStore>.Create();
            // A room_list value of TAG:Floor2 is resolved through FindTagByName to tag t-9.
            roomFake.Handlers["FindTagByName"] = a => (string)a[0] == "Floor2" ? new Tag { Id = "t-9", Name = "Floor2" } : null;
            // GetRooms answers only when its fourth argument is the tag name; the resource column
            // "blue room" must still find Blue Room despite the case.
            roomFake.Handlers["GetRooms"] = a => (string)a[3] == "Floor2"
                ? new[] { new Room { Id = "r-1", Name = "Blue Room" } }
                : Array.Empty<Room>();

            var result = await DevicesImportExport.ImportDevices(new StringReader(DevicesHeader +
                "D1,panel,10.0.0.5,,TAG:Floor2,blue room\n" +
                "D2,kiosk,,,,\n"), devices, rooms);

            Assert.Equal((1, 1), (result.Added, result.Updated));
            // Upsert is called once per device with a single item, in row order.
            var upserts = deviceFake.Calls.Where(c => c.Method == "Upsert").Select(c => ((IEnumerable<Device>)c.Args[0]).Single()).ToList();
            Assert.Equal(("t-9", "r-1", "10.0.0.5"), (upserts[0].RoomListId, upserts[0].ResourceId, upserts[0].IpAddress));
            Assert.Equal(("D2", "kiosk"), (upserts[1].Id, upserts[1].Type));
        }

        [Theory]
        [InlineData(DevicesHeader + "D1,panel\n", typeof(ImportDevicesException), "ip_address")]
        [InlineData("serial,type,ip,mac_address,room_list,resource\nD1,panel,,,,\n", typeof(ImportDeviceInvalidHeaderException), "ip_address")]
        public async Task ImportDevicesNamesTheMissingFieldAndSavesNothing(string csv, Type exceptionType, string field)
        {
            var (devices, fake) = Fake<IDeviceDataStore>.Create();
            var (rooms, _) = Fake<IRoomFacilitiesDataStore>.Create();

            var e = await Assert.ThrowsAnyAsync<ImportDevicesException>(() => DevicesImportExport.ImportDevices(new StringReader(csv), devices, rooms));

            Assert.IsType(exceptionType, e);
            Assert.Contains($"'{field}'", e.Message);
            Assert.DoesNotContain(fake.Calls, c => c.Method == "Upsert");
        }

        [Fact]
        public async Task ImportDevicesRefusesAnUnknownRoomList()
        {
            var (devices, fake) = Fake<IDeviceDataStore>.Create();
            var (rooms, _) = Fake<IRoomFacilitiesDataStore>.Create();

            // GROUP:Nowhere names a room list that the empty room store cannot resolve, so the
            // message carries that value and nothing is saved.
            var e = await Assert.ThrowsAsync<ImportDevicesException>(() => DevicesImportExport.ImportDevices(
                new StringReader(DevicesHeader + "D1,panel,,,GROUP:Nowhere,\n"), devices, rooms));

            Assert.Contains("GROUP:Nowhere", e.Message);
            Assert.DoesNotContain(fake.Calls, c => c.Method == "Upsert");
        }
    }
}
