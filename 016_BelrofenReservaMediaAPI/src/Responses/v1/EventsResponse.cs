/*
 * Shapes calendar data for room displays into JSON. EventsResponse wraps per-resource
 * ResourceEvents lists and a RoomDisplaySettings block, and EventResponse copies one EventDetail
 * into read-only fields ready for serialization. Explicit snake_case names replace the camelCase
 * default on a property-by-property basis. Members marked to ignore nulls are left out of the
 * output when null. GenerateChecksum hashes the object as it stands when called, so it belongs
 * after every other field is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.MediaAPI.Responses.v1
{
    /// <summary>
    /// Top-level payload for one query; Resource is dropped from the JSON when null rather than
    /// written as null.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class EventsResponse
    {
        [JsonProperty("product_version")]
        public string ProductVersion { get; set; }

        [JsonProperty("query_source")]
        public string QuerySource { get; set; }

        [Obsolete]
        public int Counter { get; set; }

        [JsonProperty("query_time")]
        public DateTime QueryTime { get; set; }

        public string Checksum { get; set; }

        [JsonProperty("last_update")]
        public DateTime LastUpdate { get; set; }

        [JsonProperty("last_result")]
        public bool LastResult { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<ResourceEvents> Resource { get; set; }

        public RoomDisplaySettings Settings { get; set; }

        public void GenerateChecksum()
        {
            // Nulling the old value first keeps a previous checksum from feeding into the new
            // hash.
            Checksum = null;
            Checksum = JsonUtils.GenerateChecksum(this);
        }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ResourceEvents
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public ResourceAccess Access { get; set; }

        public IEnumerable<EventResponse> Event { get; set; }
    }

    /// <summary>
    /// Display behaviour flags and limits sent to the device; members without a JsonProperty name
    /// come out in camelCase, for example ShowOrganiser as showOrganiser, while the rest use the
    /// snake_case names given.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class RoomDisplaySettings
    {
        public string Profile { get; set; }

        public bool Extend { get; set; }

        public bool Create { get; set; }

        public bool Cancel { get; set; }

        [JsonProperty("endnow")]
        public bool EndNow { get; set; }

        [JsonProperty("confirm_required")]
        public bool ConfirmRequired { get; set; }

        [JsonProperty("show_setting_action")]
        public bool ShowSettingsAction { get; set; }

        public bool ShowOrganiser { get; set; }

        public bool ShowParentEvent { get; set; }

        public bool HideUpcomingAppointments { get; set; }

        public bool HideUpcomingAppointmentDetails { get; set; }

        public int UpcomingMeetingsDays { get; set; }

        public bool ShowUpNext { get; set; }

        [Obsolete]
        public string Locale { get; set; }

        [JsonProperty("default_duration_minutes")]
        public int DefaultDurationMinutes { get; set; }

        [JsonProperty("duration_resolution_minutes")]
        [Obsolete]
        public int DurationResolutionMinutes { get; set; }

        [JsonProperty("time_resolution_minutes")]
        public int TimeResolutionMinutes { get; set; }

        public int MaximumAdvancedBookingDays { get; set; }

        [JsonProperty("maximum_extension_minutes")]
        public int MaximumExtensionMinutes { get; set; }

        public bool FindFreeRoomEnabled { get; set; }

        public bool FacilityErrorReporting { get; set; }

        public bool FacilityErrorReportingRequireAuthorisation { get; set; }

        public bool AuthorisationRequired { get; set; }

        public bool NfcAuthorisationEnabled { get; set; }

        public bool LedStatusLightsEnabled { get; set; }

        public bool ShowAppointmentStartingStatus { get; set; }

        public int ShowAppointmentStartingStatusMinutes { get; set; }

        /// <summary>
        /// Working days and hours pass through as plain strings, with no parsing or validation
        /// here.
        /// </summary>
        [JsonProperty("working_days")]
        public IEnumerable<string> WorkingDays { get; set; }

        [JsonProperty("working_start")]
        public string WorkingStart { get; set; }

        [JsonProperty("working_end")]
        public string WorkingEnd { get; set; }


        [JsonProperty("confirm_before_minutes")]
        public int ConfirmBeforeMinutes { get; set; }

        [JsonProperty("confirm_after_minutes")]
        public int ConfirmAfterMinutes { get; set; }
    }

    /// <summary>
    /// One event as a display receives it. Type and MeetingStatus start as "single" and "scheduled"
    /// and are replaced only by the EventDetail constructor; every other property is get-only and
    /// set nowhere else.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class EventResponse
    {
        public string Type { get; } = "single";

        [JsonProperty("meeting_status")]
        public string MeetingStatus { get; } = "scheduled";

        /// <summary>
        /// Leaves every field at its default: fields marked to ignore nulls are omitted, while uid,
        /// sourceId and subject are written as null.
        /// </summary>
        public EventResponse()
        {
        }

        /// <summary>
        /// A null eventDetail throws NullReferenceException because it is dereferenced without a
        /// check; a missing Organiser only leaves from_name and from_email out.
        /// </summary>
        public EventResponse(EventDetail eventDetail)
        {
            Uid = eventDetail.Uid;
            RoomId = eventDetail.RoomId;
            SourceId = eventDetail.SourceId;
            Subject = eventDetail.Subject;
            ParentEventName = eventDetail.ParentEventName;
            FromName = eventDetail.Organiser?.Name;
            FromEmail = eventDetail.Organiser?.Email;

            // Both flags stay false when Invitees is null, which keeps the joins below from
            // touching a null collection.
            var hasRequired = eventDetail.Invitees != null && eventDetail.Invitees.Any(i => i.IsRequired);
            var hasOptional = eventDetail.Invitees != null && eventDetail.Invitees.Any(i => !i.IsRequired);
            
            if (hasRequired)
            {
                // Names are joined with semicolons in list order; for invitees A required, B
                // optional and C required, Required becomes "A;C" and Optional becomes "B".
                Required = string.Join(";", eventDetail.Invitees.Where(i => i.IsRequired).Select(i => i.Name));
            }
            if (hasOptional)
            {
                Optional = string.Join(";", eventDetail.Invitees.Where(i => !i.IsRequired).Select(i => i.Name));
            }

            StartTime = eventDetail.StartTime;
            EndTime = eventDetail.EndTime;
            AllDay = eventDetail.AllDay;
            // All-day events also get date-only strings. Each time goes through ToLocalTime, so
            // the server's time zone decides the day, and a value of Unspecified kind is treated
            // as UTC. The result is formatted as year-month-day followed by a literal T, and a
            // null time gives an empty string.
            if (AllDay)
            {
                StartDate = StartTime?.ToLocalTime().ToString("yyyy-MM-ddT", System.Globalization.CultureInfo.InvariantCulture) ?? "";
                EndDate = EndTime?.ToLocalTime().ToString("yyyy-MM-ddT", System.Globalization.CultureInfo.InvariantCulture) ?? "";
            }
            // Setup and breakdown arrive in minutes and are sent in milliseconds: 15 minutes
            // becomes 15 * 60 * 1000 = 900000.
            BreakdownTime = eventDetail.BreakdownTime * 60 * 1000;
            SetupTime = eventDetail.SetupTime * 60 * 1000;
            Confirmed = eventDetail.Confirmed;
            Private = eventDetail.Private;
            Type = eventDetail.Type;
            // Only two statuses come out of this constructor: "cancelled" when the source is
            // cancelled, otherwise "scheduled".
            MeetingStatus = eventDetail.Cancelled ? "cancelled" : "scheduled";
            Location = eventDetail.Location;
            RoomNameOverride = eventDetail.RoomNameOverride;
            TextDescription = eventDetail.Description;

            // A null or empty invitee list leaves Invitees null, so it is omitted from the JSON.
            // Otherwise the entries are copied into a new list, and later changes to the source
            // collection do not show up here.
            if (eventDetail.Invitees != null && eventDetail.Invitees.Any())
            {
                Invitees = new List<Invitee>(eventDetail.Invitees);
            }
        }

        public string Uid { get; }

        /// <summary>
        /// Readable by code holding the object but never written to the JSON.
        /// </summary>
        [JsonIgnore]
        public string RoomId { get; }

        public string SourceId { get; }

        public string Subject { get; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParentEventName { get; }

        [JsonProperty("from_name", NullValueHandling = NullValueHandling.Ignore)]
        public string FromName { get; }

        [JsonProperty("from_email", NullValueHandling = NullValueHandling.Ignore)]
        public string FromEmail { get; }

        /// <summary>
        /// Semicolon-joined lists of invitee names, filled only when matching invitees exist;
        /// Invitees carries the same people in structured form.
        /// </summary>
        [Obsolete]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Required { get; }

        [Obsolete]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Optional { get; }

        [JsonProperty("start_time", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StartTime { get; }

        [JsonProperty("end_time", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? EndTime { get; }

        /// <summary>
        /// Set only for all-day events; for other events both date fields are null and left out.
        /// </summary>
        [JsonProperty("start_date", NullValueHandling = NullValueHandling.Ignore)]
        public string StartDate { get; }

        [JsonProperty("end_date", NullValueHandling = NullValueHandling.Ignore)]
        public string EndDate { get; }

        [JsonProperty("all_day")]
        public bool AllDay { get; }

        public bool Confirmed { get; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Location { get; }

        [JsonProperty("room_name_override", NullValueHandling = NullValueHandling.Ignore)]
        public string RoomNameOverride { get; }

        public bool Private { get; }

        [JsonProperty("text_description", NullValueHandling = NullValueHandling.Ignore)]
        public string TextDescription { get; }


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<Invitee> Invitees { get; }

        /// <summary>
        /// Holds milliseconds converted from minutes in the constructor, and is written even when
        /// zero, as is SetupTime.
        /// </summary>
        public int BreakdownTime { get; }

        public int SetupTime { get; }
    }
}
