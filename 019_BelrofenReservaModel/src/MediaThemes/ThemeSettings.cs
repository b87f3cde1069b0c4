/*
 * Stores one saved configuration: a media name and version, a selected theme, languages, clock
 * position, status colours and a logo. It can be assigned to groups and tags.
 * ThemeSettingsDefaults holds constant defaults: the Light theme, en-GB, Position.End and preset
 * colours.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Semver;

namespace Belrofen.Reserva.Model.MediaThemes;

public static class ThemeSettingsDefaults
{
    public const string DefaultSelectedTheme  = "Light";
    public const string DefaultPrimaryLanguage = "en-GB";
    public const Position DefaultClockPosition = Position.End;

    /// <summary>
    /// One shared instance with settable properties, so a change to it is seen by every holder.
    /// Clone it with the StatusColourDefinition copy constructor before editing colours.
    /// </summary>
    public static readonly StatusColourDefinition DefaultStatusColors = new StatusColourDefinition
    {
        Available = "#00C800",
        Occupied  = "#C80000",
        Starting  = "#D37700"
    };
}

public class ThemeSettings : Entity<ThemeSettings, string>, ITagAssignedItem, IGroupAssignedItem
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string MediaName { get; set; }
    public SemVersion MediaVersion { get; set; }
    public string SelectedTheme { get; set; }
    public IList<string> Languages { get; set; }
    public string PrimaryLanguage { get; set; }
    public Position? ClockPosition { get; set; }
    public StatusColourDefinition StatusColours { get; set; }
    public bool IsDefault { get; set; }
    public string LogoId { get; set; }
    public IList<Group> Groups { get; set; }
    public IList<Tag>  Tags   { get; set; }
    [JsonProperty("cdate")]
    public DateTime CreationDate { get; set; }
    [JsonProperty("mdate")]
    public DateTime ModifiedDate { get; set; }

    /// <summary>
    /// The same id is checked against both group ids and tag ids. A null list counts as no match,
    /// so with both lists null the result is false.
    /// </summary>
    public bool IsAssignedRoomList(string roomListId)
    {
        return (Groups is { } && Groups.Any(g => g.Id == roomListId)) ||
               (Tags is { } && Tags.Any(t => t.Id == roomListId));
    }

    /// <summary>
    /// True when Languages has any entry or PrimaryLanguage is non-empty. For example, an empty
    /// Languages list with PrimaryLanguage "en-GB" gives true.
    /// </summary>
    public bool HasLanguageSettings() => (Languages is not null && Languages.Any()) || !string.IsNullOrEmpty(PrimaryLanguage);
}
