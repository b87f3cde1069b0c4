/*
 * Returns the room groups known to analytics. When the injected analytics service reports itself
 * available, the action reads its groups, maps them to DTOs with the constructor-supplied mapper
 * and returns 200; otherwise it returns 503 with an error body.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
    [Authorize("analytics.read")]
    [Route("api/analytics/rooms/groups")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "room-analytics-v1.0")]
    [ResponseCache(CacheProfileName = "NoStore")]
    public class RoomsGroupsController : ControllerBase
    {
        private readonly IMapper _mapper;

        public RoomsGroupsController(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Get list of Room Groups in Analytics.
        /// </summary>
        /// <response code="200">Ok.</response>
        /// <response code="503">Analytics are unavailable.</response>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<IEnumerable<AnalyticsGroupDTO>> Get([FromServices] AnalyticsService analytics)
        {
            // The analytics instance is only read after this check passes.
            if (!analytics.IsAvailable)
                return StatusCode(503, new ErrorBody { Code = 503, Message = $"Analytics unavailable" });

            var groups = analytics.Instance.GetGroups()?.ToList();

            // A null group result becomes an empty list, so the mapper always gets a collection
            // and callers receive an empty array rather than null.
            var response = _mapper.Map<IEnumerable<AnalyticsGroupDTO>>(groups?? new List<Reserva.Model.Analytics.AnalyticsGroup>());

            return Ok(response);
        }
    }
}
