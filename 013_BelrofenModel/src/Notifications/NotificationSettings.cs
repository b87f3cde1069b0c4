using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Belrofen.Model.Notifications
{
	/// <summary>
	/// The notification settings, stored as a single document.
	/// </summary>
	public class NotificationSettings
	{
		public string Id { get; set; }

		public bool Enabled { get; set; }

		public bool SendNotificationsOnRoomIssues { get; set; }

		/// <summary>
		/// Days between reminders to an organiser.
		/// </summary>
		public int OrganiserNotificationInterval { get; set; } = 3;

		public TimeSpan BackgroundQueuePollInterval { get; set; } = TimeSpan.FromMinutes(10);

		public IList<Contact> Contacts { get; set; }

		public NameEmail Sender { get; set; }

		public MailServer MailServer { get; set; }

		/// <summary>
		/// Reference to the stored user credentials of the mail server.
		/// </summary>
		public CredentialsRefBase MailServerCredentials { get; set; }

		[JsonProperty("cdate")]
		public DateTime CreationDate { get; set; } = DateTime.UtcNow;

		[JsonProperty("mdate")]
		public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;
	}
}
