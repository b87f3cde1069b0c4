using Newtonsoft.Json;
using System;

namespace Belrofen.Model.Notifications
{
	/// <summary>
	/// Represent a reset password notification for a user
	/// </summary>
	public class ResetPasswordNotification : NotificationBase ,IEquatable<ResetPasswordNotification>
	{
		/// <summary>
		/// Used when ExpireDays is not set. JSON that lacks that property also keeps this value,
		/// since Newtonsoft.Json only assigns properties that are present.
		/// </summary>
		public const int DefaultExpireDays = 2;

		/// <summary>
		/// Password used to connect publicly.
		/// Pay attention to store this information in a secure way
		/// </summary>
		public string NewPassword { get; set; }

		public int ExpireDays { get; set; } = DefaultExpireDays;

		#region equality implementation

		//all members are null safe
		//https://stackoverflow.com/questions/27107526/c-sharp-overriding-the-gethashcode-method
		//https://docs.microsoft.com/en-us/dotnet/api/system.object.equals?view=netstandard-2.1#System_Object_Equals_System_Object_
		//https://docs.microsoft.com/en-us/dotnet/api/system.object.gethashcode?view=netstandard-2.1

		public bool Equals(ResetPasswordNotification? other)
		{
			// Base equality covers the item, contacts and timestamps. Only after it passes are the
			// password and expiry compared.
			if (!base.Equals(other))
			{
				return false;
			}
			return NewPassword == other.NewPassword && ExpireDays == other.ExpireDays;
		}

		public override bool Equals(object? obj)
		{
			return Equals(obj as ResetPasswordNotification);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(base.GetHashCode(), NewPassword, ExpireDays);
		}

		#endregion equality implementation
	}
}
