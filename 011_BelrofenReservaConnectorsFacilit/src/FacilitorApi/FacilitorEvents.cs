/*
 * Builds Facilitor reservation requests on top of FacilitorApiBase's GetPagedItems, GetEndpoint,
 * PutEndpoint, PostEndpoint and DeleteEndpoint, all under the "fo" scope. Public methods check the
 * cancellation token, shape a query string or a ReservationRequest body, and call a private helper
 * that picks the endpoint. Request times are converted to UTC before they are sent.
 */
using Belrofen.Reserva.Common;
using System.Text;
using System.Text.Json;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    internal class FacilitorEvents : FacilitorApiBase
    {
		/// <summary>
		/// Leaving nulls out is what makes partial updates work. SetEventStatus sends only
		/// {"reservation":{"id":…,"status":…}}, so fields that are not sent are not overwritten.
		/// </summary>
		private readonly JsonSerializerOptions DefaultSerialiseOptions = new JsonSerializerOptions
		{
			DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
		};
		public FacilitorEvents(string apiUrl, HttpClient client) : base(apiUrl, client) { }

		public async Task<List<Reservation>> ListEvents(List<int> roomIds = null, DateTime? startTimeUtc = null, DateTime? endTimeUtc = null, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
			return await getReservations(roomIds, startTimeUtc, endTimeUtc, token);
		}

		public async Task<Reservation> GetEvent(int roomId, int uid, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
			return await getReservation(roomId, uid, token);
		}

		public async Task<Reservation> CreateEvent(int roomId, DateTime startTimeUtc, DateTime endTimeUtc, string subject, ReservationStatus reservationStatus = ReservationStatus.Definitive, int? organiser = null, CancellationToken token = default )
		{
			token.ThrowIfCancellationRequested();
			// Host and Contact both take the organiser and are omitted when it is null. The
			// visitor count is fixed at 1, and the status enum is sent as its integer value.
			// ToUniversalTime leaves a Utc-kind DateTime unchanged but treats an Unspecified one
			// as local time.
			var createRequest = new ReservationRequest(new ReservationRequestDetail
			{
				From = startTimeUtc.ToUniversalTime(),
				To = endTimeUtc.ToUniversalTime(),
				Description = subject,
				Host = organiser,
				Contact = organiser,
				Visitorscount = 1,
				Status = (int)reservationStatus,
				ResRoom = roomId
			});
			return await createReservation(createRequest, token);

		}

		public async Task<bool> CancelEvent(int eventId, CancellationToken token = default)
		{
			token.ThrowIfCancellationRequested();

			return await deleteReservation(eventId, token);
		}

		public async Task<Reservation> SetEventStatus(int eventId, ReservationStatus reservationStatus, CancellationToken token =default )
		{
			token.ThrowIfCancellationRequested();
			var updateRequest = new ReservationRequest(new ReservationRequestDetail
			{
				Id = eventId,
				Status = (int)reservationStatus
			});

			return await updateReservation(updateRequest, token);
		}

        public async Task<Reservation> UpdateEventEndTime(int eventId, DateTime endTimeUtc, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var updateRequest = new ReservationRequest(new ReservationRequestDetail
            {
                Id = eventId,
                To = endTimeUtc.ToUniversalTime()
            });
            return await updateReservation(updateRequest, token);
        }

        public static string GetOrganiser(Reservation e)
		{
			if (e.Host == null)
				return null;

			return e.Host.Name;
		}

		/// <summary>
		/// The threshold is one day minus a second (23:59:59). From 00:00 to 23:59:59 counts as
		/// all-day, from 00:00 to 23:59:00 does not. If either end is missing the duration is null
		/// and the result is false.
		/// </summary>
		public static bool IsAllDay(Reservation e)
		{
			TimeSpan? duration = e.To - e.From;
			TimeSpan fullDay = TimeSpan.FromDays(1).Add(TimeSpan.FromSeconds(-1));
			return duration != null && duration >= fullDay;
		}

		private async Task<List<Reservation>> getReservations(List<int> roomIds = null, DateTime? start = null, DateTime? end = null, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
			// Example: rooms [10, 50] plus a window give
			// "reservations.json?scope=fo&resroom=10,50&start_from=…&end_to=…". The window is
			// applied only when both start and end are given; one alone is ignored.
			string _endpoint = "reservations.json?scope=fo";

			if (roomIds != null && roomIds.Any())
			{
				_endpoint += $"&resroom={string.Join(",", roomIds)}";
			}

			if (start.HasValue && end.HasValue)
			{
				string startString = start.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
				string endString = end.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");

				_endpoint += $"&start_from={startString}&end_to={endString}";
			}

			// The base class pages through the results, taking the Reservations list from each
			// response page.
			return await GetPagedItems<Reservation>(_endpoint, DefaultPageSize, r => r.Reservations, token);
		}

		/// <summary>
		/// Filters by both room and id, so a reservation stored under a different room is not
		/// found. This is why the service tries each combination room in turn.
		/// </summary>
		private async Task<Reservation> getReservation(int roomId, int uid, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
            string requestEndpoint = $"reservations.json?scope=fo&resroom={roomId}&id={uid}";
            FacilitorResponseModel response = await GetEndpoint(requestEndpoint, token);
            // The list endpoint answers with a list even when filtered by id: its first item is the
            // reservation, and a null response or an empty list gives null.
            if (response != null)
            {
                return response.Reservations?.FirstOrDefault();
            }
            return null;
		}

		private async Task<Reservation> updateReservation(ReservationRequest request, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
			// The path takes the id from the request body itself, so the detail must have Id set.
			string _endpoint = $"reservations/{request.Reservation.Id}.json?scope=fo";
			var content = new StringContent(JsonSerializer.Serialize(request, DefaultSerialiseOptions), Encoding.UTF8, "application/json");

			var response = await PutEndpoint(_endpoint, content, token);
			return response.Reservation;
		}

		private async Task<Reservation> createReservation(ReservationRequest request, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
			string _endpoint = $"reservations.json?scope=fo";
			var content = new StringContent(JsonSerializer.Serialize(request, DefaultSerialiseOptions), Encoding.UTF8, "application/json");

			var response = await PostEndpoint(_endpoint, content, token);
			return response.Reservation;
		}

		private async Task<bool> deleteReservation(int id, CancellationToken token = default(CancellationToken))
		{
			token.ThrowIfCancellationRequested();
			string _endpoint = $"reservations/{id}.json?scope=fo";

			// A false result becomes a BookingException, so CancelEvent either returns true or
			// throws.
			var result = await DeleteEndpoint(_endpoint, token);
			if (!result)
				throw new BookingException("Failed to delete reservation", null);
			return true;
		}
	}
}
