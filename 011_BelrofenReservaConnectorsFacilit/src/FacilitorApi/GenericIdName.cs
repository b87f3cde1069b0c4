/*
 * Id-and-name pair whose id is read from JSON as a double. IntId and DoubleId are unserialized
 * views of that one value.
 */
using System.Text.Json.Serialization;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    public class GenericIdName
    {
        [JsonPropertyName("id")]
        public double? SerialisedId { get; set; }

        [JsonIgnore]
        public int? IntId { 
            // The cast truncates toward zero, so 12.7 reads as 12.
            get => (int?)SerialisedId;
            set => SerialisedId = (double?)value;
        }

        [JsonIgnore]
        public double? DoubleId { 
            get => SerialisedId;
            set => SerialisedId = value; 
        }

        [JsonPropertyName("name")]
        public string Name { get; set; }
    }
}
