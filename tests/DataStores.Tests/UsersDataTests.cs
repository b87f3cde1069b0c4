/*
 * Tests of the users store: adding users with e-mail addresses unique regardless of case, finding
 * users by source id or e-mail without regard to case, counting and deleting, and batch add and
 * delete that fail as a whole and leave the file usable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Users.Data;

namespace DataStores.Tests
{
    public class UsersDataTests
    {
        [Fact]
        public void UsersAddFindCountDelete()
        {
            using var tmp = new TempDb();
            using var store = new UsersData(DataStoreType.LiteDb, tmp.File("users.db"));

            var tagged = store.AddUser(new User { SourceId = "src1", Email = "a@example.com", AuthTags = new List<UserTag> { new UserTag { TagId = "0A1B" } } });
            store.AddUser(new User { Email = "b@example.com" });
            // The duplicate check on e-mail ignores case.
            Assert.Throws<ItemExistsException>(() => store.AddUser(new User { Email = "B@example.com" }));

            // The first parameter of FindUser is the source id, matched without regard to case.
            Assert.Equal(tagged.Id, store.FindUser("SRC1").Id);
            Assert.Equal("b@example.com", store.FindUser(email: "B@EXAMPLE.COM").Email);
            Assert.Single(store.GetUser(tagged.Id).AuthTags);
            Assert.Equal(2, store.UsersCount());
            Assert.Equal(1, store.UsersCount(true));

            store.DeleteUser(tagged.Id);
            Assert.Null(store.FindUser("src1"));
            Assert.Equal(0, store.UsersCount(true));
        }

        [Fact]
        public void BatchesAcceptUsersWithoutSourceIdAndFailedDeleteLeavesStoreUsable()
        {
            using var tmp = new TempDb();
            var file = tmp.File("users.db");
            using var store = new UsersData(DataStoreType.LiteDb, file);

            store.AddUsers(new[] { new User { Email = "c@example.com" }, new User { Email = "d@example.com" } });
            // The batch clashes with itself; the later count of 2 shows that neither of its users
            // was kept.
            Assert.Throws<ItemExistsException>(() => store.AddUsers(new[] { new User { Email = "e@example.com" }, new User { Email = "E@example.com" } }));

            var c = store.FindUser(email: "c@example.com");
            // One missing id fails the whole delete, and c is still there afterwards.
            Assert.Throws<ItemNotFoundException>(() => store.DeleteUsers(new[] { c, new User { Id = "missing" } }));

            // The failed batch is undone and the file is not left locked.
            Assert.True(Task.Run(() =>
            {
                using var other = new UsersData(DataStoreType.LiteDb, file);
                return other.UsersCount();
            }).Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(2, store.UsersCount());
        }
    }
}
