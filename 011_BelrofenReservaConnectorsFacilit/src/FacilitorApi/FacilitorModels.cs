using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    /// <summary>
    /// The "error" object of a failed reply.
    /// </summary>
    public class Error
    {
        [JsonPropertyName("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// A room that can be reserved; its id is the room id reservations name in "resroom".
    /// </summary>
    public class ReservableRoom
    {
        [JsonPropertyName("id")]
        public int? Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A bookable room with the physical rooms it takes up; more than one makes it a combined room.
    /// </summary>
    public class BookingRoom
    {
        [JsonPropertyName("id")]
        public int? Id { get; set; }

        [JsonPropertyName("physicalrooms")]
        public List<PhysicalRoom> Physicalrooms { get; set; } = new List<PhysicalRoom>();
    }

    public class Room
    {
    }

    public class Location
    {
    }

    public class Building
    {
    }

    public class Floor
    {
    }

    public class ReservableRoomCatalog
    {
    }
}
