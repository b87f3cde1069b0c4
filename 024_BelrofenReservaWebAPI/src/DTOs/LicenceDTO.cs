/*
 * Describes an applied licence: a numeric id, a feature map, validity with a reason, and an
 * expiry.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class LicenceDTO
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public IDictionary<string, string> Features { get; set; }

        public DateTime AppliedOn { get; set; }

        public bool IsValid { get; set; }

        public string InvalidReason { get; set; }

        public bool HasExpiry { get; set; }

        /// <summary>
        /// Not nullable, so it always holds a value; HasExpiry is stored separately beside it.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
    }
}
