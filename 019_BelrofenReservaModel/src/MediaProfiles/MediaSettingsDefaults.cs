/*
 * Fixed defaults for media profile settings, in the minutes or days that each name states,
 * covering meeting duration, booking horizon, confirmation windows and extensions.
 */
namespace Belrofen.Reserva.Model.MediaProfiles;

public static class MediaSettingsDefaults
{
    public const int DefaultDurationMinutes = 15;
    public const int DefaultTimeResolutionMinutes = 5;
    public const int DefaultMaximumAdvancedBookingDays = 7;
    public const int DefaultConfirmBeforeMinutes = 5;
    public const int DefaultConfirmAfterMinutes = 10;
    /// <summary>
    /// 360 minutes is six hours.
    /// </summary>
    public const int DefaultMaximumExtensionMinutes = 360;
    public const int DefaultUpcomingMeetingsDays = 7;
    public const int DefaultAppointmentStartingStatusMinutes = 5;
}
