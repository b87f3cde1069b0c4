using System;

namespace Belrofen.Model
{
    /// <summary>
    /// Event sync state of one resource, stored by resource Id.
    /// </summary>
    public class ResourceSyncState
    {
        public string Id { get; set; }

        public SyncResult LastSyncResult { get; set; }

        public DateTime? LastSyncSuccessTime { get; set; }

        public string LastError { get; set; }
    }
}
