using System;

namespace Belrofen.Model.Notifications
{
	/// <summary>
	/// Kinds of notification; a contact holds the set of kinds it wants.
	/// </summary>
	[Flags]
	public enum NotificationType
	{
		None = 0,
		General = 1,
		Facility = 2,
		System = 4,
		Issue = 8
	}
}
