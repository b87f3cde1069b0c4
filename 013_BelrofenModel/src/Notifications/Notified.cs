using Newtonsoft.Json;
using System;

namespace Belrofen.Model.Notifications
{
	/// <summary>
	/// Track a contact has been notified for a request
	/// </summary>	
	public class Notified : Entity<Notified>, IEquatable<Notified>
	{
		//a contact name/email always must be lower !
		private string _contact;

		/// <summary>
		/// Name of the contact given by the associated provider
		/// Example : email@example.com
		/// Always lower case !
		/// </summary>
		public string Contact
		{
			get { return _contact; }
			// Lowercasing on set keeps the stored contact lower case, so equality and hashing
			// treat "ABC" and "abc" as the same contact. A null value stays null.
			set { _contact = value?.ToLower(); }
		}

		/// <summary>
		/// The item this notification is related to
		/// </summary>
		public string ItemId { get; set; }

		/// <summary>
		/// This contact is a associated with this request by this provider type
		/// </summary>
		public ContactType ContactType { get; set; }
		 
		/// <summary>
		/// Serialized as "cdate" and "mdate". Both default to UTC construction time and take part
		/// in equality, so separately created records differ unless their dates are copied.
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

		public bool Equals(Notified? other)
		{
			return base.Equals(other) && Contact==other.Contact &&ItemId==other.ItemId 
				&& CreationDate==other.CreationDate && ModifiedDate==other.ModifiedDate;
		}

		public override bool Equals(object? obj)
		{
			return Equals(obj as Notified);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(base.GetHashCode(),Contact,ItemId,CreationDate,ModifiedDate);
		}

		#endregion equality implementation
	}
}
