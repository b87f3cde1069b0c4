/*
 * A room extending ResourceDTO with its group placement, combined-room flag, capacity, analytics
 * flag, its own and effective time zone and work hours, enabled and deleted flags, and a nested
 * RoomSummaryDTO.
 */
using static Belrofen.Common.DateUtils;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class RoomDTO : ResourceDTO
    {
        public string ParentGroupId { get; set; }

        public string GroupNamePath { get; set; }

        public bool IsCombo { get; set; }

        /// <summary>
        /// Nullable, so a room with no capacity given holds null rather than 0.
        /// </summary>
        public int? Capacity { get; set; }

        public bool AnalyticsEnabled { get; set; }

        public string TimeZone { get; set; }

        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; }

        public string EffectiveTimeZone { get; set; }

        public IDictionary<DayOfWeek, StartEndHours> EffectiveWorkHours { get; set; }

        public bool Enabled { get; set; }

        public bool Deleted { get; set; }

        public RoomSummaryDTO RoomSummary { get; set; }
    }
}
