// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which the package source does not serve:
// calendar items as the Exchange EWS connector reads and writes them. An item holds the properties it was loaded
// with or assigned; reading any other property of a stored item throws, as in the library, and Update sends only
// the assigned ones.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Exchange.WebServices.Data
{
    public class Item
    {
        internal readonly ExchangeService Service;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly HashSet<string> Changed = new HashSet<string>();

        internal Item(ExchangeService service)
        {
            Service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public ItemId Id => Values.TryGetValue(ItemSchema.Id.Key, out var id) ? (ItemId)id : null;

        public string Subject
        {
            get => Get<string>(ItemSchema.Subject);
            set => Set(ItemSchema.Subject, value);
        }

        public Sensitivity Sensitivity => Get<Sensitivity>(ItemSchema.Sensitivity);

        /// <summary>
        /// The body type is fixed at Text here, whatever RequestedBodyType the property set asked
        /// for. The library reports the type the server returned the body in, which is HTML unless
        /// another type was requested.
        /// </summary>
        public MessageBody Body => new MessageBody(BodyType.Text, Get<string>(ItemSchema.Body));

        internal T Get<T>(PropertyDefinitionBase property)
        {
            if (!Values.TryGetValue(property.Key, out var value))
            {
                if (Id != null)
                {
                    throw new ServiceObjectPropertyException("You must load or assign this property before you can read its value.", property);
                }
                value = property.DefaultValue();
                if (value != null)
                {
                    Set(property, value);
                }
            }
            if (value is AttendeeCollection attendees)
            {
                attendees.Changed = () => Changed.Add(property.Key);
            }
            return value == null ? default : (T)value;
        }

        internal void Set(PropertyDefinitionBase property, object value)
        {
            Values[property.Key] = value;
            Changed.Add(property.Key);
        }

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value) => Set(extendedPropertyDefinition, value);

        public bool TryGetProperty<T>(PropertyDefinitionBase propertyDefinition, out T propertyValue)
        {
            if (Values.TryGetValue(propertyDefinition.Key, out var value) && value is T typed)
            {
                propertyValue = typed;
                return true;
            }
            propertyValue = default;
            return false;
        }

        /// <summary>
        /// Takes the stored item's values of the given properties (all of its own properties when
        /// null); a property the server holds no value for reads as its default.
        /// </summary>
        internal void Load(StoredItem stored, IEnumerable<PropertyDefinitionBase> properties)
        {
            Values[ItemSchema.Id.Key] = new ItemId(stored.UniqueId);
            if (properties == null)
            {
                foreach (var pair in stored.Values)
                {
                    Values[pair.Key] = StoredItem.Copy(pair.Value);
                }
                properties = Array.Empty<PropertyDefinitionBase>();
            }
            foreach (var property in properties)
            {
                if (stored.Values.TryGetValue(property.Key, out var value))
                {
                    Values[property.Key] = StoredItem.Copy(value);
                }
                else if (property is PropertyDefinition)
                {
                    Values[property.Key] = property.DefaultValue();
                }
            }
            Changed.Clear();
        }

        public Task Delete(DeleteMode deleteMode, SendCancellationsMode sendCancellationsMode, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            // Both modes are ignored here, and an item that has no Id fails with a
            // NullReferenceException. The library passes the modes to the server and throws
            // InvalidOperationException for an item that was never saved.
            Service.Server.Delete(Id.UniqueId);
            return Task.CompletedTask;
        }

        public Task Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode, CancellationToken token = default)
        {
            // The conflict and invitation modes are ignored here. The library sends them with the
            // update to the server.
            token.ThrowIfCancellationRequested();
            var changes = new Dictionary<string, object>();
            foreach (var key in Changed)
            {
                changes[key] = Values[key];
            }
            Service.Server.Update(Id.UniqueId, changes);
            Changed.Clear();
            return Task.CompletedTask;
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service)
        {
        }

        /// <summary>
        /// Read in the service's time zone; a value of unspecified kind is taken in the
        /// appointment's start time zone (the service's when none is set).
        /// </summary>
        public DateTime Start
        {
            get => Service.FromUtc(Get<DateTime>(AppointmentSchema.Start));
            set => Set(AppointmentSchema.Start, Service.ToUtc(value, Values.GetValueOrDefault(AppointmentSchema.StartTimeZone.Key) as TimeZoneInfo));
        }

        public DateTime End
        {
            get => Service.FromUtc(Get<DateTime>(AppointmentSchema.End));
            set => Set(AppointmentSchema.End, Service.ToUtc(value, Values.GetValueOrDefault(AppointmentSchema.EndTimeZone.Key) as TimeZoneInfo));
        }

        public TimeZoneInfo StartTimeZone
        {
            get => Get<TimeZoneInfo>(AppointmentSchema.StartTimeZone);
            set => Set(AppointmentSchema.StartTimeZone, value);
        }

        public TimeZoneInfo EndTimeZone
        {
            get => Get<TimeZoneInfo>(AppointmentSchema.EndTimeZone);
            set => Set(AppointmentSchema.EndTimeZone, value);
        }

        public string Location
        {
            get => Get<string>(AppointmentSchema.Location);
            set => Set(AppointmentSchema.Location, value);
        }

        public bool IsCancelled => Get<bool>(AppointmentSchema.IsCancelled);

        public bool IsAllDayEvent => Get<bool>(AppointmentSchema.IsAllDayEvent);

        public bool IsOnlineMeeting => Get<bool>(AppointmentSchema.IsOnlineMeeting);

        public EmailAddress Organizer => Get<EmailAddress>(AppointmentSchema.Organizer);

        public AttendeeCollection RequiredAttendees => Get<AttendeeCollection>(AppointmentSchema.RequiredAttendees);

        public AttendeeCollection OptionalAttendees => Get<AttendeeCollection>(AppointmentSchema.OptionalAttendees);

        public AttendeeCollection Resources => Get<AttendeeCollection>(AppointmentSchema.Resources);

        /// <summary>
        /// Saves a new appointment in the calendar of the mailbox the service acts as; unless
        /// invitations are sent to none, each resource mailbox books a copy in its own calendar.
        /// </summary>
        public Task Save(WellKnownFolderName destinationFolderName, SendInvitationsMode sendInvitationsMode, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            if (Id != null)
            {
                throw new InvalidOperationException("This operation can't be performed because this service object already has an ID.");
            }
            var mailbox = Service.ActingMailbox;
            Values.TryAdd(AppointmentSchema.StartTimeZone.Key, Service.TimeZone);
            Values.TryAdd(AppointmentSchema.EndTimeZone.Key, Values[AppointmentSchema.StartTimeZone.Key]);
            Values[AppointmentSchema.ICalUid.Key] = Guid.NewGuid().ToString("N");
            Values[AppointmentSchema.Organizer.Key] = new EmailAddress(null, mailbox);
            Values[AppointmentSchema.OriginalStart.Key] = Values.GetValueOrDefault(AppointmentSchema.Start.Key);

            // Only resources are acted on here, and destinationFolderName is ignored, so the item
            // always goes to the acting mailbox's calendar. Unless SendToNone is given, the
            // library also sends meeting requests to required and optional attendees, and it saves
            // to the named folder.
            var resources = sendInvitationsMode == SendInvitationsMode.SendToNone ? null : Values.GetValueOrDefault(AppointmentSchema.Resources.Key) as AttendeeCollection;
            Values[ItemSchema.Id.Key] = new ItemId(Service.Server.Save(mailbox, Values, resources));
            Changed.Clear();
            return Task.CompletedTask;
        }

        public static Task<Appointment> Bind(ExchangeService service, ItemId id, PropertySet propertySet, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var appointment = new Appointment(service);
            appointment.Load(service.Server.Get(id.UniqueId), propertySet);
            return Task.FromResult(appointment);
        }
    }
}
