using Belrofen.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using System.ComponentModel.DataAnnotations;


namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// A facility in one room, together with its issue-reporting and notification flags.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class RoomFacilityDTO
    {
        public string Id { get; set; }

        public bool Enabled { get; set; } = true;

        public string RoomId { get; set; }

        public RoomFacility.FacilityType Type { get; set; }
        /// <summary>
        /// Description and HasQuantity are computed from Type, so they are written out but never
        /// read back.
        /// </summary>
        public string Description => Type.GetDescription();

        /// <summary>
        /// At least 1 when validated. The value is only meaningful when HasQuantity is true, which
        /// is the case for Seat.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int Quantity { get; set; } = 1;
        public bool HasQuantity => Type == RoomFacility.FacilityType.Seat;

        public bool IssueReporting { get; set; } = true;

        public bool NotifyServiceDesk { get; set; } = true;

        public bool NotifyOrganiser { get; set; } = true;

        public bool Visible { get; set; } = true;

        [JsonProperty("cdate")]
        public DateTime? CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Return a list of all facility types with default values.
        /// </summary>
        public static IEnumerable<RoomFacilityDTO> GetDefaults(string roomId = null)
            => Enum.GetValues(typeof(RoomFacility.FacilityType)).Cast<RoomFacility.FacilityType>().Select(facilityType => new RoomFacilityDTO
            {
                Id = $"Temp-{Guid.NewGuid()}",
                RoomId = roomId,
                Enabled = false,
                Type = facilityType,
                Visible = facilityType != RoomFacility.FacilityType.RoomType // The room facility is always enabled.
            });
    }
}
