/*
 * Describes a group for analytics output: identity, tags, optional parent, time zone and
 * per-weekday working hours, serialized by Newtonsoft.Json with camel-case names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using static Belrofen.Common.DateUtils;
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// Null-valued properties are left out of the JSON, so an absent parent or missing hours don't
    /// appear at all.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AnalyticsGroupDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public IList<string> Tags { get; set; }

        public string ParentGroupId { get; set; }

        public string TimeZone { get; set; }

        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; }
    }
}
