/*
 * Defines the fixed EWS property sets the connector asks for when it loads appointments, along
 * with three custom string and boolean properties stored in the PublicStrings property set. The
 * sets range from slim ones (ids plus one or two fields, for sync checks and recurrence lookups)
 * to full appointment sets, optionally with body and recurrence data. Each property returns one
 * shared instance built once at type initialization. The static constructor then switches the
 * body-carrying sets to plain-text bodies, and GetAppointmentPropertySet picks between the full
 * sets with and without body.
 */
using Microsoft.Exchange.WebServices.Data;

namespace Belrofen.Reserva.Connectors.ExchangeEws.Ews
{
    public static class PropertySets
    {
        /// <summary>
        /// Static initializers run in textual order, so these definitions must stay above the
        /// property sets that include them, or those sets would be built from null entries.
        /// </summary>
        public static readonly ExtendedPropertyDefinition BookedByReserva = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "BookedByDCE", MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition ConfirmedByReserva = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ConfirmedByDCE", MapiPropertyType.Boolean);
        public static readonly ExtendedPropertyDefinition PersistentId = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "PersistentIdentifierDCE", MapiPropertyType.String);

        public static readonly string ReservaIdPrefix = "DCE-";
        /// <summary>
        /// Timing-only view: ids, start/end with time zones, and the two custom markers that record
        /// confirmation and persistent identity.
        /// </summary>
        public static PropertySet BasicAppointmentProperties { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.Start,
            AppointmentSchema.End,
            AppointmentSchema.StartTimeZone,
            AppointmentSchema.EndTimeZone,
            ConfirmedByReserva,
            PersistentId);

        public static PropertySet AppointmentPropertySet { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.ICalUid,
            AppointmentSchema.OptionalAttendees,
            AppointmentSchema.RequiredAttendees,
            ItemSchema.Subject,
            AppointmentSchema.Location,
            AppointmentSchema.AppointmentState,
            AppointmentSchema.AppointmentType,
            AppointmentSchema.Start,
            AppointmentSchema.End,
            AppointmentSchema.OriginalStart,
            AppointmentSchema.StartTimeZone,
            AppointmentSchema.EndTimeZone,
            AppointmentSchema.IsAllDayEvent,
            AppointmentSchema.IsRecurring,
            AppointmentSchema.IsCancelled,
            AppointmentSchema.IsOnlineMeeting,
            AppointmentSchema.Organizer,
            ItemSchema.Sensitivity, 
            BookedByReserva,
            ConfirmedByReserva,
            PersistentId
        );

        /// <summary>
        /// Copies every definition from AppointmentPropertySet and then adds Body through the
        /// collection initializer, so the base set is left without a body.
        /// </summary>
        public static PropertySet AppointmentPropertySetWithBody { get; } = new PropertySet(AppointmentPropertySet) { ItemSchema.Body };

        public static PropertySet ModifiedItemAppointmentPropertySet { get; } = new PropertySet(AppointmentPropertySet)
        {
            AppointmentSchema.Recurrence,
            AppointmentSchema.ModifiedOccurrences,
            AppointmentSchema.DeletedOccurrences
        };
        /// <summary>
        /// Copies AppointmentPropertySet directly rather than ModifiedItemAppointmentPropertySet,
        /// so the three recurrence fields are listed again here alongside Body.
        /// </summary>
        public static PropertySet ModifiedItemAppointmentPropertySetWithBody { get; } = new PropertySet(AppointmentPropertySet)
        {
            ItemSchema.Body, AppointmentSchema.Recurrence, AppointmentSchema.ModifiedOccurrences, AppointmentSchema.DeletedOccurrences
        };
        public static PropertySet SyncCheckPropertySet { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.Start,
            AppointmentSchema.AppointmentType);

        public static PropertySet RecurrencePropertySet { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.Recurrence);

        public static PropertySet OccurrencePropertySet { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.Start,
            AppointmentSchema.End,
            AppointmentSchema.AppointmentType);

        public static PropertySet DeletedOccurrencePropertySet { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.DeletedOccurrences);

        public static PropertySet ModifiedOccurrencePropertySet { get; } = new PropertySet(ItemSchema.Id,
            ItemSchema.ParentFolderId,
            AppointmentSchema.ModifiedOccurrences);

        /// <summary>
        /// Runs after all static initializers above, so both body-carrying sets already exist when
        /// their body type is set.
        /// </summary>
        static PropertySets()
        {
            // Asks the server for the body as plain text instead of its default HTML.
            AppointmentPropertySetWithBody.RequestedBodyType = BodyType.Text;
            ModifiedItemAppointmentPropertySetWithBody.RequestedBodyType = BodyType.Text;
        }

        /// <summary>
        /// populateEventDescription set to false returns the set without body, and true returns the
        /// plain-text body variant. Either way every caller gets the same shared instance.
        /// </summary>
        public static PropertySet GetAppointmentPropertySet(bool populateEventDescription = false)
        {
            if (!populateEventDescription)
            {
                return AppointmentPropertySet;
            }

            return AppointmentPropertySetWithBody;
        }
    }
}
