/*
 * Wraps a device store chosen at construction and forwards every read, write and cleanup call to
 * it unchanged. The constructors pass a store type, a name and a read-only flag to
 * DeviceDataStoreFactory, either directly or taken from a DataStore configuration object. Each
 * public method first checks that the inner store exists and throws DeviceDataStoreException
 * otherwise. Disposing this wrapper disposes the inner store, which also owns any open database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;

namespace Belrofen.Devices.Data
{
    public class DeviceData : IDeviceDataStore, IDisposable
    {
        /// <summary>
        /// Set once by a constructor and never replaced, so every call on this wrapper reaches the
        /// same underlying store instance.
        /// </summary>
        private readonly IDeviceDataStore? _deviceDataStore;

        /// <param name="readOnly">open database as read only (no writes)</param>
        public DeviceData(DataStoreType dataStoreType = DataStoreType.LiteDb, string? name = null, bool readOnly = false)
        {
            // With the default LiteDb type, name must be a non-empty file path, or the LiteDB
            // store constructor throws ArgumentNullException; the Memory type ignores both name
            // and readOnly.
            _deviceDataStore = DeviceDataStoreFactory.Create(dataStoreType, name, readOnly);
        }

        /// <param name="readOnly">open database as read only (no writes)</param>
        public DeviceData(DataStore dataStoreConfig, bool readOnly = false)
        {
            // Only DataStoreType and DataStoreName are read from the configuration; readOnly still
            // comes from the caller.
            _deviceDataStore = DeviceDataStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName, readOnly);
        }

        /// <inheritdoc />
        public void Upsert(Device device)
        {
            // The same guard opens every forwarding method, so a missing inner store fails with
            // DeviceDataStoreException rather than a NullReferenceException.
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.Upsert(device);
        }

        /// <inheritdoc />
        public void Upsert(IEnumerable<Device> devices)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.Upsert(devices);
        }

        /// <inheritdoc />
        public void SetCurrentResource(string id, DeviceResource resourceInfo)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.SetCurrentResource(id, resourceInfo);
        }

        /// <inheritdoc />
        public void SetCurrentResource(IEnumerable<KeyValuePair<string, DeviceResource>> updateValues)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.SetCurrentResource(updateValues);
        }

        /// <inheritdoc />
        public IEnumerable<Device> GetDevices(string? resourceId = null)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            return _deviceDataStore.GetDevices(resourceId);
        }

        /// <inheritdoc />
        public Device? GetDevice(string id)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            return _deviceDataStore.GetDevice(id);
        }

        /// <inheritdoc />
        public IEnumerable<Device>? GetOfflineDevices(IEnumerable<string>? resources = null)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            return _deviceDataStore.GetOfflineDevices(resources);
        }

        /// <inheritdoc />
        public void DeleteDevice(string id)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.DeleteDevice(id);
        }

        /// <inheritdoc />
        public void DeleteDevices(IEnumerable<string> deviceIds)
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.DeleteDevices(deviceIds);
        }

        /// <inheritdoc />
        public void Tidy()
        {
            if (_deviceDataStore is null)
                throw new DeviceDataStoreException("Device data store not initialised");

            _deviceDataStore.Tidy();
        }

        #region IDisposable implementation

        private bool disposedValue;

        /// <summary>
        /// The disposedValue flag makes repeated Dispose calls harmless: the inner store is
        /// disposed on the first call only, and only when called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _deviceDataStore?.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable implementation
    }
}
