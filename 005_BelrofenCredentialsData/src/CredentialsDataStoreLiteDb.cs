/*
 * Stores credentials in a LiteDB collection named credentials, either in a file addressed by its
 * full path or in a MemoryStream held by one instance. Each operation opens a fresh LiteDatabase
 * through GetDatabase, works under the object returned by Lock, and disposes the database before
 * returning, so query results are turned into lists first. Instances on the same file share one
 * lock object and one initialisation entry through static collections. The file constructor runs a
 * one-time rewrite of stored type names before the instance is used. Write methods reject a second
 * entry with the same username and context, and Password and KeyValue are left out of the BSON
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using LiteDB;
using System.Linq;

namespace Belrofen.Credentials.Data
{
    internal class CredentialsDataStoreLiteDb : ICredentialsDataStore
    {
        /// <summary>
        /// Target UserVersion: a database below it gets the type-name rewrite in InitDatabase and
        /// is then stamped with this value.
        /// </summary>
        private const int DatabaseVersion = 10;

        private readonly string _connectionString;
        private readonly string _readOnlyConnectionString;
        private readonly bool _readOnly;
        private readonly string _dbFile;

        /// <summary>
        /// Set only by the in-memory constructor; when non-null it selects the stream-backed
        /// branches in GetDatabase and Lock and skips the File.Exists checks.
        /// </summary>
        private readonly MemoryStream _dbMem;

        private const string CredentialsCollection = "credentials";

        /// <summary>
        /// Process-wide map from full file path to the lock object shared by every instance on that
        /// file; guarded by _lock.
        /// </summary>
        private static readonly Dictionary<string, object> _locks;
        /// <summary>
        /// Guards _locks only; database work locks on the per-path object returned by Lock.
        /// </summary>
        private static readonly object _lock;
        /// <summary>
        /// Paths already initialised in this process, so later instances on the same file skip the
        /// work in InitDatabase.
        /// </summary>
        private static readonly HashSet<string> _initialised;

        public CredentialsDataStoreLiteDb(string dbFile, bool readOnly = false)
        {
            // A null or empty path throws; Path.GetFullPath makes different relative spellings of
            // one file share a lock and an initialisation entry.
            if (string.IsNullOrEmpty(dbFile)) throw new ArgumentNullException(nameof(dbFile));
            _dbFile = Path.GetFullPath(dbFile);
            // Shared connection mode is requested for every open; the read-only string reuses it
            // with ReadOnly=true appended.
            _connectionString = $@"filename={_dbFile};Connection=shared";
            _readOnlyConnectionString = $@"{_connectionString};ReadOnly=true";
            _readOnly = readOnly;
            InitDatabase();
        }

        /// <summary>
        /// In-memory store: always writable and never passes through InitDatabase, and its data
        /// exists only within this instance's stream.
        /// </summary>
        private CredentialsDataStoreLiteDb()
        {
            _readOnly = false;
            _dbMem = new MemoryStream();
        }

        public static ICredentialsDataStore CreateInMemory()
        {
            return new CredentialsDataStoreLiteDb();
        }

        /// <summary>
        /// Runs once per process before first use; the Ignore calls change the global BsonMapper,
        /// so Password and KeyValue are left out of documents mapped through BsonMapper.Global.
        /// </summary>
        static CredentialsDataStoreLiteDb()
        {
            _locks = new Dictionary<string, object>();
            _lock = new object();
            _initialised = new HashSet<string>();

            // Initialize BsonMapper
            var mapper = BsonMapper.Global;

            mapper.Entity<UserCredentials>().Ignore(x => x.Password);
            mapper.Entity<UserDomainCredentials>().Ignore(x => x.Password);
            mapper.Entity<KeyCredentials>().Ignore(x => x.KeyValue);
        }

        /// <summary>
        /// Called only from the file constructor and holds the file lock, so two instances on one
        /// file cannot run it at the same time; a read-only instance records the path without
        /// opening the database.
        /// </summary>
        private void InitDatabase()
        {
            lock (Lock)
            {
                var key = _dbFile ?? "";
                // Check if already initialised
                if (_initialised.Contains(key))
                {
                    return;
                }

                if (_readOnly)
                {
                    // can't do any DB updates if ready-only
                    _initialised.Add(key);
                    return;
                }

                // Opens read-write; GetDatabase(false) would throw for a read-only instance, which
                // is why that case returned above.
                using (var db = GetDatabase(false))
                {
                    // The rewrite runs in one transaction and UserVersion is raised only after
                    // commit, so a failure before commit leaves the version and _initialised
                    // unchanged and the rewrite runs again on the next initialisation.
                    if (db.UserVersion < DatabaseVersion)
                    {
                        db.BeginTrans();

                        var col = db.GetCollection(CredentialsCollection);

                        var docs = col.Find(Query.Or(
                            Query.Contains("_type", "Dce.Common"),
                            Query.Contains("_type", "Common.Portable")
                        ))?.ToList();
                        if (docs != null)
                        {
                            foreach (var doc in docs)
                            {
                                var t = (string)doc["_type"];
                                // Documents with an empty _type are left unchanged.
                                if (string.IsNullOrEmpty(t)) continue;
                                // For example A.Dce.Common.B, CommonPortable becomes A.Common.B,
                                // CommonPortable after the first Replace, then A.Common.B, Common
                                // after the third.
                                doc["_type"] = t.Replace("Dce.Common", "Common").Replace("Common.Portable", "Common").Replace(", CommonPortable", ", Common");
                                col.Update(doc);
                            }
                        }

                        db.Commit();
                    }

                    // Set the DB version
                    if (db.UserVersion < DatabaseVersion)
                        db.UserVersion = DatabaseVersion;

                    // Mark as initialised
                    _initialised.Add(key);
                }
            }
        }

        /// <summary>
        /// In-memory instances lock on their own stream; file instances get the shared per-path
        /// object, created on first request under _lock so two threads cannot add different objects
        /// for one path.
        /// </summary>
        protected object Lock
        {
            get
            {
                if (_dbMem != null) return _dbMem;
                var key = _dbFile ?? "";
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
            // Writes on a read-only instance fail here before any database is opened; this is not
            // a LiteException, so the callers' catch blocks let it pass unchanged.
            if (!readOnly && _readOnly) throw new CredentialsDataStoreException("ConnectionDataStore - Data store in read-only mode, but read-write operation called", null);
            // Each call wraps the same stream in a new LiteDatabase, so data written by one call
            // is seen by the next.
            if (_dbMem != null) return new LiteDatabase(_dbMem) { UtcDate = true };
            return new LiteDatabase(readOnly ? _readOnlyConnectionString : _connectionString) { UtcDate = true };
        }

        public string AddCredentials(BaseCredentials credentials)
        {
            // The parameter name passed is the collection constant, whose value is credentials.
            if (credentials == null) throw new ArgumentNullException(CredentialsCollection);
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                        if (!string.IsNullOrEmpty(credentials.Id))
                        {
                            // ID was specified, so ensure it doesn't already exist
                            if (col.FindById(credentials.Id) != null) throw new CredentialsExistsException(@"Credentials with specified ID already exists");
                        }
                        if (credentials is BaseUserCredentials userCredentials)
                        {
                            // If a username and context were specified then ensure the credentials don't already exist
                            var existingCredentials = MatchingUserCredentialsWithContext(userCredentials, db);
                            // Any match is a conflict, since the new entry has no stored ID yet;
                            // for example an existing Admin in context Web blocks adding admin in
                            // context WEB, because the comparison ignores case.
                            if (existingCredentials != null && existingCredentials.Any()) throw new CredentialsExistsException($@"Credentials with username '{userCredentials.Username}' already exists for context '{userCredentials.Context}'");
                        }
                        if (string.IsNullOrEmpty(credentials.Id))
                        {
                            // Auto-generate the ID
                            credentials.Id = Guid.NewGuid().ToString();
                        }
                        // Both dates get the same instant; UpdateCredentials and MergeCredentials
                        // keep CreationDate and only move ModifiedDate.
                        var now = DateTime.UtcNow;
                        credentials.CreationDate = credentials.ModifiedDate = now;
                        var doc = col.Insert(credentials);
                        // Reads the inserted entry back by the id Insert returned and returns its
                        // Id.
                        return col.FindById(doc).Id;
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to add credentials entry to database: " + ex.Message, ex);
            }
        }

        public void UpdateCredentials(BaseCredentials credentials)
        {
            if (credentials == null) throw new ArgumentNullException(CredentialsCollection);
            if (string.IsNullOrEmpty(credentials.Id)) throw new ArgumentNullException(nameof(credentials.Id));
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                        // The stored entry is read only to confirm it exists and to keep its
                        // CreationDate; the passed object replaces it whole.
                        var existing = col.FindById(credentials.Id);
                        if (existing == null) throw new CredentialsNotFoundException(@"Credentials with specified ID not found");
                        if (credentials is BaseUserCredentials userCredentials)
                        {
                            // Ensure the username doesn't exist for a different ID
                            var existingCredentials = MatchingUserCredentialsWithContext(userCredentials, db);
                            if (existingCredentials != null && existingCredentials.Any(c => c.Id != credentials.Id)) throw new CredentialsExistsException($@"Credentials with username '{userCredentials.Username}' already exists for context '{userCredentials.Context}'");
                        }

                        credentials.CreationDate = existing.CreationDate;
                        credentials.ModifiedDate = DateTime.UtcNow;
                        col.Update(credentials);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to update credentials entry in database: " + ex.Message, ex);
            }
        }

        public string MergeCredentials(string id, BaseCredentials credentials)
        {
            if (credentials == null) throw new ArgumentNullException(CredentialsCollection);
            // A null id turns the call into an add, using the Id on credentials or a new GUID.
            if (id == null) return AddCredentials(credentials);
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                        var existing = col.FindById(id);
                        if (existing == null) throw new CredentialsNotFoundException(@"Credentials with specified ID not found");
                        if (credentials is BaseUserCredentials userCredentials)
                        {
                            // Ensure the username doesn't exist for a different ID
                            var existingCredentials = MatchingUserCredentialsWithContext(userCredentials, db);
                            if (existingCredentials != null && existingCredentials.Any(c => c.Id != id)) throw new CredentialsExistsException($@"Credentials with username '{userCredentials.Username}' already exists for context '{userCredentials.Context}'");
                        }

                        // The id argument overrides any Id on credentials, so the update targets
                        // the entry looked up above.
                        credentials.Id = id;
                        credentials.CreationDate = existing.CreationDate;
                        credentials.ModifiedDate = DateTime.UtcNow;
                        // MergeSecrets receives the stored entry after ID and dates are set and
                        // before the update is written.
                        credentials.MergeSecrets(existing);
                        col.Update(credentials);
                        return id;
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to update credentials entry in database: " + ex.Message, ex);
            }
        }

        public void DeleteCredentials(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException(nameof(id));
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase())
                    {
                        var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                        var cred = col.FindById(id);
                        if (cred == null) throw new CredentialsNotFoundException(@"Credentials with specified ID not found");
                        // The entry was just found under the same lock, so a false result from
                        // Delete is reported as CredentialsException rather than as not found.
                        if (!col.Delete(cred.Id)) throw new CredentialsException(@"Failed to delete credential");
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to delete credentials entry in database: " + ex.Message, ex);
            }
        }

        public BaseCredentials GetCredentials(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException(nameof(id));
            // A missing file gives null without opening the database, so the read-only open is
            // never tried on an absent file.
            if (_dbMem == null && !File.Exists(_dbFile)) return null;
            try
            {
                lock (Lock)
                {
                    // Read-only connection; it works on read-only and writable instances alike,
                    // since GetDatabase only rejects writes.
                    using (var db = GetDatabase(true))
                    {
                        var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                        return col.FindById(id);
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to find credentials matching ID in database: " + ex.Message, ex);
            }
        }

        public BaseCredentials GetCredentials(CredentialsRefBase cref)
        {
            // A null reference or null Id gives null; an empty Id throws ArgumentNullException
            // from GetCredentials(string).
            return cref?.Id == null ? null : GetCredentials(cref.Id);
        }

        public IEnumerable<BaseCredentials> GetAllCredentials(string context = null)
        {
            // A missing file gives an empty sequence instead of opening the database.
            if (_dbMem == null && !File.Exists(_dbFile)) return Enumerable.Empty<BaseCredentials>();
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase(true))
                    {
                        var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                        // The context filter ignores case and an empty context returns every
                        // entry; ToList runs the query before db is disposed.
                        return string.IsNullOrEmpty(context) ? col.FindAll()?.ToList() : col.Find(c => context.Equals(c.Context, StringComparison.OrdinalIgnoreCase))?.ToList();
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to get credentials from database: " + ex.Message, ex);
            }
        }
        public IEnumerable<UserHashCredentials> FindUserHashCredentials(string username, string context = null)
        {
            if (string.IsNullOrEmpty(username)) throw new ArgumentNullException(nameof(username));
            if (_dbMem == null && !File.Exists(_dbFile)) return Enumerable.Empty<UserHashCredentials>();
            try
            {
                lock (Lock)
                {
                    using (var db = GetDatabase(true))
                    {
                        // OfType keeps only UserHashCredentials, so other user types with the same
                        // username are dropped; ToList forces the lazy query while db is open.
                        return FindUserCredentials(username, context, db)?.OfType<UserHashCredentials>().ToList();
                    }
                }
            }
            catch (LiteException ex)
            {
                throw new CredentialsDataStoreException("Failed to find credentials matching username in database: " + ex.Message, ex);
            }
        }

        public int Count
        {
            get
            {
                // An absent file counts as zero entries.
                if (_dbMem == null && !File.Exists(_dbFile)) return 0;
                try
                {
                    lock (Lock)
                    {
                        using (var db = GetDatabase(true))
                        {
                            var col = db.GetCollection<BaseCredentials>(CredentialsCollection);
                            return col.Count();
                        }
                    }
                }
                catch (LiteException ex)
                {
                    throw new CredentialsDataStoreException("Failed to get count of credentials in database: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// An entry with no username or no context is never checked, so entries without a context
        /// can share a username.
        /// </summary>
        private static IEnumerable<BaseUserCredentials> MatchingUserCredentialsWithContext(BaseUserCredentials credentials, LiteDatabase db)
        {
            // Only looks for username/context combination that matches
            return string.IsNullOrEmpty(credentials.Username) || string.IsNullOrEmpty(credentials.Context) ? Enumerable.Empty<BaseUserCredentials>() : FindUserCredentials(credentials.Username, credentials.Context, db);
        }

        private static IEnumerable<BaseUserCredentials> FindUserCredentials(string username, string context, LiteDatabase db)
        {
            // Username comparison ignores case. An empty context acts as a wildcard, and the
            // result is lazy, so it must be enumerated before db is disposed. Entries are read as
            // BaseCredentials, as a UserDomainCredentials entry is not a BaseUserCredentials.
            return string.IsNullOrEmpty(username) ? Enumerable.Empty<BaseUserCredentials>() : db.GetCollection<BaseCredentials>(CredentialsCollection).FindAll().OfType<BaseUserCredentials>().Where(c => username.Equals(c.Username, StringComparison.OrdinalIgnoreCase) && (string.IsNullOrEmpty(context) || context.Equals(c.Context, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
