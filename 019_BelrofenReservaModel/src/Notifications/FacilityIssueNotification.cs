using Belrofen.Model;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.Model.Notifications
{
    /// <summary>
    /// Holds a notification about a <see cref="RoomFacility"/> issue
    /// </summary>
    public class FacilityIssueNotification : NotificationBase, IEquatable<FacilityIssueNotification>
    {
        /// <summary>
        /// Full display path of the resource for which the issue is being reported (ex: Building -> Floor -> Room -> ...)
        /// </summary>
        public string Resource { get; set; } = default!;

        /// <summary>
        /// Related type of <see cref="RoomFacility"/>
        /// </summary>
        public RoomFacility.FacilityType Facility { get; set; }

        /// <summary>
        /// Issue type
        /// </summary>
        public AssetIssue.IssueType Issue { get; set; }

        /// <summary>
        /// User comments on ongoing issue
        /// </summary>
        public string Comment { get; set; } = default!;

        /// <summary>
        /// User who reported this issue
        /// </summary>
        public string ReportedBy { get; set; } = default!;

        /// <summary>
        /// Reporting time zone
        /// </summary>
        public string TimeZone { get; set; } = default!;

        /// <summary>
        /// Issue raised on date and time
        /// </summary>
        public DateTime RaisedOn { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Future events (might be null if reporting user is not an organiser
        /// </summary>
        public IList<EventInfo> RelatedEvents { get; set; } = default!;

        /// <summary>
        /// RaisedOn defaults to DateTime.UtcNow at construction, so two notifications built
        /// separately with the same content differ unless RaisedOn is copied.
        /// </summary>
        public bool Equals(FacilityIssueNotification? other)
        {
            if (!base.Equals(other))
            {
                return false;
            }
            return Resource == other!.Resource &&
                   Facility == other.Facility &&
                   Issue == other.Issue &&
                   Comment == other.Comment &&
                   ReportedBy == other.ReportedBy &&
                   TimeZone == other.TimeZone &&
                   RaisedOn == other.RaisedOn &&
                   RelatedEvents.NullableSequenceEqual(other.RelatedEvents);
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as FacilityIssueNotification);
        }

        /// <summary>
        /// RelatedEvents are hashed in list order, so the same events in another order usually give
        /// a different hash. A null list adds nothing to the hash, the same as an empty one.
        /// </summary>
        public override int GetHashCode()
        {
            HashCode hashCode = new();
            hashCode.Add(base.GetHashCode());
            hashCode.Add(Resource);
            hashCode.Add(Facility);
            hashCode.Add(Issue);
            hashCode.Add(Comment);
            hashCode.Add(ReportedBy);
            hashCode.Add(TimeZone);
            hashCode.Add(RaisedOn);
            if (RelatedEvents != null)
            {
                foreach (EventInfo relatedEvent in RelatedEvents)
                {
                    hashCode.Add(relatedEvent);
                }
            }
            return hashCode.ToHashCode();
        }
    }
}
