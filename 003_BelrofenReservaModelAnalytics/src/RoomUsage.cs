/*
 * A room and organiser row with optional usage figures, shaped for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Belrofen.Reserva.Model.Analytics;

public class RoomUsage
{
    public string RoomId { get; set; }
    public string RoomName { get; set; }
    public string Organiser { get; set; }
    /// <summary>
    /// Here and on the three figures below, a null value is left out of the serialised JSON rather
    /// than written as null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? SumDuration { get; set; }
    
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? NoShows { get; set; }
    
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? MeetingTimeReleased { get; set; }
    
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? EventCount { get; set; }
}
