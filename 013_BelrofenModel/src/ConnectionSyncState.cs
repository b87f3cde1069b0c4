/*
 * Holds one connection's sync timestamps and error texts as a mutable record. A resource sync
 * counts as running exactly while ResourceSyncStarted has a value.
 */
using System;

namespace Belrofen.Model
{
    /// <summary>
    /// Sync and error state of one connection, stored by connection Id.
    /// </summary>
    public class ConnectionSyncState
    {
        public string Id { get; set; }

        public DateTime? LastResourceSyncSuccess { get; set; }

        public DateTime? LastEventSyncSuccess { get; set; }

        public string LastResourceSyncError { get; set; }

        public string LastEventSyncError { get; set; }

        public string LastError { get; set; }

        public DateTime? LastErrorTime { get; set; }

        public DateTime? LastIntialised { get; set; }

        public DateTime? ResourceSyncStarted { get; set; }

        public bool SyncResourcesRequired { get; set; }

        /// <summary>
        /// If ResourceSyncStarted is not cleared when a sync ends, this keeps reporting the sync as
        /// in progress.
        /// </summary>
        public bool ResourceSyncInProgress()
        {
            return ResourceSyncStarted.HasValue;
        }
    }
}
