/*
 * Serves two POST endpoints that return average room utilisation from the same filter body, one
 * grouped by hour and one by month. Both follow one path. They check that the injected analytics
 * service is available and parse room ids, group ids, tags and the date range through Utils. They
 * then call the matching query on Instance and return its rows, or answer 503 with an error body.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Model;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
    /// <summary>
    /// There is no class-level route, so each action declares its full path under
    /// api/analytics/rooms.
    /// </summary>
    [ResponseCache(CacheProfileName = "NoStore")]
    [ApiController]
    [ApiExplorerSettings(GroupName = ApiDefinitions.Analytics.ApiDoc)]
    [Authorize("analytics.read")]
    public class RoomsUtilisationController : ControllerBase
    {
        /// <summary>
        /// Fetch the room utilisation data by hour for a given date range and given filters
        /// </summary>
        [Route("api/analytics/rooms/avgUtilisationByHour")]
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<AvgUtilisationByHour>> GetByHour(SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            // Availability is tested before anything else, so Instance is only used when analytics
            // is available.
            if (analytics.IsAvailable)
            {

                // With a null body, every filter parser receives null through the null-conditional
                // access.
                var roomIds = Utils.ParseStringList(searchParams?.RoomIds);
                var groupIds = Utils.ParseStringList(searchParams?.GroupIds);
                var tags = Utils.ParseStringList(searchParams?.Tags);
                var startDate = Utils.ParseDate(searchParams?.StartDate);
                var endDate = Utils.ParseDate(searchParams?.EndDate);
                var data = analytics.Instance.GetAvgUtilisationByHour(roomIds, groupIds, tags, startDate, endDate);
                // A null query result is replaced by an empty list, so callers see 200 with an
                // empty array rather than a null body.
                return data?.ToList() ?? new List<AvgUtilisationByHour>();
            }
            else
            {
                return StatusCode(503, new ErrorBody { Code = 503, Message = "Analytics unavailable" });
            }
        }

        /// <summary>
        /// Takes the same parameters and handles errors the same way as GetByHour; only the query
        /// called and the row type differ.
        /// </summary>
        [Route("api/analytics/rooms/avgUtilisationByMonth")]
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<AvgUtilisationByMonth>> GetByMonth(SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            if (analytics.IsAvailable)
            {
                var roomIds = Utils.ParseStringList(searchParams?.RoomIds);
                var groupIds = Utils.ParseStringList(searchParams?.GroupIds);
                var tags = Utils.ParseStringList(searchParams?.Tags);
                var startDate = Utils.ParseDate(searchParams?.StartDate);
                var endDate = Utils.ParseDate(searchParams?.EndDate);
                var data = analytics.Instance.GetAvgUtilisationByMonth(roomIds, groupIds, tags, startDate, endDate);
                return data?.ToList() ?? new List<AvgUtilisationByMonth>();
            }
            else
            {
                // The 503 is set both as the response status and in the ErrorBody Code field.
                return StatusCode(503, new ErrorBody { Code = 503, Message = "Analytics unavailable" });
            }
        }

    }
}
