using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using static Belrofen.Common.DateUtils;
using Belrofen.Model;

namespace Belrofen.Reserva.Model.Analytics
{
    /// <summary>
    /// A base for room events, including occupancy and delegation. This
    /// is not a concrete type, see <see cref="BookingEvent"/> and <see cref="OccupancyEvent"/>.
    /// 
    /// The reason for having an event type is that it can differ between client-side types, namely
    /// between planned occupancy (at booking time) and non-random perceived occupancy (sensors).
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public abstract class RoomEvent :
        Entity<RoomEvent>, IEquatable<RoomEvent>
    {
        /// <summary>
        /// New events are stamped with the current UTC time. The copy constructor and
        /// deserialization overwrite this.
        /// </summary>
        private DateTime _timeStamp = DateTime.UtcNow;
        public RoomEvent()
        {
        }

        public RoomEvent(RoomEvent other)
        {
            EventUid = other.EventUid;
            TimeStamp = other.TimeStamp;
            RoomUid = other.RoomUid;
        }

        public string EventUid { get; set; }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            // ToUniversalTime treats a value whose Kind is Unspecified as local time. Values
            // already marked Utc pass through unchanged.
            set { _timeStamp = value.ToUniversalTime(); }
        }

        public string RoomUid { get; set; }

        /// <summary>
        /// TimeStamp is not compared, so two events that differ only in when they were stamped are
        /// equal. GetHashCode leaves it out as well, to stay consistent.
        /// </summary>
        public bool Equals(RoomEvent other)
        {
            return base.Equals(other)
                && EventUid == other.EventUid
                && RoomUid == other.RoomUid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RoomEvent);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(EventUid);
            hash.Add(RoomUid);
            return hash.ToHashCode();
        }
    }

    /// <summary>
    /// Represents a booking and associated data, as per an Outlook item.
    /// 
    /// Note that there hasn't been any consideration given to full fidelity with attendee
    /// data - this should suffice for aggregation and attendee counts on a high level.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class BookingEvent :
        RoomEvent, IEquatable<BookingEvent>
    {
        private bool _noShow;
        private DateTime? _start;
        private DateTime? _end;
        private DateTime _startUtc;
        private DateTime _endUtc;

        public BookingEvent()
        {
        }

        public BookingEvent(BookingEvent other)
            : base(other)
        {
            // This reads the Start getter and sets the backing field, so the copy's Start is fixed
            // even when the source's Start only followed StartUtc. Changing StartUtc on the copy
            // later does not move its Start. End behaves the same way.
            Start = other.Start;
            End = other.End;
            StartUtc = other.StartUtc;
            EndUtc = other.EndUtc;
            AllDay = other.AllDay;
            AttendeeCount = other.AttendeeCount;
            Organiser = other.Organiser;
            Private = other.Private;
            Confirmed = other.Confirmed;
            Cancelled = other.Cancelled;
            // NoShow is copied after Cancelled, so a copy of a no-show booking always ends up
            // cancelled.
            NoShow = other.NoShow;
            BookedByReserva = other.BookedByReserva;
        }

        public DateTime Start
        {
            // When Start was never set it follows StartUtc. Unlike StartUtc, a value that was set
            // is kept with its original Kind and is not converted to UTC.
            get { return _start ?? StartUtc; }
            set { _start = value; }
        }

        public DateTime StartUtc
        {
            get { return _startUtc; }
            set { _startUtc = value.ToUniversalTime(); }
        }

        public DateTime End
        {
            get { return _end ?? EndUtc; }
            set { _end = value; }
        }

        public DateTime EndUtc
        {
            get { return _endUtc; }
            set { _endUtc = value.ToUniversalTime(); }
        }

        public int Duration
        {
            // The minutes are truncated toward zero. For example, 09:00 to 10:30:45 gives 90, and
            // an EndUtc before StartUtc gives a negative value.
            get { return (int) (EndUtc - StartUtc).TotalMinutes; }
        }

        public bool AllDay { get; set; }
        public int AttendeeCount { get; set; }
        public string Organiser { get; set; }
        public bool Private { get; set; }
        public bool Confirmed { get; set; }
        public bool Cancelled { get; set; }

        public bool NoShow
        {
            get { return _noShow; }
            set
            {
                _noShow = value; 

                // Setting true forces Cancelled on, but setting false leaves Cancelled as it is.
                // Clearing a no-show therefore does not un-cancel the booking.
                if (value)
                    Cancelled = true;
            }
        }

        public bool BookedByReserva { get; set; }

        public bool Equals(BookingEvent other)
        {
            return base.Equals(other)
                && DateUtils.CompareDates(Start, other.Start) == 0
                && DateUtils.CompareDates(End, other.End) == 0
                && DateUtils.CompareDates(StartUtc, other.StartUtc) == 0
                && DateUtils.CompareDates(EndUtc, other.EndUtc) == 0
                && AllDay == other.AllDay
                && AttendeeCount == other.AttendeeCount
                && Organiser == other.Organiser
                && Private == other.Private
                && Confirmed == other.Confirmed
                && Cancelled == other.Cancelled
                && NoShow == other.NoShow
                && BookedByReserva == other.BookedByReserva;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BookingEvent);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(Start);
            hash.Add(End);
            hash.Add(StartUtc);
            hash.Add(EndUtc);
            hash.Add(AllDay);
            hash.Add(AttendeeCount);
            hash.Add(Organiser);
            hash.Add(Private);
            hash.Add(Confirmed);
            hash.Add(Cancelled);
            hash.Add(NoShow);
            hash.Add(BookedByReserva);
            return hash.ToHashCode();
        }
    }

    /// <summary>
    /// Represents a fault with a resource, usually reported by the user to the building management
    /// itself in some client-dependent arrangement or procedure.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ResourceFaultEvent :
        RoomEvent, IEquatable<ResourceFaultEvent>
    {
        private DateTime _timeReported;

        /// <summary>
        /// For JSON deserialization
        /// </summary>
        public ResourceFaultEvent()
        {
        }

        public ResourceFaultEvent(ResourceFaultEvent other)
            : base(other)
        {
            FacilityType = other.FacilityType;
            IssueType = other.IssueType;
            Reporter = other.Reporter;
            TimeReportedUtc = other.TimeReportedUtc;
        }

        public DateTime TimeReportedUtc
        {
            get { return _timeReported; }
            set { _timeReported = value.ToUniversalTime(); }
        }

        public string FacilityType { get; set; }
        public string IssueType { get; set; }
        public string Reporter { get; set; }

        public bool Equals(ResourceFaultEvent other)
        {
            // DateTime == compares ticks only and ignores Kind. The setter always stores UTC, so
            // the Kinds of the two values already match.
            return base.Equals(other) &&
                   FacilityType == other.FacilityType &&
                   IssueType == other.IssueType &&
                   Reporter == other.Reporter &&
                   TimeReportedUtc == other.TimeReportedUtc;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ResourceFaultEvent);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(
                base.GetHashCode(),
                FacilityType,
                IssueType,
                Reporter,
                TimeReportedUtc);
        }
    }

    /// <summary>
    /// An analytics group - this should be a logical representation of a building or organisational department
    /// that spans a number of rooms.
    /// </summary>
    public class AnalyticsGroup :
        AnalyticsResource, IEquatable<AnalyticsResource>
    {
        public AnalyticsGroup()
        {
        }

        /// <summary>
        /// The time zone of the rooms that belong to this group, for example 'America/New_York'.
        ///
        /// Formallt the preferred display time and hence time stamps in ReservaAnalytics
        /// for bookings, rooms and so on.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// The 'work hours' sub-structure for a week, mapped by day of the week.
        /// The 'StartHour' property is inclusive and 'EndHour' exclusive for the day.
        /// 
        /// For example StartHour could be 8 and EndHour 18 for a Monday meaning that the rooms should
        /// be consider open from 08:00 until 18:00 (in the local/display time zone) with last 'chunk' starting
        /// at 17:00.
        /// </summary>
        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; }

        public bool Equals(AnalyticsGroup other)
        {
            if (!base.Equals(other)) return false;

            return TimeZone == other.TimeZone &&
                   EqualityHelper.NullableSequenceEqual(WorkHours, other.WorkHours);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AnalyticsGroup);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(TimeZone);
            // Only the values are hashed, in enumeration order. Dictionaries that are equal but
            // enumerate in a different order can give different hashes.
            if (WorkHours != null)
                foreach (var v in WorkHours.Values)
                    hash.Add(v);
			return hash.ToHashCode();
        }
    }

    public class AnalyticsResource : Entity<AnalyticsResource, string>, IEquatable<AnalyticsResource>
    {
        public string ParentGroupId { get; set; }
        public string SourceId { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        /// <summary>
        /// An Alias that is null, empty or only whitespace falls back to Name. For example, an
        /// Alias of "  " shows the Name. DisplayName is derived, so it is not part of equality.
        /// </summary>
        public string DisplayName =>
            string.IsNullOrWhiteSpace(Alias)
                ? Name
                : Alias;

        public string Description { get; set; }
        public IList<string> Tags { get; set; }

        public bool Equals(AnalyticsResource other)
        {
            if (!base.Equals(other)) return false;

            return ParentGroupId == other.ParentGroupId &&
                   SourceId == other.SourceId &&
                   Name == other.Name &&
                   Alias == other.Alias &&
                   Description == other.Description &&
                   EqualityHelper.NullableSequenceEqual(Tags, other.Tags);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AnalyticsResource);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(ParentGroupId);
            hash.Add(SourceId);
            hash.Add(Name);
            hash.Add(Alias);
            hash.Add(Description);
            // Tags are hashed in list order, so the same tags in another order give a different
            // hash.
            if (Tags != null)
                foreach (var v in Tags)
                    hash.Add(v);
            return hash.ToHashCode();
        }
    }

    
    /// <summary>
    /// Various settings for a room that allow the server to understand which rooms to check (and how) or whom to bother.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AnalyticsRoomSettings : IEquatable<AnalyticsRoomSettings>
    {
        public AnalyticsRoomSettings()
        {
        }

        public AnalyticsRoomSettings(AnalyticsRoomSettings other)
        {
            CheckInEnabled = other.CheckInEnabled;
        }

        /// <summary>
        /// By default, we should assume rooms are not checked into and indeed that all relevent
        /// background tasks and checks should be skipped over without sending notifications and
        /// so on.
        /// </summary>
        public bool CheckInEnabled { get; set; }

        public bool Equals(AnalyticsRoomSettings other)
        {
            if (ReferenceEquals(this, other)) return true;
            // Both null tests go through the overloaded == operator, which calls
            // object.Equals(object, object). That static method checks for the same reference and
            // for null before it calls the instance Equals, so comparing with null returns false
            // and does not recurse.
            if (this == null && other != null || this != null && other == null) return false;
            return CheckInEnabled == other.CheckInEnabled;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AnalyticsRoomSettings);
        }

        public static bool operator ==(AnalyticsRoomSettings left, AnalyticsRoomSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AnalyticsRoomSettings left, AnalyticsRoomSettings right)
        {
            return !Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(CheckInEnabled);
        }
    }
    
    /// <summary>
    /// A room. This is generic with respect to sensors and other hardware specific points of data; what matters
    /// in analytics is the high-level view of the room.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AnalyticsRoom :
        AnalyticsResource, IEquatable<AnalyticsRoom>
    {
        public AnalyticsRoom()
        {
        }

        /// <summary>
        /// Settings starts as a fresh instance, so it is null only if a caller or a JSON payload
        /// sets it to null.
        /// </summary>
        public AnalyticsRoomSettings Settings { get; set; } = new AnalyticsRoomSettings();

        public int? Capacity { get; set; }

        /// <summary>
        /// Rooms are enabled/disabled for analytics. When enabled (default) the room can receive
        /// sensor reports and so on. When disabled it will be excluded from attendee count and occupancy.
        /// </summary>
        [JsonIgnore]
        public bool AnalyticsEnabled { get; set; }

        /// <summary>
        /// The time zone or offset for the room, as used by tools to manage things like booking timing
        /// and sensor recording. Should be a specific local time zone for a room, or 'UTC', or a time zone
        /// offset such as '+05:30'. The offset format provides specific support for non-hour increment time
        /// zones such as India or Nepal.
        ///
        /// It is important to recognise that it IS possible to create a time zone from an arbitrary time zone
        /// and, in absence of dedicated groups (see <see cref="AnalyticsGroup.TimeZone"/>) as a single instance
        /// time zones can be used to implement multiple offices/times using a sensible system time zone as a 'base'.
        /// </summary>
        [JsonIgnore]
        public string TimeZone { get; set; }
        
        /// <summary>
        /// The 'work hours' sub-structure for a week, mapped by day of the week.
        /// The 'StartHour' property is inclusive and 'EndHour' exclusive for the day.
        /// 
        /// For example StartHour could be 8 and EndHour 18 for a Monday meaning that the rooms should
        /// be consider open from 08:00 until 18:00 (in the local/display time zone) with last 'chunk' starting
        /// at 17:00.
        /// 
        /// These hours will be inherited from the group (see <see cref="AnalyticsGroup"/>) level if set on the group.
        /// Similarly <see cref="TimeZone"/> is inherited from <see cref="AnalyticsGroup.TimeZone" /> when set.
        /// </summary>
        [JsonIgnore]
        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; }
        
        /// <summary>
        /// The time zone used by clients. If <see cref="TimeZone" /> is set on this object to a specific value
        /// then this will be equal to it, else will be inherited from the group that this room belongs to.
        /// <seealso cref="TimeZone" />
        /// </summary>
        [JsonProperty("timeZone")]
        public string EffectiveTimeZone { get; set; }

        /// <summary>
        /// Similar to <see cref="EffectiveTimeZone" />, the work hours used by clients.
        /// </summary>
        [JsonProperty("workHours")]
        public IDictionary<DayOfWeek, StartEndHours> EffectiveWorkHours { get; set; }

        public bool Deleted { get; set; }

        /// <summary>
        /// The raw TimeZone, WorkHours and AnalyticsEnabled are not written to JSON.
        /// EffectiveTimeZone and EffectiveWorkHours are written under the names timeZone and
        /// workHours. A room read back from JSON has the raw members unset, so it need not equal
        /// the room it was written from.
        /// </summary>
        public bool Equals(AnalyticsRoom other)
        {
            if (!base.Equals(other)) return false;

            // Settings is compared with the overloaded operator, which compares CheckInEnabled
            // rather than references. Two null Settings count as equal.
            return Capacity == other.Capacity &&
                   TimeZone == other.TimeZone &&
                   AnalyticsEnabled == other.AnalyticsEnabled &&
                   Settings == other.Settings &&
                   Deleted == other.Deleted &&
                   EffectiveTimeZone == other.EffectiveTimeZone &&
                   EqualityHelper.NullableSequenceEqual(WorkHours, other.WorkHours) &&
                   EqualityHelper.NullableSequenceEqual(EffectiveWorkHours, other.EffectiveWorkHours);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AnalyticsRoom);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(TimeZone);
            hash.Add(Capacity);
            // Settings hashes by CheckInEnabled, which matches how Equals compares it.
            hash.Add(Settings);
            hash.Add(AnalyticsEnabled);
            hash.Add(Deleted);
            hash.Add(EffectiveTimeZone);
            if (WorkHours != null)
                foreach (var v in WorkHours.Values)
                    hash.Add(v);
            if (EffectiveWorkHours != null)
                foreach (var v in EffectiveWorkHours.Values)
                    hash.Add(v);
            return hash.ToHashCode();
        }
    }

    /// <summary>
    /// Represents a time window split out of a booking, usually into 15, 30 or 60 minute blocks. These are cacheable
    /// and are typically spun into a file that supports hour buckets
    /// </summary>
    public class BookingChunk :
        Entity<BookingChunk>,
        IEquatable<BookingChunk>
    {
        public BookingChunk()
        {
        }

        /// <summary>
        /// The copy refers to the same BookingEvent instance as the source, so changes to that
        /// booking show through both chunks.
        /// </summary>
        public BookingChunk(BookingChunk other)
        {
            Start = other.Start;
            End = other.End;
            BookingEvent = other.BookingEvent;
        }

        /// <summary>
        /// Unlike the event times, chunk times are stored exactly as given and are not converted to
        /// UTC.
        /// </summary>
        public BookingChunk(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// This is negative when End is before Start. For example, 10:00 to 10:30 gives 30 minutes.
        /// </summary>
        public TimeSpan Duration => End - Start;

        /// <summary>
        /// The booking that this chunk came from - it may not be the same as the booking that provoked the allocation
        /// and this should be checked during logic (perhaps by variation of the booking event time stamp, I would say)
        /// </summary>
        public BookingEvent BookingEvent { get; set; }

        /// <summary>
        /// BookingEvent is not part of equality. Two chunks covering the same window from different
        /// bookings are equal unless the Entity base tells them apart.
        /// </summary>
        public bool Equals(BookingChunk other)
        {
            return
                base.Equals(other) &&
                Start == other.Start &&
                End == other.End;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BookingChunk);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(base.GetHashCode(), Start, End);
        }
    }

    /// <summary>
    /// A default RoomOrganiser has both fields null and equals any other default value.
    /// </summary>
    public struct RoomOrganiser : IEquatable<RoomOrganiser>
    {
        public string RoomId;
        public string Organiser;

        public override bool Equals(object obj)
        {
            if (obj is RoomOrganiser other)
                return Equals(other);
            return false;
        }

        public bool Equals(RoomOrganiser other)
        {
            return RoomId == other.RoomId &&
                   Organiser == other.Organiser;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(RoomId, Organiser);
        }
    }
}
