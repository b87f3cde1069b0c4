namespace Belrofen.Model.Notifications
{
	/// <summary>
	/// Role of a notified contact. AppManager is the manager as the web app names it: one value.
	/// </summary>
	public enum ContactType
	{
		Email = 0,
		Manager = 1,
		AppManager = Manager,
		Organiser = 2,
		ServiceDesk = 3
	}
}
