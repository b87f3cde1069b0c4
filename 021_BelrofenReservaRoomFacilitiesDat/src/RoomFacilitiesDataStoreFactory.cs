/*
 * Turns a data store type into a room facilities store: a file store gets the caller's name and
 * read-only flag, a memory store gets no arguments.
 */
using System;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
namespace Belrofen.Reserva.RoomFacilities.Data;

internal static class RoomFacilitiesDataStoreFactory
{
    public static IRoomFacilitiesDataStore Create(DataStoreType dataStoreType, string? name = null, bool readOnly = false)
    {
        switch (dataStoreType)
        {
            case DataStoreType.LiteDbFile:
                return new RoomFacilitiesDataStoreLiteDb(name, readOnly);
            case DataStoreType.LiteDbMemory:
                // Name and readOnly are ignored for this case.
                return new RoomFacilitiesDataStoreLiteDb();
            default:
                // Any other value, including an undefined cast to the enum, throws instead of
                // returning null.
                throw new ArgumentException("invalid data store type", nameof(dataStoreType));
        }
    }
}
