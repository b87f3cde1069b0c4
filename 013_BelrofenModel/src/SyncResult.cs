/*
 * Added, updated and deleted counts of one sync, with success flag and time.
 */
using System;

namespace Belrofen.Model
{
    public class SyncResult
    {
        public bool Success { get; set; }

        public int Added { get; set; }

        public int Updated { get; set; }

        public int Deleted { get; set; }

        public DateTime SyncTime { get; set; }
    }
}
