using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Model;
using System.Diagnostics.CodeAnalysis;
using static Belrofen.Common.DateUtils;

namespace Belrofen.Reserva.Model.RoomFacilities
{
    /// <summary>
    /// Room information (without work hours as they depend on parent groups)
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Room : Resource, IEquatable<Room>
    {
        /// <summary>
        /// Default room start time 00:00:00 for every day of the week
        /// </summary>
        private readonly static TimeSpan DefaultStart = TimeSpan.FromHours(0);

        /// <summary>
        /// Default room end time 23:59:00 for every day of the week
        /// </summary>
        private static readonly TimeSpan DefaultEnd = TimeSpan.FromHours(23).Add(TimeSpan.FromMinutes(59));

        /// <summary>
        /// List of default work hours used when neither the current room or parents have any
        /// </summary>
        public static readonly IDictionary<DayOfWeek, StartEndHours> WorkHourDefaults = new Dictionary<DayOfWeek, StartEndHours>()
        {
            { DayOfWeek.Monday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
            { DayOfWeek.Tuesday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
            { DayOfWeek.Wednesday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
            { DayOfWeek.Thursday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
            { DayOfWeek.Friday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
            { DayOfWeek.Saturday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
            { DayOfWeek.Sunday, new StartEndHours() { Start = DefaultStart, End = DefaultEnd } },
        };

        /// <summary>
        /// The local IANA time zone id as calculated from <code>TimeZoneInfo.Local</code>
        /// </summary>
        private static readonly string DefaultTimeZone = DateUtils.GetIanaTimeZoneId(TimeZoneInfo.Local.Id);

        public Room() : base() { }

        /// <summary>
        /// Lists and dictionaries get new containers, but ParentGroup and the RoomFacility and
        /// StartEndHours elements are not cloned, so both rooms share them. A null Facilities or
        /// work-hours dictionary stays null on the copy.
        /// </summary>
        public Room(Room other) : base(other)
        {
            ParentGroup = other.ParentGroup;
            GroupNamePath = other.GroupNamePath;
            IsCombo = other.IsCombo;
            DataSource = other.DataSource;
            Access = other.Access;
            if (other.Facilities != null)
            {
                Facilities = new List<RoomFacility>(other.Facilities);
            }
            AnalyticsEnabled = other.AnalyticsEnabled;
            TimeZone = other.TimeZone;
            EffectiveTimeZone = other.EffectiveTimeZone;
            if (other.WorkHours != null)
            {
                WorkHours = new Dictionary<DayOfWeek, StartEndHours>(other.WorkHours);
            }
            if (other.EffectiveWorkHours != null)
            {
                EffectiveWorkHours = new Dictionary<DayOfWeek, StartEndHours>(other.EffectiveWorkHours);
            }
            Enabled = other.Enabled;
            Deleted = other.Deleted;
            Initialised = other.Initialised;
        }

        /// <summary>
        /// The group to which current room belongs
        /// </summary>
        public Group ParentGroup { get; set; } = default!;

        /// <summary>
        /// Display name path
        /// </summary>
        public string GroupNamePath { get; set; } = default!;

        /// <summary>
        /// Is this an actual room or is it a combo
        /// </summary>
        public bool IsCombo { get; set; }

        public string DataSource { get; set; } = default!;

        /// <summary>
        /// Optional access setting for room
        /// </summary>
        public ResourceAccess? Access { get; set; }

        /// <summary>
        /// List of available facilities
        /// </summary>
        public IList<RoomFacility> Facilities { get; set; } = default!;

        /// <summary>
        /// Sum of Quantity over all Seat facilities, e.g. seats of 4 and 6 plus a screen give 10.
        /// Null, not 0, when Facilities is null or holds no Seat entry, while a Seat with Quantity
        /// 0 gives 0.
        /// </summary>
        public int? Capacity
        {
            get
            {
                int? seats = null;
                if (Facilities != null)
                {
                    if (Facilities.Any(f => f.Type == RoomFacility.FacilityType.Seat))
                    {
                        seats = Facilities.Where(f => f.Type == RoomFacility.FacilityType.Seat).Select(f => f.Quantity).Sum();
                    }
                }

                return seats;
            }
        }

        /// <summary>
        /// False if analytics are explicitly disabled for this room, regardless of parent group preferences
        /// </summary>
        public bool AnalyticsEnabled { get; set; }

        /// <summary>
        /// Room specific time zone
        /// </summary>
        public string TimeZone { get; set; } = default!;

        /// <summary>
        /// Normal work hours for the week.
        /// </summary>
        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; } = default!;

        /// <summary>
        /// Effective time zone calculated from this room or one of its parents. 
        /// Still can be null if neither the room or any parent have a timeZone specified
        /// </summary>
        public string EffectiveTimeZone { get; set; } = default!;

        /// <summary>
        /// Effective work hours calculated from this room or one of its parents
        /// </summary>
        public IDictionary<DayOfWeek, StartEndHours> EffectiveWorkHours { get; set; } = default!;

        /// <summary>
        /// True if bookings are possible otherwise false
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// True if this room is deleted
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// True if metadata is initialised for this room. We have ad-hoc provision to create groups and
        /// rooms so we need to understand if the metadata (work hours, time zone etc.) is initialised for a newly created
        /// ad-hoc entry.
        /// </summary>
        public bool Initialised { get; set; }

        /// <summary>
        /// Calculates effective time zone and work hours.
        /// </summary>
        public void PopulateEffectiveProperties()
        {
            // The hierarchy is searched first and the defaults are applied only after it, so
            // values set on the room or a parent always win over them.
            PopulateEffectiveTimeZone();
            PopulateEffectiveWorkHours();
            PopulateGroupNamePath();

            // The default is the process-local zone, resolved once when the type is first used.
            if (string.IsNullOrEmpty(EffectiveTimeZone))
            {
                EffectiveTimeZone = DefaultTimeZone;
            }

            if (EffectiveWorkHours == null || !EffectiveWorkHours.Any())
            {
                // This assigns the shared static dictionary itself, so changing one room's
                // EffectiveWorkHours afterwards changes the defaults for every room.
                EffectiveWorkHours = WorkHourDefaults;
            }
        }

        /// <summary>
        /// The nearest non-empty TimeZone wins, first on the room and then up the parents, and an
        /// empty string counts as unset. If none is found, EffectiveTimeZone is left at its
        /// previous value, not cleared.
        /// </summary>
        private void PopulateEffectiveTimeZone()
        {
            if (!string.IsNullOrEmpty(TimeZone))
            {
                EffectiveTimeZone = TimeZone;
            }
            else if (ParentGroup != null)
            {
                PopulateEffectiveTimeZone(ParentGroup);
            }
        }

        /// <summary>
        /// Recursion depth equals the group depth, and the parent chain must end for this to
        /// return.
        /// </summary>
        private void PopulateEffectiveTimeZone(Group group)
        {
            if (!string.IsNullOrEmpty(group.TimeZone))
            {
                EffectiveTimeZone = group.TimeZone;
            }
            else if (group.ParentGroup != null)
            {
                PopulateEffectiveTimeZone(group.ParentGroup);
            }
        }

        /// <summary>
        /// An empty dictionary defers to parents just like null. The chosen dictionary is
        /// referenced, not copied, so later edits to it show through.
        /// </summary>
        private void PopulateEffectiveWorkHours()
        {
            if (WorkHours != null && WorkHours.Any())
            {
                EffectiveWorkHours = WorkHours;
            }
            else if (ParentGroup != null)
            {
                PopulateEffectiveWorkHours(ParentGroup);
            }
        }

        private void PopulateEffectiveWorkHours(Group group)
        {
            if (group.WorkHours != null && group.WorkHours.Any())
            {
                EffectiveWorkHours = group.WorkHours;
            }
            else if (group.ParentGroup != null)
            {
                PopulateEffectiveWorkHours(group.ParentGroup);
            }
        }

        /// <summary>
        /// The stack reverses the upward walk, so the root comes first, e.g. "Building A -&gt;
        /// Floor 2". The room's own name is not included, and with no parent GroupNamePath keeps
        /// its old value.
        /// </summary>
        private void PopulateGroupNamePath()
        {
            Stack<string> path = new();
            Group? group = ParentGroup;
            while (group != null)
            {
                path.Push(group.DisplayName);
                group = group.ParentGroup;
            }

            if (path.Any())
            {
                GroupNamePath = string.Join(" -> ", path);
            }
        }

        /// <summary>
        /// Derived values (Capacity, EffectiveTimeZone, EffectiveWorkHours, GroupNamePath) and
        /// Access are not compared. The parent is matched by Id only, and other is dereferenced
        /// only after base.Equals has accepted it.
        /// </summary>
        public bool Equals(Room? other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            return ParentGroup?.Id == other!.ParentGroup?.Id &&
                   Description == other.Description &&
                   DataSource == other.DataSource &&
                   IsCombo == other.IsCombo &&
                   TimeZone == other.TimeZone &&
                   AnalyticsEnabled == other.AnalyticsEnabled &&
                   Enabled == other.Enabled &&
                   Deleted == other.Deleted &&
                   Initialised == other.Initialised &&
                   Facilities.NullableSequenceEqual(other.Facilities) &&
                   WorkHours.NullableSequenceEqual(other.WorkHours);
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as Room);
        }

        /// <summary>
        /// This hashes the same fields Equals compares. Facilities are hashed in list order, and
        /// WorkHours contribute their values only.
        /// </summary>
        public override int GetHashCode()
        {
            HashCode hc = new();
            hc.Add(base.GetHashCode());
            hc.Add(ParentGroup?.Id);
            hc.Add(Description);
            hc.Add(DataSource);
            hc.Add(IsCombo);
            hc.Add(TimeZone);
            hc.Add(Enabled);
            hc.Add(Deleted);
            hc.Add(Initialised);
            hc.Add(AnalyticsEnabled);
            if (Facilities != null)
            {
                foreach (RoomFacility facility in Facilities)
                {
                    hc.Add(facility);
                }
            }
            if (WorkHours != null)
            {
                foreach (StartEndHours hours in WorkHours.Values)
                {
                    hc.Add(hours);
                }
            }
            return hc.ToHashCode();
        }
    }
}
