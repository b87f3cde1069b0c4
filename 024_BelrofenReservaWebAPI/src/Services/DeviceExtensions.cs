using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;

namespace Belrofen.Reserva.WebAPI.Services
{
    public static class DeviceExtensions
    {
        // v3.0.2
        private readonly static Semver.SemVersion MediaWithFFRFix = new Semver.SemVersion(3, 0, 2);

        public static DeviceStatus GetDeviceStatus(this Device device)
        {
            var now = DateTime.UtcNow;
            // An unconfigured device is Pending no matter when it was last seen.
            if (!IsConfigured(device))
            {
                return DeviceStatus.Pending;
            }
            if (device.LastSeen.HasValue)
            {
                // Seen within the last 5 minutes counts as Online; within the last day, Overdue;
                // never seen or older, Offline.
                if (device.LastSeen.Value.AddMinutes(5) > now)
                {
                    return DeviceStatus.Online;
                }
            }
            if (device.LastSeen.HasValue)
            {
                if (now - device.LastSeen.Value < TimeSpan.FromDays(1))
                {
                    return DeviceStatus.Overdue;
                }
            }
            return DeviceStatus.Offline;
        }

        /// <summary>
        /// Is the device configured?
        /// 
        /// - We need a room list id reference to configure OutsideRoom devices
        /// - The device must have a resource id for OutsideRoom devices
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static bool IsConfigured(this Device device)
        {
            if (string.IsNullOrEmpty(device.RoomListId))
            {
                // Need a roomlist... or they'll be shown all available rooms
                return false;
            }

            var mediaVersion = device.GetMediaVersion();

            // Only OutsideRoom media at version 3.0.2 or later need a resource Id; missing media,
            // other media, or an unknown or older version count as configured once a room list is
            // set.
            return string.IsNullOrEmpty(device.Media) ||
                !device.Media.StartsWith("OutsideRoom") ||
                mediaVersion == null ||
                Semver.SemVersion.ComparePrecedence(mediaVersion, MediaWithFFRFix) < 0 ||
                !string.IsNullOrEmpty(device.ResourceId);

        }
    }
}
