/*
 * Stores device records in a single LiteDB collection, either in a file or in a memory stream. The
 * LiteDatabase is opened lazily by the Database property, and the file constructor runs
 * InitDatabase once to stamp the schema version. Every read and write takes a lock shared by all
 * instances, so calls are serialised across the process. Writes check the initialised and
 * read-only flags first, and Upsert merges each incoming device with its stored record before
 * saving. LiteException failures are rethrown as DeviceDataStoreException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LiteDB;
using Belrofen.Common;
using Belrofen.Model;

namespace Belrofen.Devices.Data
{
    internal class DeviceDataStoreLiteDb : IDeviceDataStore, IDisposable
    {
        /// <summary>
        /// Schema version written to the database UserVersion; InitDatabase only does its setup
        /// when the stored version is lower than this value.
        /// </summary>
        private const int DatabaseVersion = 1;
        private readonly string _connectionString;
        private readonly string _readOnlyConnectionString;
        private readonly bool _readOnly;
        private readonly string _dbFile;
        private const string DevicesCollection = "devices";
        private bool _initialised;
        private readonly MemoryStream? _dbMem;
        /// <summary>
        /// Guards creation of the lazily opened LiteDatabase and the one-time initialisation for
        /// this instance only.
        /// </summary>
        private readonly object _instanceLock = new();
        /// <summary>
        /// Static, so every instance in the process shares it: two stores on the same file cannot
        /// read or write at the same time, even through different LiteDatabase objects.
        /// </summary>
        private static readonly object _staticLock = new();
        private LiteDatabase? _database;
        /// <summary>
        /// Age limit used by Tidy: records last seen, or never seen and last modified, more than 30
        /// days ago are removed.
        /// </summary>
        private static readonly TimeSpan DeleteStaleDeviceAfterDays = TimeSpan.FromDays(30);

        /// <param name="readOnly">open database as read only (no writes)</param>
        public DeviceDataStoreLiteDb(string dbFile, bool readOnly = false)
        {
            if (string.IsNullOrEmpty(dbFile))
                throw new ArgumentNullException(nameof(dbFile));

            _dbFile = Path.GetFullPath(dbFile);
            _readOnly = readOnly;
            // Uses LiteDB's shared connection mode so more than one LiteDatabase instance can open
            // the same file; the read-only variant adds ReadOnly=true to the same string.
            _connectionString = $"filename={_dbFile};Connection=shared";
            _readOnlyConnectionString = _connectionString + ";ReadOnly=true";
            InitDatabase();
        }

        /// <summary>
        /// In-memory store: the database lives in a MemoryStream, and it is marked initialised at
        /// once because there is no existing file whose version needs checking.
        /// </summary>
        public DeviceDataStoreLiteDb()
        {
            _dbMem = new MemoryStream();
            _initialised = true;
        }

        /// <summary>
        /// Runs once per instance; the flag it sets is checked by every write method, so a store
        /// whose initialisation failed rejects writes with DeviceDataStoreException.
        /// </summary>
        private void InitDatabase()
        {
            if (_initialised)
                return;

            if (_readOnly)
            {
                // don't initialise for read only as database will be read-only files we cannot initialise
                _initialised = true;

                return;
            }

            lock (_instanceLock)
            {
                try
                {
                    // Reading UserVersion goes through the Database property, which opens the file
                    // and creates it if it is missing. A fresh file reports version 0, so the
                    // collection is set up and the version raised to 1; later opens find 1 and
                    // skip this block.
                    if (!_readOnly && Database.UserVersion < DatabaseVersion)
                    {
                        Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);

                        Database.UserVersion = DatabaseVersion;
                    }
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to initialise database", le);
                }

                _initialised = true;
            }
        }

        /// <inheritdoc />
        public void Upsert(Device device)
        {
            if (device is null)
                throw new ArgumentNullException(nameof(device));
            if (string.IsNullOrEmpty(device.Id))
                throw new ArgumentNullException(nameof(device.Id));
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            // Wraps the single device in an array so that merging and saving go through the batch
            // overload, which repeats the initialised and read-only checks.
            Upsert(new[] { device });
        }

        /// <inheritdoc />
        public void Upsert(IEnumerable<Device> devices)
        {
            if (devices is null)
                throw new ArgumentNullException(DevicesCollection);
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            // The find, merge and save for the whole batch run under the static lock, so no other
            // instance can change these records between the lookup and the write.
            lock (_staticLock)
            {
                try
                {
                    // Taken once per call, so every device in one batch gets the same ModifiedDate
                    // and the same base for StartTime.
                    var timestamp = DateTime.UtcNow;
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);
                    // For each device that parses, StartTime is set to this timestamp minus
                    // UpTime. For example, an UpTime of "1.02:00:00" gives a StartTime 26 hours
                    // before the timestamp. When UpTime does not parse, StartTime is left as
                    // supplied.
                    foreach (var device in devices)
                    {
                        // When a device with this Id is already stored, empty incoming string
                        // fields are filled from the stored record, so a partial update never
                        // blanks a known address or resource.
                        var existing = col.FindById(device.Id);
                        if (existing is not null)
                        {
                            // merge existing record
                            if (string.IsNullOrEmpty(device.IpAddress))
                                device.IpAddress = existing.IpAddress;
                            if (string.IsNullOrEmpty(device.MacAddress))
                                device.MacAddress = existing.MacAddress;
                            if (string.IsNullOrEmpty(device.RoomListId))
                                device.RoomListId = existing.RoomListId;
                            if (string.IsNullOrEmpty(device.ResourceId))
                                device.ResourceId = existing.ResourceId;
                            // Example: stored LastSeen 10:00, incoming LastSeen 12:00, so
                            // PreviouslySeen becomes 10:00. If incoming LastSeen is null, both the
                            // stored LastSeen and PreviouslySeen are kept, so a record with no
                            // sighting does not shift the history.
                            if (device.LastSeen is null)
                            {
                                // keep existing last seen
                                device.LastSeen = existing.LastSeen;
                                device.PreviouslySeen = existing.PreviouslySeen;
                            }
                            else
                            {
                                device.PreviouslySeen = existing.LastSeen;
                            }
                            // For existing records the stored CreationDate always wins, and
                            // ModifiedDate is stamped here; new devices are saved with whatever
                            // dates they arrived with.
                            device.CreationDate = existing.CreationDate;
                            device.ModifiedDate = timestamp;
                        }
                        // calculate start time
                        if (TimeSpan.TryParse(device.UpTime, out var upTime))
                            device.StartTime = timestamp - upTime;
                    }

                    // Saves the devices passed in, inserting new Ids and replacing the documents
                    // of existing ones.
                    col.Upsert(devices);
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to add/update devices in database", le);
                }
            }
        }

        /// <inheritdoc />
        public void SetCurrentResource(string id, DeviceResource resourceInfo)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            // Delegates to the batch overload as a single key/value pair; the key is the device
            // Id.
            SetCurrentResource(new[] { new KeyValuePair<string, DeviceResource>(id, resourceInfo) });
        }

        /// <inheritdoc />
        public void SetCurrentResource(IEnumerable<KeyValuePair<string, DeviceResource>> updateValues)
        {
            if (updateValues is null)
                throw new ArgumentNullException(nameof(updateValues));
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            lock (_staticLock)
            {
                try
                {
                    var timestamp = DateTime.UtcNow;
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);
                    var devicesUpdated = new List<Device>();
                    // Every Id is looked up before anything is written. One unknown Id throws
                    // DeviceNotFoundException and leaves all devices in the batch unchanged.
                    foreach (var update in updateValues)
                    {
                        var device = col.FindById(update.Key);
                        if (device is null)
                            throw new DeviceNotFoundException($"Device not found. Id: {update.Key}");

                        // Both resource fields are overwritten even when the new values are empty,
                        // unlike Upsert, which keeps stored values when the incoming ones are
                        // empty.
                        device.RoomListId = update.Value.RoomListId;
                        device.ResourceId = update.Value.ResourceId;
                        device.ModifiedDate = timestamp;
                        devicesUpdated.Add(device);
                    }

                    col.Upsert(devicesUpdated);
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to add/update devices in database", le);
                }
            }
        }

        /// <inheritdoc />
        public IEnumerable<Device> GetDevices(string? resourceId = null)
        {
            // For a file store whose file is missing, this returns an empty sequence without
            // opening the database.
            if (_dbMem is null && !File.Exists(_dbFile))
                return Enumerable.Empty<Device>();

            lock (_staticLock)
            {
                try
                {
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);

                    var queryable = col.Query();
                    if (!string.IsNullOrEmpty(resourceId))
                        queryable = queryable.Where(d => d.ResourceId == resourceId);

                    // The query is materialised first so ordering runs in memory with
                    // AlphaNumericComparator; the order therefore follows CurrentUICulture, and a
                    // fresh list is returned after sorting.
                    var devices = queryable.ToList(); // sort in memory for case insensitive ordering

                    return devices.OrderBy(d => d.Id, new AlphaNumericComparator(CultureInfo.CurrentUICulture)).ToList();
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to add/update device in database", le);
                }
            }
        }

        /// <inheritdoc />
        public Device? GetDevice(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            // A missing database file yields null rather than an exception.
            if (_dbMem is null && !File.Exists(_dbFile))
                return null;

            lock (_staticLock)
            {
                try
                {
                    var col = Database.GetCollection<Device>(DevicesCollection);
                    return col.FindById(id);
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to find device in database", le);
                }
            }
        }

        /// <inheritdoc />
        public IEnumerable<Device>? GetOfflineDevices(IEnumerable<string>? resources = null)
        {
            // Returns null, not an empty sequence, when the file is missing; callers must handle
            // both null and empty results.
            if (_dbMem is null && !File.Exists(_dbFile))
                return null;

            lock (_staticLock)
            {
                try
                {
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);
                    // A device counts as offline when it has never been seen or was last seen
                    // before this cutoff. Example: at 12:00 UTC the cutoff is 12:00 UTC the
                    // previous day.
                    var offline = DateTime.UtcNow.AddDays(-1d);
                    var query = col.Query().Where(x => x.LastSeen == null || x.LastSeen < offline); // offline for 1 day
                    if (resources != null)
                        query.Where(x => !string.IsNullOrEmpty(x.ResourceId) && resources.Contains(x.ResourceId));

                    return query.ToList();
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to count offline devices in database", le);
                }
            }
        }

        /// <inheritdoc />
        public void DeleteDevice(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            lock (_staticLock)
            {
                try
                {
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);
                    // Looking the record up first means an unknown Id throws
                    // DeviceNotFoundException. A false result from Delete is reported as
                    // DeviceDataStoreException.
                    var device = col.FindById(id);
                    if (device is null)
                        throw new DeviceNotFoundException("Device not found in database");

                    if (!col.Delete(id))
                        throw new DeviceDataStoreException("Failed to delete device in database");
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to delete device in database", le);
                }
            }
        }

        /// <inheritdoc />
        public void DeleteDevices(IEnumerable<string> deviceIds)
        {
            if (deviceIds is null)
                throw new ArgumentNullException(nameof(deviceIds));
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            lock (_staticLock)
            {
                try
                {
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);
                    // Ids with no stored record are skipped silently, and an empty list deletes
                    // nothing.
                    col.DeleteMany(d => deviceIds.Contains(d.Id));
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to delete device in database", le);
                }
            }
        }

        /// <inheritdoc />
        public void Tidy()
        {
            if (!_initialised)
                throw new DeviceDataStoreException($"Device database not initialised. {_dbFile}");
            if (_readOnly)
                throw new DeviceDataStoreException("Device database is in read-only mode");

            lock (_staticLock)
            {
                try
                {
                    var col = Database.GetCollection<Device>(DevicesCollection, BsonAutoId.ObjectId);
                    // Example: if Tidy runs on day 40, the cutoff is day 10. A device last seen on
                    // day 8 is removed, and so is a never-seen device last modified on day 8; one
                    // last seen on day 12 is kept.
                    var deleteBeforeDate = DateTime.UtcNow - DeleteStaleDeviceAfterDays;
					col.DeleteMany(d => (d.LastSeen == null && d.ModifiedDate < deleteBeforeDate) || (d.LastSeen != null && d.LastSeen < deleteBeforeDate));
                }
                catch (LiteException le)
                {
                    throw new DeviceDataStoreException("Failed to run tidy on database", le);
                }
            }
        }

        /// <summary>
        /// Opens the LiteDatabase on first use and reuses it afterwards. The memory stream is used
        /// when present, otherwise the file connection string, or its read-only form when readOnly
        /// was set.
        /// </summary>
        private LiteDatabase Database
        {
            get
            {
                lock (_instanceLock)
                {
                    if (_database is null)
                    {
                        // UtcDate = true makes LiteDB return stored DateTime values as UTC, which
                        // the comparisons against DateTime.UtcNow in the queries and Tidy depend
                        // on.
                        if (_dbMem is not null)
                            // database in memory - used for testing
                            _database = new LiteDatabase(_dbMem) {
                                UtcDate = true
                            };
                        else
                            _database = new LiteDatabase(_readOnly ? _readOnlyConnectionString : _connectionString) {
                                UtcDate = true
                            };
                    }

                    return _database;
                }
            }
        }

        #region IDisposable implementation

        private bool disposedValue;

        /// <summary>
        /// Only a LiteDatabase that was actually opened is disposed, and the flag makes a second
        /// Dispose call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _database?.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable implementation
    }
}
