/*
 * A reported issue: its notification type, description, the resource and facility involved, the
 * issue and comment text, who reported it, and its creation and modification dates.
 */
using Belrofen.Model.Notifications;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class NotificationIssueDTO
    {
        public string Id { get; set; }

        public NotificationType NotificationType { get; set; }

        public string Description { get; set; }

        public string Resource { get; set; }

        public string Facility { get; set; }

        public string Issue { get; set; }

        public string Comment { get; set; }

        public string ReportedBy { get; set; }

        /// <summary>
        /// Neither date has a default, so an unset one serializes as DateTime.MinValue.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
    }
}
