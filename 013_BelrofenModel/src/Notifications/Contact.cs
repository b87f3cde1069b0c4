/*
 * Describes a NameEmail contact that also carries a contact type and notification types, with a
 * default constructor, constructors that build from a NameEmail or copy another Contact, and value
 * equality that extends the base comparison with those two fields.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belrofen.Model.Notifications
{
	public class Contact : NameEmail, IEquatable<Contact>
	{
		public Contact()
		{

		}

		public Contact(NameEmail nameEmail, ContactType contactType, NotificationType notificationTypes) : base(nameEmail)
		{
			ContactType = contactType;
			NotificationTypes = notificationTypes;
		}

		public Contact(Contact other) : base(other)
		{
			ContactType = other.ContactType;
			NotificationTypes = other.NotificationTypes;
		}

		public ContactType ContactType { get; set; }
		public NotificationType NotificationTypes { get; set; }
		 

		#region equality implementation

		//all members are null safe
		//https://stackoverflow.com/questions/27107526/c-sharp-overriding-the-gethashcode-method
		//https://docs.microsoft.com/en-us/dotnet/api/system.object.equals?view=netstandard-2.1#System_Object_Equals_System_Object_
		//https://docs.microsoft.com/en-us/dotnet/api/system.object.gethashcode?view=netstandard-2.1

		public bool Equals(Contact? other)
		{
			// The base comparison runs first, so other is only dereferenced after base.Equals has
			// accepted it.
			return base.Equals(other) &&ContactType==other.ContactType&&this.NotificationTypes==other.NotificationTypes;
		}

		public override bool Equals(object? obj)
		{
			// The as cast turns any non-Contact object into null, which then goes through the
			// typed overload.
			return Equals(obj as Contact);
		}

		public override int GetHashCode()
		{
			// Hashes exactly the fields Equals compares, so equal contacts get equal hash codes.
			return HashCode.Combine(base.GetHashCode(),ContactType,NotificationTypes);
		}

		#endregion equality implementation
	}
}
