/*
 * Maps a DataStoreType to a concrete store: LiteDb gives a file-backed store opened at name,
 * Memory gives an in-memory LiteDB store, and any other value throws ArgumentException.
 */
using System;
using Belrofen.Common;
using Belrofen.Model.Configuration;

namespace Belrofen.Devices.Data
{
    internal static class DeviceDataStoreFactory
    {
        public static IDeviceDataStore Create(DataStoreType dataStoreType, string? name, bool readOnly = false)
        {
            switch (dataStoreType)
            {
                case DataStoreType.LiteDb:
                    return new DeviceDataStoreLiteDb(name!, readOnly);

                case DataStoreType.Memory:
                    return new DeviceDataStoreLiteDb();

                default:
                    throw new ArgumentException("invalid data store type", nameof(dataStoreType));
            }
        }
    }
}
