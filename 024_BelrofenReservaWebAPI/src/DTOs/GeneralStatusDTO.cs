/*
 * A flat set of counts summarising the installation: connections, rooms, devices by state, groups,
 * tags, issues, profiles, theme settings and room users.
 */
namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class GeneralStatusDTO
    {
        /// <summary>
        /// Every count is a plain int, so a count that is never assigned serializes as 0 rather
        /// than being left out.
        /// </summary>
        public int EnabledConnections { get; set; }
        public int Connections { get; set; }
        public int EnabledRooms { get; set; }
        public int ConnectedDevices { get; set; }
        public int MissingDevices { get; set; }
        public int OfflineDevices { get; set; }
        public int PendingDevices { get; set; }
        public int Rooms { get; set; }
        public int UngroupedEnabledRooms { get; set; }
        public int UngroupedRooms { get; set; }
        public int Groups { get; set; }
        public int Tags { get; set; }
        public int UnresolvedIssues { get; set; }
        public int Issues { get; set; }
        public int Profiles { get; set; }
        public int ThemeSettings { get; set; }
        public int RoomUsers { get; set; }
    }
}
