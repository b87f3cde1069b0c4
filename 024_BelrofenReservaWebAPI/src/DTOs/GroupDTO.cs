/*
 * Extends ResourceDTO with a group's place in the hierarchy, its rooms and child groups, and both
 * its own and its effective time zone and work hours.
 */
using static Belrofen.Common.DateUtils;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class GroupDTO : ResourceDTO
    {
        public string ParentGroupId { get; set; }

        public string GroupNamePath { get; set; }

        public IList<string> Rooms { get; set; }

        /// <summary>
        /// Holds whole GroupDTO objects, so serializing a group writes every populated level
        /// beneath it.
        /// </summary>
        public IList<GroupDTO> ChildGroups { get; set; }

        public string TimeZone { get; set; }

        public IDictionary<DayOfWeek, StartEndHours> WorkHours { get; set; }

        public string EffectiveTimeZone { get; set; }

        public IDictionary<DayOfWeek, StartEndHours> EffectiveWorkHours { get; set; }
    }
}
