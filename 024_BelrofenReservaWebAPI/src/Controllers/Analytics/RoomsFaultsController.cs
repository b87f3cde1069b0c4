using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Model;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
    /// <summary>
    /// The routes are absolute on each action, so the single-room route can place {roomId} in the
    /// middle of the path.
    /// </summary>
    [Authorize("analytics.read")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "room-analytics-v1.0")]
    [ResponseCache(CacheProfileName = "NoStore")]
    public class RoomsFaultsController : ControllerBase
    {
        /// <summary>
        /// Get rooms with fault information.
        /// </summary>
        /// <remarks>
        /// Rooms requested should exist in analytics otherwise no results will be returned.
        ///
        /// Include dates for more accurate results, especially if there are more than a few meetings in the database.
        /// If dates are skipped the following defaults are applied;
        /// - Start date will be 30 days before today
        /// - End date will be 1 hour before current date and time
        ///
        /// By default all rooms are included in the response, with zero values if no meetings exist.
        /// If roomIds, groupIds or tags are specified only those rooms are included; with either a meeting and attendee count,
        /// or zero values if no meetings exist in the specified date range.
        ///</remarks>
        /// <response code="200">Ok.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [Route("api/analytics/rooms/faults")]
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<RoomFault>> Get([FromBody] SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // Null search parameters turn into null filters and dates, which asks for faults
            // across all rooms in the default date range.
            var faults = analytics.Instance.GetRoomFaults(Utils.ParseStringList(searchParams?.RoomIds), Utils.ParseStringList(searchParams?.GroupIds), Utils.ParseStringList(searchParams?.Tags),
                                        Utils.ParseDate(searchParams?.StartDate), Utils.ParseDate(searchParams?.EndDate))?.ToList();

            // A null result is turned into an empty list, so no filter combination ever produces
            // 404 here.
            return faults ?? new List<RoomFault>();
        }

        /// <summary>
        /// Get rooms with fault information.
        /// </summary>
        /// <remarks>
        /// Rooms requested should exist in analytics otherwise no results will be returned.
        ///
        /// Include dates for more accurate results, especially if there are more than a few meetings in the database.
        /// If dates are skipped the following defaults are applied;
        /// - Start date will be 30 days before today
        /// - End date will be 1 hour before current date and time
        ///
        /// A 404 not found response will be generated if no room exists for the specified filters.
        ///</remarks>
        /// <response code="200">Ok.</response>
        /// <response code="404">No data available from analytics.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpPost("api/analytics/rooms/{roomId}/faults")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<RoomFault> GetByRoom([FromRoute] string roomId, [FromBody] SearchByDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            // As with rooms, an empty roomId gives 503 and not a not-found response.
            if (!analytics.IsAvailable || string.IsNullOrEmpty(roomId))
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // Group and tag filters are passed as null, so only the room id narrows the search;
            // the date defaults are left to the reader.
            var faults = analytics.Instance.GetRoomFaults(Utils.ParseStringList(roomId), null, null, Utils.ParseDate(searchParams?.StartDate), Utils.ParseDate(searchParams?.EndDate));

            // When the filter matches several rooms, only the first fault record is returned and
            // the rest are dropped.
            var fault = faults?.FirstOrDefault();
            if (fault != null)
                return fault;

            return NotFound(new ErrorBody { Code = 404, Message = $"No results found" });
        }
    }
}
