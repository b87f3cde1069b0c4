/*
 * One envelope type for every Facilitor JSON response. Each endpoint fills only the property for
 * its own key, such as "reservations" for lists, "reservation" for a single create or update, or
 * "bookingrooms", and the rest stay null. TotalCount, Limit and Offset carry the paging data of
 * list calls.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    public class FacilitorResponseModel
    {
      
        [JsonPropertyName("error")]
        public Error Error { get; set; }

        [JsonPropertyName("total_count")]
        public int? TotalCount { get; set; }

        [JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [JsonPropertyName("reservations")]
        public List<Reservation> Reservations { get; set; }
        
        [JsonPropertyName("reservation")]
        public Reservation Reservation { get; set; }

        [JsonPropertyName("rooms")]
        public List<Room> Rooms { get; set; }

        [JsonPropertyName("reservablerooms")]
        public List<ReservableRoom> Reservablerooms { get; set; }

        [JsonPropertyName("locations")]
        public List<Location> Locations { get; set; }

        [JsonPropertyName("buildings")]
        public List<Building> Buildings { get; set; }

        [JsonPropertyName("floors")]
        public List<Floor> Floors { get; set; }

        /// <summary>
        /// The JSON key "bookingdisciplines" is read into ReservableRoomCatalog items.
        /// </summary>
        [JsonPropertyName("bookingdisciplines")]
        public List<ReservableRoomCatalog> ReservableRoomCatalogs { get; set; }

        [JsonPropertyName("bookingrooms")]
        public List<BookingRoom> Bookingrooms { get; set; }
        

    }
}
