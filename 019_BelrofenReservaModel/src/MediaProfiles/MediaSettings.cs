/*
 * Holds one profile's display and booking options as a JSON-serialisable object whose property
 * initialisers supply the defaults. ReadOnly switches off the five booking-action flags in place.
 * Equals and GetHashCode give value semantics over the base entity comparison plus every property,
 * so both must cover the same set of members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;
using System;

namespace Belrofen.Reserva.Model.MediaProfiles
{
    /// <summary>
    /// The camel-case naming strategy writes CheckInEnabled as "checkInEnabled". Keys missing from
    /// incoming JSON leave the initialiser values in place.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class MediaSettings : Entity<MediaSettings>, IEquatable<MediaSettings>
    {
        /// <summary>
        /// Most flags default to true, so a fresh instance permits every action until it is told
        /// otherwise.
        /// </summary>
        public bool Extend { get; set; } = true;
        public bool Create { get; set; } = true;
        public bool Cancel { get; set; } = true;
        public bool EndNow { get; set; } = true;
        public bool CheckInEnabled { get; set; } = true;
        public bool ShowSettingsAction { get; set; } = true;
        public int UpcomingMeetingsDays { get; set; } = 7;
        public int DefaultDurationMinutes { get; set; } = 15;
        public int TimeResolutionMinutes { get; set; } = 5;
        public int MaximumAdvancedBookingDays { get; set; } = 7;
        /// <summary>
        /// 360 minutes allows an extension of up to six hours.
        /// </summary>
        public int MaximumExtensionMinutes { get; set; } = 360;
        /// <summary>
        /// These two properties have no initialiser, so they start false, just like the explicit
        /// false defaults further down.
        /// </summary>
        public bool ShowOrganiser { get; set; }
        public bool ShowParentEvent { get; set; }
        public bool FacilityErrorReporting { get; set; } = true;
        public bool LedStatusLightsEnabled { get; set; } = true;
        public bool ShowAppointmentStartingStatus { get; set; } = true;
        public int ShowAppointmentStartingStatusMinutes { get; set; } = 5;
        public int ConfirmBeforeMinutes { get; set; } = 5;
        public int ConfirmAfterMinutes { get; set; } = 10;
        public bool HideUpcomingAppointments { get; set; } = false;
        public bool HideUpcomingAppointmentDetails { get; set; } = false;
        public bool ShowUpNext { get; set; } = false;
        public bool FindFreeRoomEnabled { get; set; } = false;
        public bool FacilityErrorReportingRequireAuthorisation { get; set; } = false;
        public bool AuthorisationRequired { get; set; } = false;

        /// <summary>
        /// Only Extend, EndNow, Create, Cancel and CheckInEnabled are cleared. ShowSettingsAction
        /// and the display options keep their values. Nothing here sets the flags back to true.
        /// </summary>
        public void ReadOnly()
        {
            Extend = EndNow = Create = Cancel = CheckInEnabled = false;
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so the property comparisons run only after
        /// base.Equals returns true. A property added to the class must also be added here and in
        /// GetHashCode.
        /// </summary>
        public bool Equals(MediaSettings other)
        {
            return base.Equals(other) &&
                CheckInEnabled == other.CheckInEnabled &&
                Extend == other.Extend &&
                Create == other.Create &&
                Cancel == other.Cancel &&
                EndNow == other.EndNow &&
                ShowSettingsAction == other.ShowSettingsAction &&
                ShowOrganiser == other.ShowOrganiser &&
                ShowParentEvent == other.ShowParentEvent &&
                HideUpcomingAppointments == other.HideUpcomingAppointments &&
                HideUpcomingAppointmentDetails == other.HideUpcomingAppointmentDetails &&
                UpcomingMeetingsDays == other.UpcomingMeetingsDays &&
                ShowUpNext == other.ShowUpNext &&
                DefaultDurationMinutes == other.DefaultDurationMinutes &&
                TimeResolutionMinutes == other.TimeResolutionMinutes &&
                MaximumAdvancedBookingDays == other.MaximumAdvancedBookingDays &&
                MaximumExtensionMinutes == other.MaximumExtensionMinutes &&
                FindFreeRoomEnabled == other.FindFreeRoomEnabled &&
                FacilityErrorReporting == other.FacilityErrorReporting &&
                FacilityErrorReportingRequireAuthorisation == other.FacilityErrorReportingRequireAuthorisation &&
                AuthorisationRequired == other.AuthorisationRequired &&
                LedStatusLightsEnabled == other.LedStatusLightsEnabled &&
                ShowAppointmentStartingStatus == other.ShowAppointmentStartingStatus &&
                ShowAppointmentStartingStatusMinutes == other.ShowAppointmentStartingStatusMinutes &&
                ConfirmBeforeMinutes == other.ConfirmBeforeMinutes&&
                ConfirmAfterMinutes == other.ConfirmAfterMinutes;
        }

        public override bool Equals(object obj)
        {
            // A null argument, or one of another type, is turned into null by the cast and handed
            // to the typed overload.
            return Equals(obj as MediaSettings);
        }

        public override int GetHashCode()
        {
            // The hash mixes in the base hash and then the same properties that Equals compares,
            // so equal instances produce equal hashes.
            HashCode hash = new HashCode();
            // Changing any property, for example through ReadOnly, changes the result. An instance
            // already stored in a hash-based collection should not be mutated.
            hash.Add(base.GetHashCode());
            hash.Add(CheckInEnabled);
            hash.Add(Extend);
            hash.Add(Create);
            hash.Add(Cancel);
            hash.Add(EndNow);
            hash.Add(ShowSettingsAction);
            hash.Add(ShowOrganiser);
            hash.Add(ShowParentEvent);
            hash.Add(HideUpcomingAppointments);
            hash.Add(HideUpcomingAppointmentDetails);
            hash.Add(UpcomingMeetingsDays);
            hash.Add(ShowUpNext);
            hash.Add(DefaultDurationMinutes);
            hash.Add(TimeResolutionMinutes);
            hash.Add(MaximumAdvancedBookingDays);
            hash.Add(MaximumExtensionMinutes);
            hash.Add(FindFreeRoomEnabled);
            hash.Add(FacilityErrorReporting);
            hash.Add(FacilityErrorReportingRequireAuthorisation);
            hash.Add(AuthorisationRequired);
            hash.Add(LedStatusLightsEnabled);
            hash.Add(ShowAppointmentStartingStatus);
            hash.Add(ShowAppointmentStartingStatusMinutes);
            hash.Add(ConfirmBeforeMinutes);
            hash.Add(ConfirmAfterMinutes);
            // The order of the Add calls affects the value produced, so the order must stay the
            // same wherever hashes are compared.
            return hash.ToHashCode();
        }
    }
}
