/*
 * Serves one POST endpoint that returns room usage records for filters sent in the request body.
 * It first checks that the injected analytics service is available. It then turns the raw filter
 * fields into lists and dates with Utils helpers, queries the service's Instance and returns the
 * rows. When analytics is unavailable it answers 503 with an error body.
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
    [Route("api/analytics/rooms/usage")]
    [ResponseCache(CacheProfileName = "NoStore")]
    [ApiController]
    [ApiExplorerSettings(GroupName = ApiDefinitions.Analytics.ApiDoc)]
    [Authorize("analytics.read")]
    public class RoomsUsageController : ControllerBase
    {
        /// <summary>
        /// Fetch the room usage data for a given date range
        /// </summary>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<RoomUsage>> Get(SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            // Checked first, so Instance is never touched when analytics is unavailable.
            if (analytics.IsAvailable)
            {
                // The null-conditional access means a missing body passes null to each parser
                // instead of throwing.
                var roomIds = Utils.ParseStringList(searchParams?.RoomIds);
                var groupIds = Utils.ParseStringList(searchParams?.GroupIds);
                var tags = Utils.ParseStringList(searchParams?.Tags);
                var startDate = Utils.ParseDate(searchParams?.StartDate);
                var endDate = Utils.ParseDate(searchParams?.EndDate);

                var data = analytics.Instance.GetRoomUsage(roomIds, groupIds, tags, startDate, endDate);
                // ToList enumerates the result inside the action. A null result becomes an empty
                // list, so the client gets 200 with an empty array.
                return data?.ToList() ?? new List<RoomUsage>();
            }
            else
            {
                return StatusCode(503, new ErrorBody { Code = 503, Message = "Analytics unavailable" });
            }
        }
    }
}
