using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// A media profile applies its Settings to the devices in the listed Groups and Tags. IsDefault
    /// marks the fallback profile.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class MediaProfileDTO
    {
        public string Id { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        public string Name { get; set; }

        public string Description { get; set; }

        public MediaSettingsDTO Settings { get; set; }

        public IList<string> Groups { get; set; }

        public IList<string> Tags { get; set; }

        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// Booking and display behaviour for a profile. The initialisers are the defaults used when
    /// JSON leaves a field out.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class MediaSettingsDTO
    {
        public bool ShowSettingsAction { get; set; } = true;

        public bool Extend { get; set; }

        public bool Create { get; set; }

        public bool Cancel { get; set; }

        public bool EndNow { get; set; }

        public bool CheckInEnabled { get; set; }

        public bool ShowOrganiser { get; set; }

        public bool ShowParentEvent { get; set; }

        public bool HideUpcomingAppointments { get; set; }

        public bool HideUpcomingAppointmentDetails { get; set; }

        public bool ShowUpNext { get; set; }

        public bool FindFreeRoomEnabled { get; set; }

        public bool FacilityErrorReporting { get; set; }

        public bool FacilityErrorReportingRequireAuthorisation { get; set; }

        /// <summary>
        /// Range checks only run when the DTO is validated, for example by model binding.
        /// Deserialisation alone does not enforce them.
        /// </summary>
        [Range(0, 366)]
        public int UpcomingMeetingsDays { get; set; } = 7;

        /// <summary>
        /// Durations are in minutes. The defaults give a 15-minute default booking chosen on a
        /// 5-minute grid.
        /// </summary>
        [Range(1, 60)]
        public int DefaultDurationMinutes { get; set; } = 15;

        [Range(1, 60)]
        public int TimeResolutionMinutes { get; set; } = 5;

        [Range(0, 366)]
        public int MaximumAdvancedBookingDays { get; set; } = 7;

        /// <summary>
        /// 43200 minutes is 30 days. The default is 360 minutes, which is 6 hours.
        /// </summary>
        [Range(0, 43200)]
        public int MaximumExtensionMinutes { get; set; } = 360;

        public bool AuthorisationRequired { get; set; }

        public bool LedStatusLightsEnabled { get; set; } = true;

        public bool ShowAppointmentStartingStatus { get; set; } = true;

        [Range(0, 60)]
        public int ShowAppointmentStartingStatusMinutes { get; set; } = 5;

        /// <summary>
        /// An Organiser must check-in this number of minutes within the start of their event.
        /// </summary>
        [Range(0, 1440)]
        public int ConfirmBeforeMinutes { get; set; } = 5;

        /// <summary>
        /// An Organiser must not check-in later than this number of minutes after the start of an event, or the event will become "available".
        /// This also acts as a time limit over which the event will auto-release if not ended first.
        /// </summary>
        [Range(0, 1440)]
        public int ConfirmAfterMinutes { get; set; } = 10;
    }
}
