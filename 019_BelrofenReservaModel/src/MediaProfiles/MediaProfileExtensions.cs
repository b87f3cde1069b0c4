/*
 * Returns the first profile flagged IsDefault, or a new MediaProfile when none is flagged or the
 * sequence is empty.
 */
namespace Belrofen.Reserva.Model.MediaProfiles;

public static class MediaProfileExtensions
{
    public static MediaProfile DefaultProfile(this IEnumerable<MediaProfile> profiles)
        => profiles.FirstOrDefault(p => p.IsDefault) ?? new MediaProfile();
}
