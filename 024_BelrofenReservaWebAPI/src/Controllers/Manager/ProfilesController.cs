/*
 * Serves create, read, update, delete and reset operations on media profiles, passing all storage
 * work to a RoomFacilitiesService injected into each action. Every action needs the manager.read
 * policy from the class, and the write actions also need manager.readwrite, since ASP.NET Core
 * requires both attributes to pass. The two GET actions hash the response body into a checksum,
 * send it as the ETag and answer 304 when it equals the client's If-None-Match value. The write
 * actions turn exceptions from the service into status codes: ItemExistsException gives 409,
 * ItemNotFoundException gives 404, and ArgumentException or InvalidOperationException gives 400.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// Manages media profiles
    /// </summary>
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [Route("api/manager/profiles")]
    [ApiController]
    [Authorize(Policy = "manager.read")]
    public class ProfilesController : ControllerBase
    {
        /// <summary>
        /// Fetches the defined media profiles.
        /// </summary>
        [HttpGet()]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public ActionResult<ResponseBody<IEnumerable<MediaProfileDTO>>> GetProfiles([FromQuery] string parentGroupId, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // A missing If-None-Match header leaves this null, so any non-null checksum differs
            // from it and the full body is returned.
            string eTag = null;

            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // Only the first header value is taken, and it is later compared as an exact
                // string, so the client must echo the ETag verbatim to get a 304.
                eTag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            // A null result is treated as a service failure and ends in the 500 response at the
            // bottom.
            var profiles = roomFacilitiesService.GetProfiles();

            if (profiles != null)
            {
                if (parentGroupId != null)
                {
                    // Where is deferred, so this filter runs each time the sequence is enumerated:
                    // once for Count() and again when the body is serialized for the checksum and
                    // the response.
                    profiles = profiles.Where(p => p.Groups.Contains(parentGroupId));
                }

                // Count reflects the filtered set; for example, 5 profiles of which 2 list the
                // requested group give Data with 2 items and Count 2.
                var result = new ResponseBody<IEnumerable<MediaProfileDTO>> { Data = profiles, Count = profiles.Count() };

                // The checksum covers the whole body, including Count, so a change to any returned
                // profile or to the filter result yields a different ETag.
                var checkSum = JsonUtils.GenerateChecksum(result);

                // The ETag header is set before the branch, so it is sent with both the 200 and
                // the 304 response.
                Response.Headers.Add(HeaderNames.ETag, checkSum);

                // If the checksums matches the users local data, no need to return it.
                if (checkSum != eTag)
                {
                    return result;
                }

                // Returned when the client's copy matches, with no body.
                return StatusCode(StatusCodes.Status304NotModified);
            }

            // Reached only when the service returned null, not when the filter leaves an empty
            // list, which still returns 200 with Count 0.
            return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody { Code = StatusCodes.Status500InternalServerError, Message = "Failed to fetch profiles" });
        }

        /// <summary>
        /// Fetches the specified media profile.
        /// </summary>
        /// <param name="id">Profile ID</param>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        public ActionResult<ResponseBody<MediaProfileDTO>> GetProfile([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            string eTag = null;

            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                eTag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                // A null result means no profile has this id and gives 404; an ArgumentException
                // thrown by the service becomes 400 in the catch below.
                var profile = roomFacilitiesService.GetProfile(id);

                if (profile != null)
                {
                    // Count is not set for a single profile, so it keeps its default value in the
                    // body and in the checksum.
                    var result = new ResponseBody<MediaProfileDTO> { Data = profile };

                    var checkSum = JsonUtils.GenerateChecksum(result);

                    Response.Headers.Add(HeaderNames.ETag, checkSum);

                    if (checkSum != eTag)
                    {
                        return result;
                    }

                    return StatusCode(StatusCodes.Status304NotModified);
                }

                // The 404 body carries only the code, with no message.
                return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound });
            }
            catch (System.ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = ex.Message });
            }
        }

        /// <summary>
        /// Creates a new media profile
        /// </summary>
        /// <param name="profile">Profile data. To set a profile as the default, supply an ID of 'default'.</param>
        /// <returns>Id of the new profile</returns>
        [HttpPost]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult<ResponseBody<string>> CreateProfile([FromBody] MediaProfileDTO profile, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The service returns the stored profile's id; a null or empty id is treated as
                // failure and gives 500.
                string profileId = roomFacilitiesService.AddProfile(profile);

                if (!string.IsNullOrEmpty(profileId))
                {
                    // Gives 201 with a Location header built from the GetProfile route and the new
                    // id, and also returns the id in the body.
                    return CreatedAtAction(nameof(GetProfile), new { id = profileId }, new ResponseBody<string> { Data = profileId });
                }

                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody { Code = StatusCodes.Status500InternalServerError, Message = "Failed to create profile" });
            }
            catch (ItemExistsException ex)
            {
                // Each service exception maps to its own status code, and its message is passed to
                // the client unchanged.
                return Conflict(new ErrorBody { Code = StatusCodes.Status409Conflict, Message = ex.Message });
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = ex.Message });
            }
            catch (System.ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = ex.Message });
            }
        }

        /// <summary>
        /// Updates a profile
        /// </summary>
        /// <param name="id">Profile ID</param>
        /// <param name="profile">Profile data</param>
        [HttpPut("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult UpdateProfile([FromRoute] string id, [FromBody] MediaProfileDTO profile, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The route id decides which profile is updated: for example, route "a1" with body
                // id "a2" gives 400, while an empty body id is filled in as "a1".
                if (!string.IsNullOrEmpty(profile.Id))
                {
                    if (profile.Id != id)
                    {
                        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "Profile ID in body does not match ID in route" });
                    }
                }
                else // Assume Id missing from body.
                {
                    // The incoming DTO is changed in place so that the service receives the route
                    // id.
                    profile.Id = id;
                }

                // A false return gives 500; failures the service reports by exception are mapped
                // by the catch blocks below.
                if (roomFacilitiesService.UpdateProfile(profile))
                {
                    return NoContent();
                }

                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody { Code = StatusCodes.Status500InternalServerError, Message = "Failed to update profile" });
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = ex.Message });
            }
            catch (ItemExistsException ex)
            {
                return Conflict(new ErrorBody { Code = StatusCodes.Status409Conflict, Message = ex.Message });
            }
            catch (System.InvalidOperationException ex)
            {
                // InvalidOperationException and ArgumentException both give 400 with the exception
                // message.
                return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = ex.Message });
            }
            catch (System.ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = ex.Message });
            }
        }

        /// <summary>
        /// Deletes a media profile
        /// </summary>
        /// <param name="id">Profile ID</param>
        [HttpDelete("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult DeleteProfile([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // Nothing is returned to check; success means no exception was thrown, and it
                // gives 204 with no body.
                roomFacilitiesService.DeleteProfile(id);

                return NoContent();
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = ex.Message });
            }
            catch (System.InvalidOperationException ex)
            {
                // InvalidOperationException from the delete gives 400, just like an
                // ArgumentException.
                return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = ex.Message });
            }
            catch (System.ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = ex.Message });
            }
        }

        /// <summary>
        /// Resets media profiles
        /// </summary>
        /// <param name="all">if true, all profiles will be removed, else profiles with groups will be preserved</param>
        [HttpPost("reset")]
        [ProducesResponseType(204)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult ResetProfiles([FromQuery] bool all, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // No exception is caught here, so any failure in the reset goes up to the framework's
            // error handling instead of becoming an ErrorBody.
            roomFacilitiesService.ResetProfiles(all);

            return NoContent();
        }
    }
}
