using System;

namespace Belrofen.Model
{
    public static class ConnectionConstants
    {
        /// <summary>
        /// Resource sync interval of a new connection.
        /// </summary>
        public static readonly TimeSpan DefaultResourceSyncInterval = TimeSpan.FromHours(1);

        /// <summary>
        /// Shortest resource sync interval the worker schedules.
        /// </summary>
        public static readonly TimeSpan MinResourceSyncInterval = TimeSpan.FromMinutes(5);
    }
}
