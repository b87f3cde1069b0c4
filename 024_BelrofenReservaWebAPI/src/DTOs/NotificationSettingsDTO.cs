/*
 * Notification configuration: an enabled switch, timing values, the contacts to notify (each with
 * a contact type and the notification types they receive), and the sender, mail server and its
 * credentials.
 */
using Belrofen.Model;
using Belrofen.Model.Notifications;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ContactDTO : NameEmail
    {
        public ContactType ContactType { get; set; }

        public IList<NotificationType> NotificationTypes { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class NotificationSettingsDTO
    {
        public bool Enabled { get; set; }

        public bool SendNotificationsOnRoomIssues { get; set; }

        /// <summary>
        /// Defaults to 3 on construction. BackgroundQueuePollInterval defaults to ten minutes,
        /// which Json.NET writes as "00:10:00".
        /// </summary>
        public int OrganiserNotificationInterval { get; set; } = 3;

        public TimeSpan BackgroundQueuePollInterval { get; set; } = TimeSpan.FromMinutes(10);

        public IList<ContactDTO> Contacts { get; set; } = null;

        public Belrofen.Model.NameEmail Sender { get; set; } = null;

        public MailServer MailServer { get; set; } = null;

        /// <summary>
        /// Reuses UserCredentialsDTO, so when validated a mail server password is capped at 255
        /// characters with no minimum.
        /// </summary>
        public UserCredentialsDTO MailServerCredentials { get; set; } = null;

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
    }
}
