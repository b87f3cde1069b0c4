/*
 * Turns a DataStoreType into a connection store. LiteDb opens the named file and passes readOnly
 * through. Memory builds a fresh in-memory store that ignores name and readOnly. Any other value
 * throws ArgumentException.
 */
using System;
using Belrofen.Common;
using Belrofen.Model.Configuration;

namespace Belrofen.Connection.Data
{
    internal static class ConnectionDataStoreFactory
    {
        public static IConnectionDataStore Create(DataStoreType dataStoreType, string name, bool readOnly = false)
        {
            switch (dataStoreType)
            {
                case DataStoreType.LiteDb:
                    return new ConnectionDataStoreLiteDb(name, readOnly);

                case DataStoreType.Memory:
                    return ConnectionDataStoreLiteDb.CreateInMemory();
            }

            throw new ArgumentException("invalid data store type", nameof(dataStoreType));
        }
    }
}
