using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Model;
using Belrofen.Reserva.Analytics;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
    /// <summary>
    /// Every action needs the analytics.read policy, and responses are never cached because of the
    /// NoStore profile.
    /// </summary>
    [Authorize("analytics.read")]
    [Route("api/analytics/rooms")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "room-analytics-v1.0")]
    [ResponseCache(CacheProfileName = "NoStore")]
    public class RoomsController : ControllerBase
    {
        /// <summary>
        /// The mapper is only used to turn analytics rooms into DTOs; the metrics results are
        /// returned without mapping.
        /// </summary>
        private readonly IMapper _mapper;

        public RoomsController(IMapper mapper)
        {
            _mapper = mapper;
        }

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
        /// By default all rooms are included in the response, with zero values if no meetings exist.
        /// If roomIds, groupIds or tags are specified only those rooms are included; with either a meeting and attendee count,
        /// or zero values if no meetings exist in the specified date range.
        /// </remarks>
        /// <response code="200">Ok.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<RoomWithMetrics>> GetRoomsWithMetrics([FromBody] SearchWithDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            // This check must come before analytics.Instance is used, because the instance is only
            // read once availability is confirmed.
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // The filter strings and dates are parsed before the call, and a null body is passed
            // through as null filters, which means no filter and therefore all rooms.
            var rooms = GetRoomsWithMetrics(Utils.ParseStringList(searchParams?.RoomIds), Utils.ParseStringList(searchParams?.GroupIds), Utils.ParseStringList(searchParams?.Tags),
                                            Utils.ParseDate(searchParams?.StartDate), Utils.ParseDate(searchParams?.EndDate), analytics.Instance)?.ToList();

            // A null result from the reader becomes an empty list, so this endpoint answers 200
            // with an empty array rather than 404.
            return rooms ?? new List<RoomWithMetrics>();
        }
        
        /// <summary>
        /// Get a specific room with meeting and attendees metrics.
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
        [HttpPost("{roomId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<RoomWithMetrics> GetByRoom([FromRoute] string roomId, [FromBody] SearchByDateParams searchParams, [FromServices] AnalyticsService analytics)
        {
            // An empty or missing roomId is answered with 503, not 404, so callers cannot tell it
            // apart from analytics being down.
            if (!analytics.IsAvailable || string.IsNullOrEmpty(roomId))
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // The room id goes through the same list parser, so a comma in it would ask for
            // several rooms, but only the first result is returned.
            var rooms = GetRoomsWithMetrics(Utils.ParseStringList(roomId), null, null,
                                            Utils.ParseDate(searchParams?.StartDate), Utils.ParseDate(searchParams?.EndDate), analytics.Instance);

            // A missing room and a room without results both end up as null here, and both lead to
            // 404.
            var room = rooms?.FirstOrDefault();
            if (room != null)
                return room;

            return NotFound(new ErrorBody { Code = 404, Message = $"No results found" });
        }

        /// <summary>
        /// Get a list of Rooms in Analytics.
        /// </summary>
        /// <remarks>
        /// The list can be filtered by lists of RoomIds, GroupIds or Tags. Groups are based on Office365, ExchangeGroups will not return any results.
        /// Filters are case insensitive and should be URI encoded. Separate each value by the standard comma.
        ///
        /// RoomIds are case insensitive and have matching for the following forms; Id, Email or part of the Email address.
        ///
        /// Groups are exact matched to those in rooms.
        ///
        /// Tags can be matched on part of the tag name, not case sensitive and the tag can be at any position in the actual tag value.
        /// </remarks>
        /// <response code="200">Ok.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpPost("list")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<AnalyticsRoomDTO>> GetRoomList([FromBody] SearchParams searchParams, [FromServices] AnalyticsService analytics)
        {
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // This call takes no dates, so the room list does not depend on any date range.
            var rooms = analytics.Instance.GetRooms(Utils.ParseStringList(searchParams?.RoomIds), Utils.ParseStringList(searchParams?.GroupIds), Utils.ParseStringList(searchParams?.Tags))?.ToList();

            // Mapping an empty list still yields an empty array, so the response is never null.
            var response = _mapper.Map<IEnumerable<AnalyticsRoomDTO>>(rooms ?? new List<AnalyticsRoom>());

            return Ok(response);
        }

        /// <summary>
        /// Get a list of Room tags in Analytics.
        /// </summary>
        /// <response code="200">Ok.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpGet("tags")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<string>> GetTags([FromServices] AnalyticsService analytics)
        {
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            // A null tag collection is answered as an empty list with status 200.
            var tags = analytics.Instance.GetTags()?.ToList();

            return tags?? new List<string>();
        }


        /// <summary>
        /// This is a thin wrapper over the reader, shared by the list action and the single-room
        /// action so both build the query the same way.
        /// </summary>
        private IEnumerable<RoomWithMetrics> GetRoomsWithMetrics(IEnumerable<string> roomIds, IEnumerable<string> groupIds, IEnumerable<string> tags, 
                                                                 DateTime? startDate, DateTime? endDate, IAnalyticsReader analytics)
        {
            return analytics.GetRoomMetrics(roomIds, groupIds, tags, startDate, endDate);
        }
    }
}
