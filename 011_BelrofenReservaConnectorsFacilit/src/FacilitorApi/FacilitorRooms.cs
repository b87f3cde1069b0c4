namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Each method reads one collection through GetPagedItems. The lambda picks that collection's
    /// list out of each page response, and DefaultPageSize sets the page size.
    /// </summary>
    internal class FacilitorRooms : FacilitorApiBase
    {
        public FacilitorRooms(string apiUrl, HttpClient client)
            : base(apiUrl, client)
        {
        }

        /// <summary>
        /// Returns a list of all the reservable rooms.
        /// Additionally the associated details are returned, like the room configurations and occupations.
        /// </summary>
        /// <param name="token">the cancellation token</param>
        /// <returns>all the reservable rooms</returns>
        public async Task<List<ReservableRoom>> GetReservableRooms(CancellationToken token = default)
        {
            // Throws before any request is made if the token is already cancelled, so a cancelled
            // call never reaches GetPagedItems.
            token.ThrowIfCancellationRequested();
            // The include parameter asks for configurations and occupations as part of the
            // reservable-room request.
            var requestUri = "reservablerooms.json?include=configurations,occupations";

            return await GetPagedItems<ReservableRoom>(requestUri, DefaultPageSize, (r) => r.Reservablerooms, token);
        }

        /// <summary>
        /// Returns a list of all the rooms.
        /// </summary>
        /// <param name="token">the cancellation token</param>
        /// <returns>all the rooms</returns>
        public async Task<List<Room>> GetRooms(CancellationToken token = default)
        {
            // Custom fields, tracking and departments are named in this same request. There is no
            // up-front cancellation check here, so the token first reaches GetPagedItems.
            var requestUri = "rooms.json?include=custom_fields,tracking,departments";

            return await GetPagedItems<Room>(requestUri, DefaultPageSize, (r) => r.Rooms, token);
        }

        /// <summary>
        /// Returns a list of all the locations.
        /// Additionally the associated custom_fields are returned.
        /// </summary>
        /// <param name="token">the cancellation token</param>
        /// <returns>all the locations</returns>
        public async Task<List<Location>> GetLocations(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var requestUri = "locations.json?include=custom_fields";

            return await GetPagedItems<Location>(requestUri, DefaultPageSize, (r) => r.Locations, token);
        }

        /// <summary>
        /// Returns a list of all the buildings.
        /// Additionally the associated custom_fields are returned.
        /// </summary>
        /// <param name="token">the cancellation token</param>
        /// <returns>all the buildings</returns>
        public async Task<List<Building>> GetBuildings(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var requestUri = "buildings.json?include=custom_fields";

            return await GetPagedItems<Building>(requestUri, DefaultPageSize, (r) => r.Buildings, token);
        }

        /// <summary>
        /// Returns a list of all the floors.
        /// </summary>
        /// <param name="token">the cancellation token</param>
        /// <returns>all the floors</returns>
        public async Task<List<Floor>> GetFloors(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var requestUri = "floors.json";
            return await GetPagedItems<Floor>(requestUri, DefaultPageSize, (r) => r.Floors, token);
        }

        /// <summary>
        /// return a list of all the reservable room catalogs
        /// </summary>
        /// <param name="token">cancellation token</param>
        /// <returns>a list of all the the reservable room catalogs</returns>
        public async Task<List<ReservableRoomCatalog>> GetReservableRoomCatalog(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            // Catalogs are read from the bookingdisciplines endpoint, and the list comes from
            // ReservableRoomCatalogs on each page.
            var requestUri = "bookingdisciplines.json";

            return await GetPagedItems<ReservableRoomCatalog>(requestUri, DefaultPageSize, (r) => r.ReservableRoomCatalogs, token);
        }

        /// <summary>
        /// Returns all booking rooms with their physical rooms included. Throws before any request
        /// if the token is already cancelled.
        /// </summary>
        public async Task<List<BookingRoom>> GetBookingRooms(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            // Including physicalrooms asks for the linked physical rooms as part of the
            // booking-room request.
            string requestUri = "bookingrooms.json?include=physicalrooms";

            return await GetPagedItems<BookingRoom>(requestUri, DefaultPageSize, (r) => r.Bookingrooms, token);
        }
    }
}
