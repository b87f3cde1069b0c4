/*
 * Carries one reported issue on a room asset to and from JSON. AutoMapper fills it from
 * AssetIssue, and RoomFacilityDTO holds a list of them.
 */
using Newtonsoft.Json;
using Belrofen.Reserva.Model.RoomFacilities;
using System;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    /// <summary>
    /// Property names are camel-cased, and the Ignore setting drops null members from the
    /// serialized output. The two dates override this with the short names cdate and mdate.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AssetIssueDTO
    {
        public string Id { get; set; }

        public AssetIssue.IssueType Type { get; set; }

        public string Description { get; set; }

        public string Comments { get; set; }

        public string ReporterEmail { get; set; }

        public string ReporterName { get; set; }

        public string TimeZone { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }

        public bool Resolved { get; set; }
    }
}
