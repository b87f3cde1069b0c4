/*
 * Wraps one connection store, created by ConnectionDataStoreFactory in either constructor, and
 * forwards every connection and sync-state operation to it, writing a Serilog debug entry before
 * most calls. That store instance is the only state and is fixed after construction. Three
 * exception types are also declared for store failures, an existing connection and a missing
 * connection.
 */
using System;
using System.Collections.Generic;
using Serilog;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;

namespace Belrofen.Connection.Data
{
    /// <summary>
    /// Facade over the store chosen by ConnectionDataStoreFactory. It logs each call and passes it
    /// on.
    /// </summary>
    public class ConnectionData : IConnectionDataStore
    {
        /// <summary>
        /// Assigned once in the constructor; every member delegates to it, so results and errors
        /// come from the chosen store.
        /// </summary>
        private readonly IConnectionDataStore _connectionDataStore;

        /// <summary>
        /// All arguments go straight to the factory; with no arguments a writable LiteDb store with
        /// a null name is requested.
        /// </summary>
        public ConnectionData(DataStoreType dataStoreType = DataStoreType.LiteDb, string name = null, bool readOnly = false)
        {
            _connectionDataStore = ConnectionDataStoreFactory.Create(dataStoreType, name, readOnly);
        }

        /// <summary>
        /// Type and name are read from the configuration object, so a null dataStoreConfig throws
        /// NullReferenceException before the factory is reached.
        /// </summary>
        public ConnectionData(DataStore dataStoreConfig, bool readOnly = false)
        {
            _connectionDataStore = ConnectionDataStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName, readOnly);
        }

        public string AddConnection(ConnectionBase connection)
        {
            // The null-conditional keeps the log call from throwing on a null connection, but the
            // null is still handed to the store.
            Log.Debug("ConnectionDataStore - Adding connection '{Name}'", connection?.Name);
            return _connectionDataStore.AddConnection(connection);
        }

        public void UpdateConnection(ConnectionBase connection)
        {
            Log.Debug("ConnectionDataStore - Updating connection with ID '{Id}'", connection?.Id);
            _connectionDataStore.UpdateConnection(connection);
        }

        public void DeleteConnection(string id)
        {
            Log.Debug("ConnectionDataStore - Deleting connection with ID '{Id}'", id);
            _connectionDataStore.DeleteConnection(id);
        }

        public ConnectionBase GetConnection(string id)
        {
            Log.Debug("ConnectionDataStore - Get connection with ID '{Id}'", id);
            return _connectionDataStore.GetConnection(id);
        }

        /// <summary>
        /// Unlike the other members, no log entry is written here, so counts are not traced.
        /// </summary>
        public int Count(bool includeDisabled = false)
        {
            return _connectionDataStore.Count(includeDisabled);
        }

        public IEnumerable<ConnectionBase> GetConnections(Guid? connectionTypeGuid = null)
        {
            Log.Debug("ConnectionDataStore - Get connections of type '{ConnectionTypeGuid}'", connectionTypeGuid);
            return _connectionDataStore.GetConnections(connectionTypeGuid);
        }

        public ConnectionSyncState GetSyncState(string connectionId)
        {
            Log.Debug("ConnectionDataStore - Get sync state of connection '{Id}'", connectionId);
            return _connectionDataStore.GetSyncState(connectionId);
        }

        public void SetSyncState(ConnectionSyncState syncState)
        {
            Log.Debug("ConnectionDataStore - Set sync state of connection '{Id}'", syncState?.Id);
            _connectionDataStore.SetSyncState(syncState);
        }

        public void CheckData()
        {
            Log.Debug("ConnectionDataStore - Checking data");
            _connectionDataStore.CheckData();
        }
    }

    /// <summary>
    /// Each of the three exception types derives directly from Exception, so catching one does not
    /// catch the others.
    /// </summary>
    public class ConnectionDataStoreException : Exception
    {
        /// <summary>
        /// innerException defaults to null, leaving InnerException unset when no cause is given.
        /// </summary>
        public ConnectionDataStoreException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }

    public class ConnectionExistsException : Exception
    {
        public ConnectionExistsException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }

    public class ConnectionNotFoundException : Exception
    {
        public ConnectionNotFoundException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }
}
