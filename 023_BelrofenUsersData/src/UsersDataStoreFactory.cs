/*
 * Maps a DataStoreType to a concrete users store. LiteDb receives the given name and read-only
 * flag, Memory gets a store built with its parameterless constructor, and any other value throws
 * ArgumentException.
 */
using System;
using Belrofen.Common;
using Belrofen.Model.Configuration;

namespace Belrofen.Users.Data;

internal static class UsersDataStoreFactory
{
    public static IUsersDataStore Create(DataStoreType dataStoreType, string? name, bool readOnly = false)
    {
        switch (dataStoreType)
        {
            case DataStoreType.LiteDb:
                return new UsersDataStoreLiteDb(name, readOnly);
            case DataStoreType.Memory:
                return new UsersDataStoreLiteDb();
            default:
                throw new ArgumentException("invalid data store type", nameof(dataStoreType));
        }
    }
}
