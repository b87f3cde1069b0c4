/*
 * Carries a reported facility issue with its room, reporter and timestamps, serialized with
 * camel-case names; the enum fields are paired with read-only description strings, and a helper
 * formats the reporter for display.
 */
using IdentityServer4.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using static Belrofen.Common.DateUtils;
using Belrofen.Reserva.Model.RoomFacilities;
using System;
using System.ComponentModel;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AssetIssueDTO
    {
        public string Id { get; set; }
        public string FacilityId { get; set; }
        public RoomFacility.FacilityType FacilityType { get; set; }
        /// <summary>
        /// Read-only, yet still written on serialization next to the raw enum value.
        /// </summary>
        public string FacilityTypeName => FacilityType.GetDescription();
        public AssetIssue.IssueType Type { get; set; }
        public string TypeName => Type.GetDescription();
        public string Description { get; set; }
        public string Comments { get; set; }
        public string RoomId { get; set; }
        public string RoomName { get; set; }
        public string ReporterEmail { get; set; }
        public string ReporterName { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// Serialized under the short key cdate instead of creationDate; mdate below works the same
        /// way.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
        public bool Resolved { get; set; }

        /// <returns>returns formatted "Reporter Name" (email) or null</returns>
        public string GetReporterNameAndEmail()
        {
            // With name N and email E the result is "N (E)"; when only one is present, that one is
            // returned alone; when neither is, the result is null.
            if (string.IsNullOrEmpty(ReporterName) && string.IsNullOrEmpty(ReporterEmail)) return null;
            if (string.IsNullOrEmpty(ReporterName)) return ReporterEmail;
            if (string.IsNullOrEmpty(ReporterEmail)) return ReporterName;
            return ReporterName + " (" + ReporterEmail + ")";
        }
    }

}
