/*
 * Serves the legacy room lists at the controller's root route to authorized callers, using the
 * same checksum ETag scheme as the facilities listing: the result's hash is sent as the ETag, and
 * a matching If-None-Match gets 304.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.MediaAPI.Responses.v1;
using Belrofen.Reserva.MediaAPI.Services;

namespace Belrofen.Reserva.MediaAPI.Controllers.v1
{
    [Route("")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "mediaApi-v1.0")]
    [Authorize]
    public class RoomListController : ControllerBase
    {

        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(304)]
        public ActionResult<IEnumerable<RoomListsResponse>> Get([FromServices] RoomFacilitiesService roomFacilitiesDataService)
        {
            string? eTag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                eTag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            var results = roomFacilitiesDataService.LegacyGetRoomLists();

            // A null result from LegacyGetRoomLists is the only path to 404; an empty sequence
            // still returns 200 with an empty list.
            if (results != null)
            {
                //add eTags here
                var csum = JsonUtils.GenerateChecksum(results);
                Response.Headers.Add("ETag", csum);
                if (csum != eTag)
                {
                    return results.ToList();
                }
                else
                {
                    return StatusCode(304);
                }
            }
            return NotFound(new ErrorBody()
            {
                Code = 404,
                Message = "No results found"
            });

        }
    }
}
