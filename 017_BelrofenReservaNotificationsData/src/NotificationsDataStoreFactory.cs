/*
 * Picks the notifications store for a DataStoreType: LiteDb opens the named file and LiteDbMemory
 * opens an in-memory database, while any other type throws ArgumentException.
 */
using System;

using Belrofen.Common;
using Belrofen.Model.Configuration;

namespace Belrofen.Reserva.Notifications.Data
{
    internal static class NotificationsDataStoreFactory
    {
        public static INotificationsDataStore Create(
            DataStoreType dataStoreType, string name = null)
        {
            switch (dataStoreType)
            {
                case DataStoreType.LiteDb:
                    // A null or empty name throws ArgumentNullException in the file store's
                    // constructor, and the LiteDbMemory case below ignores the name.
                    return new NotificationsDataStoreLiteDb(name);
                case DataStoreType.LiteDbMemory:
                    return new NotificationsDataStoreLiteDb();
                default:
                    throw new ArgumentException("invalid data store type", nameof(dataStoreType));
            }
        }
    }
}
