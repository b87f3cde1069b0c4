using System;
using System.Collections.Generic;
using Belrofen.Model;

namespace Belrofen.Common
{
    /// <summary>
    /// Data store for the system connections
    /// </summary>
    public interface IConnectionDataStore
    {
        /// <summary>
        /// Add
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        string AddConnection(ConnectionBase connection);
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="connection"></param>
        void UpdateConnection(ConnectionBase connection);
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id"></param>
        void DeleteConnection(string id);
        /// <summary>
        /// Get
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ConnectionBase GetConnection(string id);
        /// <summary>
        /// For the GetX links
        /// </summary>
        /// <param name="includeDisabled"></param>
        /// <returns></returns>
        int Count(bool includeDisabled = false);
        /// <summary>
        /// Get all connections by type (optional)
        /// </summary>
        /// <param name="connectionTypeGuid"></param>
        /// <returns></returns>
        IEnumerable<ConnectionBase> GetConnections(Guid? connectionTypeGuid = null);

        /// <summary>
        /// Get the sync state
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public ConnectionSyncState GetSyncState(string connectionId);
        /// <summary>
        /// Set the sync state
        /// </summary>
        /// <param name="syncState"></param>
        public void SetSyncState(ConnectionSyncState syncState);

        /// <summary>
        /// Check the data for a currupted file
        /// </summary>
        void CheckData();
    }
}
