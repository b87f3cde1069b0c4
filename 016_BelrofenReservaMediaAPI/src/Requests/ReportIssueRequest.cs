/*
 * Carries a fault report for one room facility, read from camelCase JSON, with the kind of fault
 * given as an AssetIssue.IssueType value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.MediaAPI.Requests
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ReportIssueRequest
    {
        public string FacilityId { get; set; }

        public AssetIssue.IssueType Type { get; set; }

        public string Description { get; set; }

        //optional 
        public string Comments { get; set; }

        //optional
        public string ReporterEmail { get; set; }
    }
}
