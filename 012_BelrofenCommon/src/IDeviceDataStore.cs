using System;
using System.Collections.Generic;
using Belrofen.Model;

namespace Belrofen.Common
{
    /// <summary>
    /// Data store of devices
    /// </summary>
    public interface IDeviceDataStore : IDisposable
    {
        /// <summary>
        /// Add or update a file
        /// </summary>
        /// <param name="device"></param>
        void Upsert(Device device);
        /// <summary>
        /// Add / Update multiple documents
        /// </summary>
        /// <param name="devices"></param>
        void Upsert(IEnumerable<Device> devices);
        /// <summary>
        /// Set CurrentResouce
        /// </summary>
        /// <param name="id"></param>
        /// <param name="resourceInfo"></param>
        void SetCurrentResource(string id, DeviceResource resourceInfo);
        /// <summary>
        /// Set CurrentResource for multiple devices
        /// </summary>
        /// <param name="updateValues"></param>
        void SetCurrentResource(IEnumerable<KeyValuePair<string , DeviceResource>> updateValues);
        /// <summary>
        /// Get all devices, optionally by resourceId
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        IEnumerable<Device> GetDevices(string resourceId = null);
        /// <summary>
        /// Get device by Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Device GetDevice(string id);
        /// <summary>
        /// Get all offline devices, opotionally only from the given set of resource Ids
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        IEnumerable<Device> GetOfflineDevices(IEnumerable<string> resources = null);
        /// <summary>
        /// Delete device
        /// </summary>
        /// <param name="id"></param>
        void DeleteDevice(string id);
        /// <summary>
        /// Delete multiple devices
        /// </summary>
        /// <param name="deviceIds"></param>
        void DeleteDevices(IEnumerable<string> deviceIds);

        /// <summary>
        /// Get rid of old devices
        /// </summary>
        void Tidy();
    }
}
