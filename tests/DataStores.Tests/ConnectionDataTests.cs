/*
 * Tests of the connection store on a temporary LiteDB file: adding, reading, updating and deleting
 * connections, per-connection sync state, opening the file read-only, and how a connection whose
 * connector type cannot be loaded reads back. TestConnection adds one property to ConnectionBase,
 * so the tests can see that fields of a subclass survive the round trip.
 */
using System;
using System.Linq;
using Belrofen.Connection.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using LiteDB;

namespace DataStores.Tests
{
    public class TestConnection : ConnectionBase
    {
        public string Server { get; set; }
    }

    public class ConnectionDataTests
    {
        [Fact]
        public void ConnectionsRoundTripWithSyncState()
        {
            using var tmp = new TempDb();
            var cfg = new DataStore { DataStoreType = DataStoreType.LiteDb, DataStoreName = tmp.File("connections.db") };
            // The second argument false opens the store writable; the read-only instance below
            // passes true on the same file.
            var store = new ConnectionData(cfg, false);

            // With no Id set, AddConnection generates one and returns it.
            var id = store.AddConnection(new TestConnection { Name = "a", Server = "srv", Enabled = true });
            store.AddConnection(new TestConnection { Name = "b", Enabled = false });
            Assert.False(string.IsNullOrEmpty(id));
            // Reusing an existing id throws rather than overwriting the stored connection.
            Assert.Throws<ConnectionExistsException>(() => store.AddConnection(new TestConnection { Id = id }));

            // Read back as the stored subclass, with its own fields filled in.
            var read = Assert.IsType<TestConnection>(store.GetConnection(id));
            Assert.Equal("srv", read.Server);
            Assert.True(read.Enabled);
            Assert.Null(store.GetConnection("missing"));
            Assert.Equal(2, store.GetConnections().Count());
            // GetConnections returns disabled connections too, while Count skips them unless
            // includeDisabled is set: here 2 stored, 1 enabled.
            Assert.Equal(1, store.Count());
            Assert.Equal(2, store.Count(includeDisabled: true));

            read.Server = "srv2";
            store.UpdateConnection(read);
            Assert.Equal("srv2", ((TestConnection)store.GetConnection(id)).Server);
            Assert.Throws<ConnectionNotFoundException>(() => store.UpdateConnection(new TestConnection { Id = "missing" }));

            Assert.Null(store.GetSyncState(id));
            store.SetSyncState(new ConnectionSyncState { Id = id, LastError = "one" });
            // Sync state is keyed by connection id, so the second write replaces the first.
            store.SetSyncState(new ConnectionSyncState { Id = id, LastError = "two" });
            // State for an id with no connection is accepted, and CheckData later removes it while
            // keeping the state of real connections.
            store.SetSyncState(new ConnectionSyncState { Id = "orphan" });
            Assert.Equal("two", store.GetSyncState(id).LastError);
            store.CheckData();
            Assert.Null(store.GetSyncState("orphan"));
            Assert.NotNull(store.GetSyncState(id));

            // The media API opens the same file read-only.
            var readOnly = new ConnectionData(cfg, true);
            Assert.Equal(2, readOnly.GetConnections().Count());
            // A write through the read-only instance throws instead of changing the file.
            Assert.Throws<ConnectionDataStoreException>(() => readOnly.AddConnection(new TestConnection()));

            store.DeleteConnection(id);
            Assert.Null(store.GetConnection(id));
            Assert.Throws<ConnectionNotFoundException>(() => store.DeleteConnection(id));
        }

        [Fact]
        public void ConnectionOfUnloadedConnectorReadsAsPlainDisabledConnection()
        {
            using var tmp = new TempDb();
            var file = tmp.File("connections.db");
            var store = new ConnectionData(DataStoreType.LiteDb, file);
            // Connection=shared lets this LiteDatabase open the file alongside the store; the
            // using block closes it before the store reads.
            using (var db = new LiteDatabase($"filename={file};Connection=shared"))
            {
                // The raw document names a connection type in an assembly that is not loaded, as
                // after a connector is removed.
                db.GetCollection("connections").Insert(new BsonDocument
                {
                    ["_id"] = "gone", ["_type"] = "Gone.GoneConnection, GoneConnector", ["Name"] = "old", ["Enabled"] = true
                });
            }

            var read = store.GetConnection("gone");
            // Such a document reads back as a plain ConnectionBase, marked as not loaded and
            // forced to disabled although stored enabled. So GetConnections lists it and Count
            // gives 0.
            Assert.Equal(typeof(ConnectionBase), read.GetType());
            Assert.Equal("old", read.Name);
            Assert.False(read.ConnectorLoaded);
            Assert.False(read.Enabled);
            Assert.Single(store.GetConnections());
            Assert.Equal(0, store.Count());
        }
    }
}
