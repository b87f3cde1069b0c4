/*
 * Declares the shapes that System.Text.Json maps by the JSON names in each attribute. Every
 * property is nullable, so a field missing from the JSON stays null. PhysicalRoom holds only an
 * id, and ReservationStatus pins explicit numbers to its four members.
 */
namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    using System;
    using System.Text.Json.Serialization;

    public class Reservation
    {
        [JsonPropertyName("id")]
        public int? Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("from")]
        public DateTime? From { get; set; }

        [JsonPropertyName("to")]
        public DateTime? To { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("host")]
        public GenericIdName? Host { get; set; }

        [JsonPropertyName("contact")]
        public GenericIdName? Contact { get; set; }

        [JsonPropertyName("visitorscount")]
        public int? Visitorscount { get; set; }

        [JsonPropertyName("status")]
        public GenericIdName? Status { get; set; }

        [JsonPropertyName("resroom")]
        public GenericIdName? ResRoom { get; set; }

        [JsonPropertyName("approved")]
        public int? Approved { get; set; }

        /// <summary>
        /// The JSON field "reservation" lands here, apart from "id" above. The attribute, not the
        /// C# name, decides which field maps to which property.
        /// </summary>
        [JsonPropertyName("reservation")]
        public int? ReservationId { get; set; }
    }

    public class PhysicalRoom
    {
        [JsonPropertyName("id")]
        public int? Id { get; set; }
    }

    /// <summary>
    /// The numbers are set explicitly, so reordering members keeps each value. Changing a number
    /// changes which member an integer such as 2 casts to.
    /// </summary>
    public enum ReservationStatus
    {
        Option = 1,
        Definitive = 2,
        Blocked = 3,
        Expired = 4,
    }
}
