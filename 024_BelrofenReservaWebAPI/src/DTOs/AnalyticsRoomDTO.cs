/*
 * Describes a room for analytics output, carrying its identity, source and naming fields,
 * capacity, settings, time zone, weekday hours and deletion flag; settings nest as a separate
 * object with the same camel-case, null-omitting serialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using static Belrofen.Common.DateUtils;
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AnalyticsRoomDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ParentGroupId { get; set; }

        public IList<string> Tags { get; set; }

        public string SourceId { get; set; }

        public string Alias { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so an unknown capacity is omitted rather than sent as zero.
        /// </summary>
        public int? Capacity { get; set; }

        public AnalyticsRoomSettingsDTO Settings { get; set; }

        public string TimeZone { get; set; }

        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; }

        public bool Deleted { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AnalyticsRoomSettingsDTO
    {
        /// <summary>
        /// Nullable, so null leaves the key out, keeping unset distinct from false.
        /// </summary>
        public bool? CheckInEnabled { get; set; }
    }
}
