/*
 * Persists connections and their sync states in two collections of one LiteDB database, held
 * either in a file or in a MemoryStream. Each public method takes the per-file lock from Lock,
 * opens a LiteDatabase through GetDatabase (read-only for reads), does its work and disposes it,
 * wrapping LiteException in ConnectionDataStoreException. The file constructor runs InitDatabase
 * to stamp the schema version once per path per process. Reads return null or an empty list while
 * the file does not exist. Sync states share their connection's id, so DeleteConnection removes
 * both and CheckData deletes the states left without a connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belrofen.Common;
using Belrofen.Model;
using LiteDB;
using Serilog;

namespace Belrofen.Connection.Data
{
    /// <summary>
    /// LiteDB-backed store. Every operation opens a short-lived LiteDatabase under a lock shared by
    /// all instances that use the same file. Connections are subclasses from connector plug-ins, so
    /// documents are read raw and mapped only when asked for: one whose type is not loaded comes back
    /// as a plain ConnectionBase.
    /// </summary>
    internal class ConnectionDataStoreLiteDb : IConnectionDataStore
    {
        /// <summary>
        /// Stored as the database UserVersion.
        /// </summary>
        private const int DatabaseVersion = 1;

        /// <summary>
        /// Both strings are built once from the full path; the read-only one only appends
        /// ReadOnly=true, so reads and writes address the same file.
        /// </summary>
        private readonly string _connectionString;
        private readonly string _readOnlyConnectionString;
        private readonly bool _readOnly;
        private readonly string _dbFile;

        /// <summary>
        /// Non-null only for the in-memory store; methods test it before touching _dbFile, which is
        /// then null.
        /// </summary>
        private readonly MemoryStream _dbMem;

        private const string ConnectionsCollection = "connections";
        private const string SyncStateCollection = "connection_sync";

        /// <summary>
        /// Maps a full file path to the object Lock hands out, so separate instances opened on the
        /// same file serialise their operations within this process.
        /// </summary>
        private static readonly Dictionary<string, object> _locks = new Dictionary<string, object>();
        private static readonly object _lock = new object();
        /// <summary>
        /// Paths already initialised in this process; shared by all instances and read and written
        /// only inside the per-file lock.
        /// </summary>
        private static readonly HashSet<string> _initialised = new HashSet<string>();

        public ConnectionDataStoreLiteDb(string dbFile, bool readOnly = false)
        {
            if (string.IsNullOrEmpty(dbFile)) throw new ArgumentNullException(nameof(dbFile));
            // The full path is the key in _locks and _initialised, so "data.db" and "./data.db"
            // opened from the same working directory share one lock and one initialisation.
            _dbFile = Path.GetFullPath(dbFile);
            // Connection=shared makes LiteDB open and close the file for each LiteDatabase rather
            // than hold it, which the open-per-operation pattern relies on.
            _connectionString = $@"filename={_dbFile};Connection=shared";
            _readOnlyConnectionString = $@"{_connectionString};ReadOnly=true";
            _readOnly = readOnly;
            InitDatabase();
        }

        /// <summary>
        /// In-memory store. _dbFile stays null, so every File.Exists check is bypassed by the _dbMem
        /// test.
        /// </summary>
        private ConnectionDataStoreLiteDb()
        {
            _readOnly = false;
            _dbMem = new MemoryStream();
        }

        public static IConnectionDataStore CreateInMemory()
        {
            return new ConnectionDataStoreLiteDb();
        }

        /// <summary>
        /// Runs once per file per process and reads no connection documents, because the connector
        /// plug-ins may not be loaded yet.
        /// </summary>
        private void InitDatabase()
        {
            lock (Lock)
            {
                // The in-memory store has no path and falls back to the empty-string key.
                var key = _dbFile ?? "";
                if (_initialised.Contains(key)) return;

                // Opening read-write would throw in GetDatabase, so a read-only store only marks
                // the path as done.
                if (_readOnly)
                {
                    // can't do any DB updates if ready-only
                    _initialised.Add(key);
                    return;
                }

                try
                {
                    using (var db = GetDatabase(false))
                    {
                        // Only raises the version: a file already stamped 1 or higher is left as
                        // it is.
                        if (db.UserVersion < DatabaseVersion) db.UserVersion = DatabaseVersion;
                        _initialised.Add(key);
                    }
                }
                catch (LiteException ex)
                {
                    throw new ConnectionDataStoreException("Failed to initialise connection database: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// For the in-memory store the MemoryStream itself is the lock, so each in-memory instance
        /// locks independently. For a file the lock is shared by path.
        /// </summary>
        protected object Lock
        {
            get
            {
                if (_dbMem != null) return _dbMem;
                var key = _dbFile ?? "";
                // _lock guards only the dictionary lookup and insert; the returned per-file object
                // is what callers hold during database work.
                lock (_lock)
                {
                    if (!_locks.TryGetValue(key, out var fileLock))
                    {
                        fileLock = new object();
                        _locks.Add(key, fileLock);
                    }
                    return fileLock;
                }
            }
        }

        private LiteDatabase GetDatabase(bool readOnly = false)
        {
            // Writes call this with readOnly false, so on a read-only store they throw
            // ConnectionDataStoreException before any database is opened. Reads pass true and
            // still work.
            if (!readOnly && _readOnly) throw new ConnectionDataStoreException("ConnectionDataStore - Data store in read-only mode, but read-write operation called");
            // The in-memory branch ignores readOnly and reopens the same stream each time, so data
            // written by earlier operations is seen by later ones.
            if (_dbMem != null) return new LiteDatabase(_dbMem) { UtcDate = true };
            // UtcDate keeps DateTime values in UTC on read instead of converting them to local
            // time, matching the DateTime.UtcNow stamps written by AddConnection and
            // UpdateConnection.
            return new LiteDatabase(readOnly ? _readOnlyConnectionString : _connectionString) { UtcDate = true };
        }

        /// <summary>
        /// Maps a stored document to its connection type. When that type can't be resolved (its
        /// connector is not loaded) the common fields are read into a plain ConnectionBase, which
        /// reports ConnectorLoaded and Enabled as false.
        /// </summary>
        private static ConnectionBase ToConnection(LiteDatabase db, BsonDocument doc)
        {
            try
            {
                // Mapping into ConnectionBase lets the mapper use the document's _type field to
                // build the plug-in subclass.
                return db.Mapper.ToObject<ConnectionBase>(doc);
            }
            catch (LiteException ex)
            {
                Log.Warning("ConnectionDataStore - Connection '{Id}' read without its connector: {Error}", doc["_id"].AsString, ex.Message);
                // Removing _type changes the document in place, so the retry maps only the fields
                // ConnectionBase itself declares.
                doc.Remove("_type");
                return db.Mapper.ToObject<ConnectionBase>(doc);
            }
        }

        public string AddConnection(ConnectionBase connection)
        {
            if (connection == null) throw new ArgumentNullException(nameof(connection));
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        var col = db.GetCollection<ConnectionBase>(ConnectionsCollection);
                        // A caller-supplied Id is kept and checked against the raw collection. An
                        // empty or null Id gets a new GUID string, which is returned.
                        if (!string.IsNullOrEmpty(connection.Id))
                        {
                            // ID was specified, so ensure it doesn't already exist
                            if (db.GetCollection(ConnectionsCollection).FindById(connection.Id) != null) throw new ConnectionExistsException(@"Connection with specified ID already exists");
                        }
                        else
                        {
                            connection.Id = Guid.NewGuid().ToString();
                        }
                        // Both dates get the same UtcNow value, so a new connection has
                        // CreationDate equal to ModifiedDate.
                        connection.CreationDate = connection.ModifiedDate = DateTime.UtcNow;
                        col.Insert(connection);
                        return connection.Id;
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to add connection to database: " + ex.Message, ex);
            }
        }

        public void UpdateConnection(ConnectionBase connection)
        {
            if (connection == null) throw new ArgumentNullException(nameof(connection));
            if (string.IsNullOrEmpty(connection.Id)) throw new ArgumentNullException(nameof(connection.Id));
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        // The stored document is read raw, so a connection whose plug-in is not
                        // loaded can still be checked and updated.
                        var existing = db.GetCollection(ConnectionsCollection).FindById(connection.Id);
                        if (existing == null) throw new ConnectionNotFoundException(@"Connection with specified ID not found");

                        // CreationDate is taken from the stored document under the property's
                        // name, so a caller cannot change it through an update. Only ModifiedDate
                        // moves forward.
                        connection.CreationDate = existing[nameof(ConnectionBase.CreationDate)].AsDateTime;
                        connection.ModifiedDate = DateTime.UtcNow;
                        db.GetCollection<ConnectionBase>(ConnectionsCollection).Update(connection);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to update connection in database: " + ex.Message, ex);
            }
        }

        public void DeleteConnection(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException(nameof(id));
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        // A missing id throws ConnectionNotFoundException before the sync state is
                        // touched.
                        if (!db.GetCollection(ConnectionsCollection).Delete(id)) throw new ConnectionNotFoundException(@"Connection with specified ID not found");
                        // The sync state has the same id as the connection; its delete result is
                        // ignored because a connection may never have had a sync state.
                        db.GetCollection(SyncStateCollection).Delete(id);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to delete connection from database: " + ex.Message, ex);
            }
        }

        public ConnectionBase GetConnection(string id)
        {
            // Unlike the write methods, an empty id is treated as "not found" and returns null
            // rather than throwing.
            if (string.IsNullOrEmpty(id)) return null;
            // A file store whose file has not been created yet has no connections, so no database
            // is opened.
            if (_dbMem == null && !File.Exists(_dbFile)) return null;
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase(true))
                    {
                        var doc = db.GetCollection(ConnectionsCollection).FindById(id);
                        return doc == null ? null : ToConnection(db, doc);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to get connection from database: " + ex.Message, ex);
            }
        }

        public int Count(bool includeDisabled = false)
        {
            // Maps every stored document through GetConnections before counting. With
            // includeDisabled false only connections with Enabled set are counted, so a connection
            // read without its connector is left out.
            return GetConnections().Count(c => includeDisabled || c.Enabled);
        }

        /// <summary>
        /// Returns disabled connections too; callers check Enabled themselves.
        /// </summary>
        public IEnumerable<ConnectionBase> GetConnections(Guid? connectionTypeGuid = null)
        {
            // With no file yet the result is an empty sequence rather than an exception.
            if (_dbMem == null && !File.Exists(_dbFile)) return Enumerable.Empty<ConnectionBase>();
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase(true))
                    {
                        // ToList runs the query and mapping before the using block disposes the
                        // database; a lazy sequence returned here would be enumerated after the
                        // database was closed.
                        return db.GetCollection(ConnectionsCollection).FindAll()
                            .Select(doc => ToConnection(db, doc))
                            .Where(c => connectionTypeGuid == null || c.ConnectionTypeGuid == connectionTypeGuid)
                            .ToList();
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to get connections from database: " + ex.Message, ex);
            }
        }

        public ConnectionSyncState GetSyncState(string connectionId)
        {
            if (string.IsNullOrEmpty(connectionId)) throw new ArgumentNullException(nameof(connectionId));
            // Returns null both when the file does not exist and when the connection has no stored
            // sync state.
            if (_dbMem == null && !File.Exists(_dbFile)) return null;
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase(true))
                    {
                        return db.GetCollection<ConnectionSyncState>(SyncStateCollection).FindById(connectionId);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to get connection sync state from database: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Upserts the state under its Id, which is the connection's Id.
        /// </summary>
        public void SetSyncState(ConnectionSyncState syncState)
        {
            if (syncState == null) throw new ArgumentNullException(nameof(syncState));
            if (string.IsNullOrEmpty(syncState.Id)) throw new ArgumentNullException(nameof(syncState.Id));
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        // Upsert inserts the first state for a connection and replaces it
                        // afterwards, so each connection keeps at most one sync state.
                        db.GetCollection<ConnectionSyncState>(SyncStateCollection).Upsert(syncState);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to set connection sync state in database: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Removes the sync states of connections that no longer exist. A read-only store is left
        /// alone.
        /// </summary>
        public void CheckData()
        {
            // Skips read-only stores, because deleting needs a read-write database, and skips file
            // stores whose file does not exist.
            if (_readOnly || (_dbMem == null && !File.Exists(_dbFile))) return;
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        // Collects the connection ids into a set, so each sync state id is checked
                        // with one lookup.
                        var ids = new HashSet<string>(db.GetCollection(ConnectionsCollection).FindAll().Select(d => d["_id"].AsString));
                        var syncStates = db.GetCollection(SyncStateCollection);
                        // ToList takes a snapshot of the orphan ids before deleting. For example,
                        // connections {a, b} and sync states {a, c} give [c], and only c is
                        // deleted.
                        foreach (var id in syncStates.FindAll().Select(d => d["_id"].AsString).Where(id => !ids.Contains(id)).ToList())
                        {
                            Log.Debug("Deleting sync state of missing connection from connection DB: {Id}", id);
                            syncStates.Delete(id);
                        }
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new ConnectionDataStoreException("Failed to check connection database: " + ex.Message, ex);
            }
        }
    }
}
