using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Model;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
    /// <summary>
    /// This shares the same route base as RoomsController; only the "metrics" segment keeps the two
    /// endpoints apart.
    /// </summary>
    [Authorize("analytics.read")]
    [Route("api/analytics/rooms/metrics")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "room-analytics-v1.0")]
    [ResponseCache(CacheProfileName = "NoStore")]
    public class RoomsMetricsController : ControllerBase
    {
        /// <summary>
        /// Get rooms with meeting and attendees metrics.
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
        /// </remarks>
        /// <response code="200">Ok.</response>
        /// <response code="404">No data available from analytics.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<RoomMetrics> Get([FromBody] SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // The summary is a single aggregate over every room that matches the filters, not one
            // entry per room.
            var metrics = analytics.Instance.GetRoomMetricsSummary(Utils.ParseStringList(searchParams?.RoomIds), Utils.ParseStringList(searchParams?.GroupIds), Utils.ParseStringList(searchParams?.Tags),
                                                      Utils.ParseDate(searchParams?.StartDate), Utils.ParseDate(searchParams?.EndDate));

            // Unlike the list endpoints, a null summary is reported as 404 instead of an empty
            // result, so callers must handle both 200 and 404.
            if (metrics != null)
                return metrics;

            return NotFound(new ErrorBody { Code = 404, Message = $"No results found" });
        }
    }
}
