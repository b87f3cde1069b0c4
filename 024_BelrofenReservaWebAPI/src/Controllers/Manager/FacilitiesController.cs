using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using static Belrofen.Reserva.Model.RoomFacilities.AssetIssue;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// This controller contains all methods to query, create, update and delete room facilities
    /// </summary>
    [ApiController]
    [Authorize(Policy = "manager.read")]
    [Route("api/manager/facilities")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    public class FacilitiesController : ControllerBase
    {
        /// <summary>
        /// This method is used to get a list of facilities
        /// </summary>
        /// <param name="roomFacilitiesService">The RoomFacilitiesService service injected using DI</param>
        /// <param name="roomId">An optional parameter if the UUID of a room to filter on. Facilities linked to this room will be returned.</param>
        /// <param name="includeAvailable">An optional parameter, true by default. A facility whose AvailableQuantity is zero will not be returned if this is false.</param>
        /// <returns>Returns HTTP 200 with the list of facilities in the response. HTTP 304 if data hasn't changed since the last request, HTTP 404 id room ID is not found, and HTTP 500 if something went wrong with the query.</returns>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public ActionResult<ResponseBody<IEnumerable<RoomFacilityDTO>>> GetFacilities([FromServices] RoomFacilitiesService roomFacilitiesService,
                                                                                                   [FromQuery] string? roomId = null,
                                                                                                   [FromQuery] bool includeAvailable = true)
        {
            // When the header is absent this stays null, and a generated checksum string never
            // equals null, so the full body is always returned.
            string? ifNoneMatchHeaderValue = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // Only the first value is used when the header is repeated.
                ifNoneMatchHeaderValue = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                IEnumerable<RoomFacilityDTO>? facilities = roomFacilitiesService.GetFacilities(roomId, includeAvailable);
                if (facilities != null)
                {
                    // Count is taken from the same enumeration that is serialized, so an empty
                    // result gives Count 0 and still returns 200 rather than 404.
                    ResponseBody<IEnumerable<RoomFacilityDTO>> responseBody = new()
                    {
                        Data = facilities,
                        Count = facilities.Count()
                    };

                    // The checksum covers the whole response body, including Count, so any change
                    // in the returned items or in their number produces a different tag.
                    string responseChecksum = JsonUtils.GenerateChecksum(responseBody);

                    // The ETag header is added before the 304 branch, so it is present on both the
                    // 200 and the 304 responses. Headers.Add throws if an ETag has already been
                    // set on this response.
                    Response.Headers.Add("ETag", responseChecksum);

                    // The ETag is compared with the raw first If-None-Match value by exact string
                    // equality, so a client must echo the tag exactly as it was sent. A list of
                    // tags, a weak "W/" prefix or a "*" in the header never matches and yields a
                    // full 200 response.
                    if (responseChecksum != ifNoneMatchHeaderValue)
                    {
                        return responseBody;
                    }
                    else
                    {
                        return StatusCode(304);
                    }
                }
                else
                {
                    // A null from the service is treated as a query failure rather than an empty
                    // result, because an empty list would be returned as a normal 200.
                    return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to fetch facilities" });
                }
            }
            catch (ItemNotFoundException notFoundException)
            {
                // Only GetFacilities maps ItemNotFoundException to 404; here it means the roomId
                // filter named a room that does not exist. An unknown facility ID in the
                // single-item GETs comes back as a null result instead.
                return NotFound(new ErrorBody { Code = 404, Message = notFoundException.Message });
            }
        }

        /// <summary>
        /// This method is used to get an individual room facility
        /// </summary>
        /// <param name="id">The UUID of the room facility to fetch</param>
        /// <param name="roomFacilitiesService">The RoomFacilitiesService service injected using DI</param>
        /// <returns>Returns HTTP 200 with the room facility in the response. HTTP 304 if data hasn't changed since the last request, and HTTP 404 if the room facility is not found.</returns>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        public ActionResult<ResponseBody<RoomFacilityDTO>> GetFacility([FromRoute] string id,
                                                                        [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            string? ifNoneMatchHeaderValue = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatchHeaderValue = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                RoomFacilityDTO? facility = roomFacilitiesService.GetFacility(id);
                if (facility != null)
                {
                    ResponseBody<RoomFacilityDTO> responseBody = new() { Data = facility };

                    // The tag is computed over the wrapped response body rather than the bare DTO,
                    // so it matches only tags issued by this endpoint shape.
                    string responseChecksum = JsonUtils.GenerateChecksum(responseBody);

                    Response.Headers.Add("ETag", responseChecksum);

                    if (responseChecksum != ifNoneMatchHeaderValue)
                    {
                        return responseBody;
                    }
                    else
                    {
                        return StatusCode(304);
                    }
                }
                else
                {
                    // A null facility means the ID is well formed but unknown. The
                    // ArgumentException branch below covers IDs the service rejects as invalid.
                    return NotFound(new ErrorBody { Code = 404, Message = "Room facility with specified ID not found" });
                }
            }
            catch (ArgumentException argumentException)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = argumentException.Message });
            }
        }

        /// <summary>
        /// This method is used to get the issue types which are applicable for a specific room facility
        /// </summary>
        /// <param name="id">The UUID of the room facility to fetch issue types for</param>
        /// <param name="roomFacilitiesService">The RoomFacilitiesService service injected using DI</param>
        /// <returns>Returns HTTP 200 with the issue types for the room facility in the response. HTTP 304 if data hasn't changed since the last request, and HTTP 404 if the room facility is not found.</returns>
        [HttpGet("{id}/issueTypes")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        public ActionResult<ResponseBody<IEnumerable<IssueType>>> GetIssueTypes([FromRoute] string id,
                                                                                [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            string? ifNoneMatchHeaderValue = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatchHeaderValue = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                // A null result is read as an unknown facility. An empty collection means the
                // facility exists but has no applicable issue types, and it returns 200.
                IEnumerable<IssueType>? issueTypes = roomFacilitiesService.GetIssueTypes(id);
                if (issueTypes != null)
                {
                    ResponseBody<IEnumerable<IssueType>> responseBody = new() { Data = issueTypes };

                    string responseChecksum = JsonUtils.GenerateChecksum(responseBody);

                    Response.Headers.Add("ETag", responseChecksum);

                    if (responseChecksum != ifNoneMatchHeaderValue)
                    {
                        return responseBody;
                    }
                    else
                    {
                        return StatusCode(304);
                    }
                }
                else
                {
                    return NotFound(new ErrorBody { Code = 404, Message = "Room facility with specified ID not found" });
                }
            }
            catch (ArgumentException argumentException)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = argumentException.Message });
            }
        }

        /// <summary>
        /// Method to create a room facility
        /// </summary>
        /// <param name="facility">The room facility which needs to be created</param>
        /// <param name="roomFacilitiesService">The RoomFacilitiesService service injected using DI</param>
        /// <returns>Returns HTTP 201 when the room facility is created. HTTP 409 if a room facility already exists. HTTP 404 if room/issue types UUID is not found. HTTP 400 if request data is invalid, and HTTP 500 if something went wrong with saving the data.</returns>
        [HttpPost]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult<ResponseBody<string>> CreateFacility([FromBody] RoomFacilityDTO facility,
                                                                  [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // A null or empty ID returned from the service is reported as a save failure with
                // 500, not as a client error.
                var newFacilityId = roomFacilitiesService.AddFacility(facility);

                if (!string.IsNullOrEmpty(newFacilityId))
                {
                    // The Location header points at GetFacility with the new ID, so the route
                    // parameter name "id" must stay in step with that action.
                    return CreatedAtAction(nameof(GetFacility), new { id = newFacilityId }, new ResponseBody<string> { Data = newFacilityId });
                }
                else
                {
                    return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to create facility" });
                }
            }
            catch (ItemNotFoundException itemNotFound)
            {
                return NotFound(new ErrorBody { Code = 404, Message = itemNotFound.Message });
            }
            catch (ItemExistsException itemExists)
            {
                // The order of the catch clauses matters only if these exception types inherit
                // from ArgumentException. In that case they must come before the ArgumentException
                // catch to keep their own status codes.
                return Conflict(new ErrorBody { Code = 409, Message = itemExists.Message });
            }
            catch (QuantityInvalidException quantityInvalid)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = quantityInvalid.Message });
            }
            catch (ArgumentException argumentException)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = argumentException.Message });
            }
        }

        /// <summary>
        /// Method to update a room facility
        /// </summary>
        /// <param name="id">The UUID of the facility to update</param>
        /// <param name="facility">The updated facility details</param>
        /// <param name="roomFacilitiesService">The RoomFacilitiesService service injected using DI</param>
        /// <returns>Returns HTTP 200 when the facility is updated. HTTP 404 if room/issue types/facility is not found. HTTP 409 if a room facility with updated roomId and providerFacilityId already exists. HTTP 400 if request data is invalid, or ID in body doesn't match with route parameter, and HTTP 500 if something went wrong with saving the data.</returns>
        [HttpPut("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult<ResponseBody<string>> UpdateFacility([FromRoute] string id,
                                                                  [FromBody] RoomFacilityDTO facility,
                                                                  [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The ID is taken from the route. A body ID is optional, but if one is given it
                // must match the route exactly, with a case-sensitive comparison. For example,
                // body "A1" against route "a1" gives 400.
                if (!string.IsNullOrEmpty(facility.Id))
                {
                    if (facility.Id != id)
                    {
                        return BadRequest(new ErrorBody { Code = 400, Message = "Facility ID in body does not match ID in route" });
                    }
                }
                else
                {
                    // The body ID is filled in from the route so the service always receives the
                    // target ID. This mutates the bound DTO.
                    facility.Id = id;
                }

                var updatedFacilityId = roomFacilitiesService.UpdateFacility(facility);

                if (!string.IsNullOrEmpty(updatedFacilityId))
                {
                    return Ok(new ResponseBody<string> { Data = updatedFacilityId });
                }
                else
                {
                    return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to update facility" });
                }
            }
            catch (ItemNotFoundException itemNotFound)
            {
                return NotFound(new ErrorBody { Code = 404, Message = itemNotFound.Message });
            }
            catch (ItemExistsException itemExists)
            {
                return Conflict(new ErrorBody { Code = 409, Message = itemExists.Message });
            }
            catch (QuantityInvalidException quantityInvalid)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = quantityInvalid.Message });
            }
            catch (InvalidChangeException invalidChange)
            {
                // InvalidChangeException is raised only on update, for changes the service refuses
                // to apply to an existing facility, and it maps to 400.
                return BadRequest(new ErrorBody { Code = 400, Message = invalidChange.Message });
            }
            catch (ArgumentException argumentException)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = argumentException.Message });
            }
        }

        /// <summary>
        /// This method is used to delete a room facility
        /// </summary>
        /// <param name="id">The UUID of the room facility to delete</param>
        /// <param name="roomFacilitiesService">The RoomFacilitiesService service injected using DI</param>
        /// <returns>Returns HTTP 204 if the room facility is successfully deleted. HTTP 404 if the room facility is not found. HTTP 400 for any invalid parameter.</returns>
        [HttpDelete("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult DeleteFacility([FromRoute] string id,
                                           [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The delete returns nothing. Success is the absence of an exception, so any
                // exception type not caught below propagates out of the action.
                roomFacilitiesService.DeleteFacility(id);
                return NoContent();
            }
            catch (ItemNotFoundException itemNotFound)
            {
                // An unknown ID gives 404, so repeating a delete after it has succeeded returns
                // 404 rather than 204.
                return NotFound(new ErrorBody { Code = 404, Message = itemNotFound.Message });
            }
            catch (ArgumentException argumentException)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = argumentException.Message });
            }
        }
    }
}
