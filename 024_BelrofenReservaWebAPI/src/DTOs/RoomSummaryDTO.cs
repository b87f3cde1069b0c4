/*
 * Per-room summary: counts of unresolved issues and offline devices, plus the room's resource
 * status and sync status. RoomDTO nests it as RoomSummary.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class RoomSummaryDTO
    {
        public string RoomId { get; set; }

        public int UnresolvedIssues { get; set; }

        public int OfflineDevices { get; set; }

        public ResourceStatus Status { get; set; }

        public ResourceSyncStatus SyncStatus { get; set; }
    }
}
