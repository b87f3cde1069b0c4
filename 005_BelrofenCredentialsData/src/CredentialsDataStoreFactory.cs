/*
 * Maps a DataStoreType to a LiteDB-backed store: File uses a database file at the given path, and
 * Memory builds a fresh stream-backed store, ignoring name and readOnly. Any other value throws
 * ArgumentException.
 */
using System;
using Belrofen.Common;
using Belrofen.Model.Configuration;

namespace Belrofen.Credentials.Data
{
    internal static class CredentialsDataStoreFactory
    {
        public static ICredentialsDataStore Create(DataStoreType dataStoreType, string name, bool readOnly = false)
        {
            switch (dataStoreType)
            {
                case DataStoreType.File:
                    return new CredentialsDataStoreLiteDb(name, readOnly);

                case DataStoreType.Memory:
                    return CredentialsDataStoreLiteDb.CreateInMemory();
            }

            throw new ArgumentException("invalid data store type", nameof(dataStoreType));
        }
    }
}
