// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which the package source does not serve:
// property definitions, schemas and property sets as the Exchange EWS connector names them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class PropertyDefinitionBase
    {
        /// <summary>
        /// The name the server stores the property's value under.
        /// </summary>
        internal abstract string Key { get; }

        /// <summary>
        /// The value an item reads when the server holds none for it.
        /// </summary>
        internal virtual object DefaultValue() => null;

        public override string ToString() => Key;
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        private readonly string _name;
        private readonly Func<object> _default;

        internal PropertyDefinition(string name, Func<object> defaultValue = null)
        {
            _name = name;
            _default = defaultValue;
        }

        internal override string Key => _name;

        internal override object DefaultValue() => _default?.Invoke();
    }

    public enum DefaultExtendedPropertySet { PublicStrings }

    public enum MapiPropertyType { String, Boolean }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        private readonly string _key;

        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, string name, MapiPropertyType mapiType)
        {
            _key = $"{propertySet}:{name}:{mapiType}";
        }

        internal override string Key => _key;
    }

    public enum BodyType { HTML, Text }

    public enum Sensitivity { Normal, Personal, Private, Confidential }

    public enum AppointmentType { Single, Occurrence, Exception, RecurringMaster }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Id = new PropertyDefinition("Id");
        public static readonly PropertyDefinition ParentFolderId = new PropertyDefinition("ParentFolderId");
        public static readonly PropertyDefinition Subject = new PropertyDefinition("Subject");
        public static readonly PropertyDefinition Sensitivity = new PropertyDefinition("Sensitivity", () => Data.Sensitivity.Normal);
        public static readonly PropertyDefinition Body = new PropertyDefinition("Body", () => "");
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition Start = new PropertyDefinition("Start");
        public static readonly PropertyDefinition End = new PropertyDefinition("End");
        public static readonly PropertyDefinition StartTimeZone = new PropertyDefinition("StartTimeZone");
        public static readonly PropertyDefinition EndTimeZone = new PropertyDefinition("EndTimeZone");
        public static readonly PropertyDefinition ICalUid = new PropertyDefinition("ICalUid");
        public static readonly PropertyDefinition OptionalAttendees = new PropertyDefinition("OptionalAttendees", () => new AttendeeCollection());
        public static readonly PropertyDefinition RequiredAttendees = new PropertyDefinition("RequiredAttendees", () => new AttendeeCollection());
        public static readonly PropertyDefinition Resources = new PropertyDefinition("Resources", () => new AttendeeCollection());
        public static readonly PropertyDefinition Location = new PropertyDefinition("Location");
        public static readonly PropertyDefinition AppointmentState = new PropertyDefinition("AppointmentState", () => 0);
        public static readonly PropertyDefinition AppointmentType = new PropertyDefinition("AppointmentType", () => Data.AppointmentType.Single);
        public static readonly PropertyDefinition OriginalStart = new PropertyDefinition("OriginalStart");
        public static readonly PropertyDefinition IsAllDayEvent = new PropertyDefinition("IsAllDayEvent", () => false);
        public static readonly PropertyDefinition IsRecurring = new PropertyDefinition("IsRecurring", () => false);
        public static readonly PropertyDefinition IsCancelled = new PropertyDefinition("IsCancelled", () => false);
        public static readonly PropertyDefinition IsOnlineMeeting = new PropertyDefinition("IsOnlineMeeting", () => false);
        public static readonly PropertyDefinition Organizer = new PropertyDefinition("Organizer");
        public static readonly PropertyDefinition Recurrence = new PropertyDefinition("Recurrence");
        public static readonly PropertyDefinition ModifiedOccurrences = new PropertyDefinition("ModifiedOccurrences");
        public static readonly PropertyDefinition DeletedOccurrences = new PropertyDefinition("DeletedOccurrences");
    }

    /// <summary>
    /// The properties a request loads into its items; the Id is always loaded.
    /// </summary>
    public class PropertySet : IEnumerable<PropertyDefinitionBase>
    {
        private readonly List<PropertyDefinitionBase> _properties = new List<PropertyDefinitionBase>();

        public PropertySet(params PropertyDefinitionBase[] properties) : this((IEnumerable<PropertyDefinitionBase>)properties)
        {
        }

        public PropertySet(IEnumerable<PropertyDefinitionBase> properties)
        {
            _properties.AddRange(properties);
            if (properties is PropertySet other)
            {
                RequestedBodyType = other.RequestedBodyType;
            }
        }

        /// <summary>
        /// The copy constructor keeps this value, but no item reads it here, so Body is always
        /// Text. In the library the server returns the body in the requested type.
        /// </summary>
        public BodyType? RequestedBodyType { get; set; }

        public void Add(PropertyDefinitionBase property) => _properties.Add(property);

        public IEnumerator<PropertyDefinitionBase> GetEnumerator() => _properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
