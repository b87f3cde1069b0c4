/*
 * Facade over Facilitor room and reservation calls. The constructor sets the headers on the given
 * HttpClient and hands that same client to FacilitorRooms and FacilitorEvents. Room, location,
 * building, floor, catalog and booking-room lists go through IAppCache under fixed keys, so only
 * the first call per key reaches the API. Combination rooms are derived from booking rooms that
 * span several physical rooms. ListEvents and GetEvent widen a room query to every combination
 * containing that room, then report results under the room that was asked for. Booking calls pass
 * straight through to FacilitorEvents.
 */
using LazyCache;
using Belrofen.Reserva.Common;
using System.Net.Http.Headers;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
	public class FacilitorApiService
	{
		private const string CacheId = "FacilitorApiService";
		private string ApiUser { get; set; }
		private string ApiKey { get; set; }
		private string ApiUrl { get; set; }

		private HttpClient Client { get; set; }
		private IAppCache Cache { get; set; }

		private FacilitorRooms Rooms { get; set; }
		private FacilitorEvents Events { get; set; }

		public FacilitorApiService(string apiUser, string apiKey, string apiUrl, HttpClient client, IAppCache cache)
		{
			ApiUser = apiUser;
			ApiKey = apiKey;
			ApiUrl = apiUrl;
			Client = client;
			Cache = cache;

			// Clearing first removes any headers already on the client. Because the client is
			// shared with Rooms and Events, every later request from this service carries the JSON
			// accept header and the API key.
			Client.DefaultRequestHeaders.Clear();
			Client.DefaultRequestHeaders.Accept.Clear();
			Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			Client.DefaultRequestHeaders.Add("X-FACILITOR-API-Key", ApiKey);

			Rooms = new FacilitorRooms(ApiUrl, Client);
			Events = new FacilitorEvents(ApiUrl, Client);
		}

		public async Task<List<ReservableRoom>> GetReservableRooms(CancellationToken token = default(CancellationToken))
		{
			// The key is fixed per list type and no expiry is given, so how long a list lives is
			// up to the cache's defaults. Another instance using the same IAppCache gets the same
			// entry.
			return await Cache.GetOrAddAsync($"{CacheId}-ReservableRoom", async () =>
			{
				return await Rooms.GetReservableRooms(token);
			});
		}

		public async Task<List<Room>> GetRooms(CancellationToken token = default(CancellationToken))
		{
			return await Cache.GetOrAddAsync($"{CacheId}-Room", async () =>
			{
				return await Rooms.GetRooms(token);
			});
		}

		public async Task<List<Location>> GetLocations(CancellationToken token = default(CancellationToken))
		{
			return await Cache.GetOrAddAsync($"{CacheId}-Location", async () =>
			{
				return await Rooms.GetLocations(token);
			});
		}

		 public async Task<List<Building>> GetBuildings(CancellationToken token = default(CancellationToken))
		 {
			 return await Cache.GetOrAddAsync($"{CacheId}-Building", async () =>
			 {
				 return await Rooms.GetBuildings(token);
			 });
		 }

		 public async Task<List<Floor>> GetFloors(CancellationToken token = default(CancellationToken))
		 {
			 return await Cache.GetOrAddAsync($"{CacheId}-Floor", async () =>
			 {
				 return await Rooms.GetFloors(token);
			 });
		 }

		 public async Task<List<ReservableRoomCatalog>> GetReservableRoomCatalog(CancellationToken token = default(CancellationToken))
		 {
			 return await Cache.GetOrAddAsync($"{CacheId}-ReservableRoomCatalog", async () =>
			 {
				 return await Rooms.GetReservableRoomCatalog(token);
			 });
		 }

		public async Task<List<BookingRoom>> GetBookingRooms(CancellationToken token = default)
		{
			return await Cache.GetOrAddAsync($"{CacheId}-Bookingrooms", async () =>
			{
				return await Rooms.GetBookingRooms(token);
			});
		}

		/// <summary>
		/// For example, booking room 50 with physical rooms 10 and 11, where 50 is also reservable,
		/// gives {50: [10, 11]}. Booking rooms with a single physical room are plain rooms and are
		/// left out.
		/// </summary>
		public async Task<Dictionary<int, List<int>>> GetCombiRooms(CancellationToken token = default)
		{
			var reservableRooms = await GetReservableRooms(token);
			return (await GetBookingRooms(token))
				.Where(x => x.Physicalrooms.Count > 1)
				.Where(r => reservableRooms.Any(x => x.Id.Value == r.Id.Value ))
				.Select(r => new { Combi = r.Id.Value, Rooms = r.Physicalrooms.Select(ri => ri.Id.Value).ToList() })
				.ToDictionary(x => x.Combi, x => x.Rooms);
		}

		/// <summary>
		/// With no room, every reservation in the window is listed. For room 10 inside combination
		/// 50, reservations of both 10 and 50 are fetched in one query.
		/// </summary>
		public async Task<List<Reservation>> ListEvents(int? roomId = null, DateTime? start = null, DateTime? end = null, CancellationToken token = default(CancellationToken))
		{
			if (roomId == null)
			{
				return await Events.ListEvents(startTimeUtc: start, endTimeUtc: end, token: token);
			}
			List<int> rooms = new List<int> { roomId.Value };
			var combiRooms = await GetCombiRoomIds(roomId.Value, token);
			if (combiRooms.Any())
			{
				rooms.AddRange(combiRooms);
			}
			var events = await Events.ListEvents(roomIds: rooms, startTimeUtc: start, endTimeUtc: end, token: token);
			if (combiRooms.Any())
			{
				// A combination booking blocks room 10 too, so each result is relabelled as room
				// 10, including those originally on 50.
				events.ForEach(e =>
				{
					e.ResRoom.IntId = roomId;
				});
			}
			return events;
		}

		/// <summary>
		/// Tries the room itself first, then each combination in order. Each try is a separate
		/// request, and the loop stops at the first match. It returns null if no room holds the
		/// uid.
		/// </summary>
		public async Task<Reservation> GetEvent(int roomId, int uid, CancellationToken token = default )
		{
			List<int> rooms = new List<int> { roomId };
			var combiRooms = await GetCombiRoomIds(roomId, token);
			if (combiRooms.Any())
			{
				rooms.AddRange(combiRooms);
			}
			foreach (var r in rooms)
			{
				var reservation = await Events.GetEvent(r, uid, token);
				if (reservation != null)
				{
					reservation.ResRoom.IntId = roomId;
					return reservation;
				}
			}
			return null;
		
		}

		/// <summary>
		/// Reverse lookup over the cached combinations: for room 10 with {50: [10, 11]} the result
		/// is [50]. A room in no combination gives an empty list.
		/// </summary>
		private async Task<List<int>> GetCombiRoomIds(int roomId, CancellationToken token)
		{
			var combi = await GetCombiRooms(token);
			return combi.Keys.Where(r => combi[r].Any(x => x == roomId)).ToList();
		}

		#region Booking

		public async Task<Reservation> CreateEvent(int roomId, DateTime startTimeUtc, DateTime endTimeUtc, string subject, ReservationStatus reservationStatus = ReservationStatus.Definitive, int? organiser = null, CancellationToken token = default)
		{
			return await Events.CreateEvent(roomId, startTimeUtc, endTimeUtc, subject, reservationStatus, organiser, token);
		}

		public async Task<bool> CancelEvent(int eventId, CancellationToken token = default)
		{
			return await Events.CancelEvent(eventId, token);
		}

		public async Task<Reservation> SetEventStatus(int eventId, ReservationStatus reservationStatus, CancellationToken token = default)
		{
			return await Events.SetEventStatus(eventId, reservationStatus, token);
		}

		public async Task<Reservation> UpdateEventEndTime(int eventId, DateTime endTimeUtc, CancellationToken token = default)
		{
			return await Events.UpdateEventEndTime(eventId, endTimeUtc, token);
		}

		/// <summary>
		/// Returns null when the reservation has no host.
		/// </summary>
		public string GetEventOrganiser(Reservation e)
		{
			return FacilitorEvents.GetOrganiser(e);
		}
		#endregion
	}
}
