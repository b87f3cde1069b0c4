/*
 * Describes one facility in a room together with its reported issues. AutoMapper maps it from the
 * RoomFacility model.
 */
using Newtonsoft.Json;
using Belrofen.Reserva.Model.RoomFacilities;
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class RoomFacilityDTO
    {
        public string Id { get; set; }

        public string RoomId { get; set; }

        public RoomFacility.FacilityType Type { get; set; }

        /// <summary>
        /// These defaults apply when the JSON leaves a field out. They give one item, issue
        /// reporting on, visible, and an empty issue list rather than null.
        /// </summary>
        public int Quantity { get; set; } = 1;

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }

        public bool IssueReporting { get; set; } = true;

        public IList<AssetIssueDTO> Issues { get; set; } = new List<AssetIssueDTO>();

        public bool Visible { get; set; } = true;
    }
}
