/*
 * Request body types for creating or updating a reservation: ReservationRequest wraps one
 * ReservationRequestDetail under the "reservation" key, and the detail maps each property to a
 * lowercase JSON name. All properties can be null, so a serializer that drops nulls sends only
 * what was set. An update can then carry just Id and one changed field.
 */
using System.Text.Json.Serialization;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
	public class ReservationRequestDetail
	{     
		[JsonPropertyName("id")]
		public int? Id { get; set; }

		[JsonPropertyName("name")]
		public string Name { get; set; }

		[JsonPropertyName("from")]
		public DateTime? From { get; set; }

		[JsonPropertyName("to")]
		public DateTime? To { get; set; }

		[JsonPropertyName("description")]
		public string Description { get; set; }

		[JsonPropertyName("activity")]
		public int? Activity { get; set; }

		[JsonPropertyName("host")]
		public int? Host { get; set; }

		[JsonPropertyName("contact")]
		public int? Contact { get; set; }

		[JsonPropertyName("visitorscount")]
		public int? Visitorscount { get; set; }

		[JsonPropertyName("status")]
		public int? Status { get; set; }

		/// <summary>
		/// The room is sent as a plain integer id here.
		/// </summary>
		[JsonPropertyName("resroom")]
		public int? ResRoom { get; set; }

		[JsonPropertyName("configuration")]
		public int? Configuration { get; set; }
	}

	public class ReservationRequest
	{
		/// <summary>
		/// The detail is held by reference, so changes made to it after construction still show up
		/// when the request is serialized.
		/// </summary>
		public ReservationRequest(ReservationRequestDetail detail)
		{
			Reservation = detail;
		}

		[JsonPropertyName("reservation")]
		public ReservationRequestDetail Reservation { get; set; }
	}
}
