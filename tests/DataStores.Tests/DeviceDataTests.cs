/*
 * Tests of the device store: upsert is keyed by serial number and merges into the stored record,
 * the older LastSeen moves to PreviouslySeen, and devices can be listed by resource, moved to
 * another resource and deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrofen.Common;
using Belrofen.Devices.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;

namespace DataStores.Tests
{
    public class DeviceDataTests
    {
        [Fact]
        public void DevicesUpsertBySerialAndMerge()
        {
            using var tmp = new TempDb();
            using var store = new DeviceData(DataStoreType.LiteDb, tmp.File("devices.db"));
            var firstSeen = DateTime.UtcNow.AddMinutes(-5);

            store.Upsert(new Device { Id = "SN1", IpAddress = "10.0.0.5", ResourceId = "room1", LastSeen = firstSeen });
            // The second SN1 has no IpAddress or ResourceId, so the merge keeps the stored ones
            // and takes the new Version and LastSeen.
            store.Upsert(new[] { new Device { Id = "SN1", Version = "2.0", LastSeen = DateTime.UtcNow }, new Device { Id = "SN2", ResourceId = "room2" } });

            var device = store.GetDevice("SN1");
            Assert.Equal("10.0.0.5", device.IpAddress);
            Assert.Equal("2.0", device.Version);
            // The tolerance of 1 ms allows for the stored time losing precision.
            Assert.Equal(firstSeen, device.PreviouslySeen.Value, TimeSpan.FromMilliseconds(1));
            Assert.Equal(2, store.GetDevices().Count());
            // SN2 belongs to room2, so room1 holds only SN1.
            Assert.Equal("SN1", store.GetDevices("room1").Single().Id);

            // This moves SN2 to room1, so room1 then holds both devices.
            store.SetCurrentResource(new[] { new KeyValuePair<string, DeviceResource>("SN2", new DeviceResource { ResourceId = "room1" }) });
            Assert.Equal(2, store.GetDevices("room1").Count());
            // An unknown serial throws instead of creating a device.
            Assert.Throws<DeviceNotFoundException>(() => store.SetCurrentResource(new[] { new KeyValuePair<string, DeviceResource>("SN9", new DeviceResource()) }));

            store.DeleteDevice("SN1");
            Assert.Null(store.GetDevice("SN1"));
        }
    }
}
