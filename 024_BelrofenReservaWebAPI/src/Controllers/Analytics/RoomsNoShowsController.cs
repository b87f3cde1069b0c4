using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Model;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
    [Authorize("analytics.read")]
    [Route("api/analytics/rooms/noShows")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "room-analytics-v1.0")]
    [ResponseCache(CacheProfileName = "NoStore")]
    public class RoomsNoShowsController : ControllerBase
    {
        /// <summary>
        /// Get rooms with no show metrics. A no-show meeting is one with meeting attendees, where no attendee responds.
        /// </summary>
        /// <remarks>
        /// Rooms requested should exist in analytics otherwise no results will be returned.
        ///
        /// Include dates for more accurate results, especially if there are more than a few meetings in the database.
        /// If dates are skipped the following defaults are applied;
        /// - Start date will be 30 days before today
        /// - End date will be 1 hour before current date and time
        /// </remarks>
        /// <response code="200">Ok.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<RoomUsage>> Get([FromBody] SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // The full usage data is fetched and filtered here in memory, because the reader is
            // not given a no-show condition.
            var usage = analytics.Instance.GetRoomUsage(Utils.ParseStringList(searchParams?.RoomIds), Utils.ParseStringList(searchParams?.GroupIds), Utils.ParseStringList(searchParams?.Tags),
                                                      Utils.ParseDate(searchParams?.StartDate), Utils.ParseDate(searchParams?.EndDate));

            // A null usage result gives an empty list with status 200, the same as when no room
            // has any no-shows.
            if (usage != null)
            {
                // Only rooms with at least one no-show are kept, and each one is copied with just
                // its id, name, organiser and count. For example, usage rows with 0, 2 and 5
                // no-shows give two entries.
                var noShows = usage.Where(r => r.NoShows > 0)
                                    .Select(r => new RoomUsage { RoomId = r.RoomId, RoomName = r.RoomName, Organiser = r.Organiser, NoShows = r.NoShows })
                                    .ToList();

                return noShows;
            }

            return new List<RoomUsage>();
        }
    }
}
