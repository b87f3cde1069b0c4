using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Belrofen.Model.Notifications
{
	/// <summary>
	/// Base class of a notification related to an item
	/// </summary>
	public class NotificationBase : Entity<NotificationBase,string>, IEquatable<NotificationBase>
	{

		/// <summary>
		/// The item this notification is related to
		/// </summary>
		public string ItemId { get; set; }

		public NotificationType NotificationType { get; set; }

		public string Description { get;set; }

		public int RetryCount { get; set; }

		/// <summary>
		/// Person to manage this notification
		/// </summary>
		public IList<Contact> Contacts { get; set; }

		/// <summary>
		/// Serialized as "cdate" and "mdate", and renaming these keys breaks reading stored JSON.
		/// Both default to construction time in UTC and take part in equality, so two otherwise
		/// identical notifications built a moment apart are unequal.
		/// </summary>
		[JsonProperty("cdate")]
		public DateTime CreationDate { get; set; } = DateTime.UtcNow;

		[JsonProperty("mdate")]
		public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

		#region equality implementation

		//all members are null safe
		//https://stackoverflow.com/questions/27107526/c-sharp-overriding-the-gethashcode-method
		//https://docs.microsoft.com/en-us/dotnet/api/system.object.equals?view=netstandard-2.1#System_Object_Equals_System_Object_
		//https://docs.microsoft.com/en-us/dotnet/api/system.object.gethashcode?view=netstandard-2.1

		public bool Equals(NotificationBase? other)
		{
			// The inherited entity fields are checked before any field of this class is read.
			if (!base.Equals(other))
			{
				return false;
			}
			return ItemId==other.ItemId 
				&& NotificationType== other.NotificationType 
				&& Description==other.Description 
				&& RetryCount==other.RetryCount
				&& CreationDate == other.CreationDate
				&& ModifiedDate == other.ModifiedDate
				&& EqualityHelper.NullableSequenceEqual(Contacts,other.Contacts);
		}

		public override bool Equals(object? obj)
		{
			return Equals(obj as NotificationBase);
		}

		public override int GetHashCode()
		{
			var hash = new HashCode();
			hash.Add(HashCode.Combine(base.GetHashCode(), ItemId, NotificationType, Description, RetryCount, CreationDate, ModifiedDate));
			// Contacts are hashed in list order, as Equals compares them. A null list adds nothing.
			if (Contacts != null) foreach (var contact in Contacts) hash.Add(contact);
			return hash.ToHashCode();
		}

		#endregion equality implementation
	}
}
