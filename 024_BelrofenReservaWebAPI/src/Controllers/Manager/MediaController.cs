/*
 * Serves the manager endpoints under api/manager/media for media objects: listing them, fetching
 * one, creating, deleting, reporting the languages they support, and reading or setting legacy
 * media credentials. Each action gets RoomFacilitiesService or MaintenanceService from dependency
 * injection for that request and makes one main service call. It then maps the result, or a known
 * exception type, to a status code with a ResponseBody or ErrorBody. The list, single-item and
 * languages reads share a conditional-GET scheme: they wrap the data in a ResponseBody and derive
 * an ETag from that body with JsonUtils.GenerateChecksum. Whenever data was found they send that
 * ETag, and they answer 304 with no body when it equals the client's If-None-Match value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// The class-level manager.read policy applies to every action; actions that also carry
    /// manager.readwrite must satisfy both policies, because ASP.NET Core requires every Authorize
    /// attribute on the path to pass.
    /// </summary>
    [Route("api/manager/media")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [ApiController]
    [Authorize(Policy = "manager.read")]
    public class MediaController : Controller
    {
        /// <summary>
        /// Get the list of all media objects and their Ids
        /// </summary>
        /// <returns>A <see cref="ResponseBody{T}"/> containing an <see cref="IEnumerable{T}"/> of <see cref="MediaDTO"/></returns>
        [HttpGet]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status304NotModified)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        public ActionResult<ResponseBody<IEnumerable<MediaDTO>>> GetMedia([FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // Stays null when the client sent no If-None-Match, and a null never equals a computed
            // ETag, so a first request always gets the full body.
            string? ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // Only the first header value is kept, so a client listing several tags is matched
                // against the first one alone.
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            var mediaList = roomFacilitiesService.GetMedia();

            // A null from the service is treated as a fetch failure (500); an empty sequence is
            // not null and still returns 200 with Count 0.
            if (mediaList != null)
            {
                // Count is taken by enumerating the sequence, e.g. three media objects give Count
                // 3.
                var etagged = new ResponseBody<IEnumerable<MediaDTO>>
                {
                    Data = mediaList,
                    Count = mediaList.Count()
                };

                // The checksum is computed over the whole wrapper, so Count is part of the hashed
                // body as well as Data.
                var etag = JsonUtils.GenerateChecksum(etagged);
                // The header is added before the comparison, so both the 200 and the 304 responses
                // carry the current ETag.
                Response.Headers.Add(HeaderNames.ETag, etag);

                // This is an exact string comparison, so the client must echo the ETag unchanged;
                // any other value, such as a weak "W/" form or a "*", falls through to a full 200
                // response.
                if (etag != ifNoneMatch)
                {
                    return etagged;
                }
                // The 304 carries no body; the client is expected to reuse its cached copy.
                return StatusCode(StatusCodes.Status304NotModified);
            }
            return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody
            {
                Code = StatusCodes.Status500InternalServerError,
                Message = "Failed to fetch media"
            });
        }

        /// <summary>
        /// Gets the details for a particular media object
        /// </summary>
        /// <param name="id">The media object Id</param>
        /// <param name="roomFacilitiesService"><see cref="RoomFacilitiesService"/></param>
        /// <returns>A <see cref="ResponseBody{T}"/> containing <see cref="MediaDTO"/>. If media object not found, a 404 error</returns>
        [HttpGet("{id}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status304NotModified)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        public ActionResult<ResponseBody<MediaDTO>> GetMedia([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // Same If-None-Match handling as the list action: first value only, null when the
            // header is absent.
            string? ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            try
            {
                // The service signals an unusable id with ArgumentException, which becomes 400,
                // and an unknown id with null, which becomes 404.
                var media = roomFacilitiesService.GetMedia(id);

                if (media != null)
                {
                    // No Count is set here because the body holds a single object rather than a
                    // collection.
                    var etagged = new ResponseBody<MediaDTO>
                    {
                        Data = media
                    };

                    var etag = JsonUtils.GenerateChecksum(etagged);
                    Response.Headers.Add(HeaderNames.ETag, etag);

                    if (etag != ifNoneMatch)
                    {
                        return etagged;
                    }
                    return StatusCode(StatusCodes.Status304NotModified);
                }
                // This 404 body carries only the code, with no Message.
                return NotFound(new ErrorBody
                {
                    Code = StatusCodes.Status404NotFound
                });
            }
            catch (ArgumentException e)
            {
                return BadRequest(new ErrorBody
                {
                    Code = StatusCodes.Status400BadRequest,
                    Message = e.Message
                });
            }
        }

        /// <summary>
        /// Create a new media object
        /// </summary>
        /// <param name="media"><inheritdoc cref="MediaDTO"/></param>
        /// <param name="roomFacilitiesService"><see cref="RoomFacilitiesService"/></param>
        /// <returns>A <see cref="ResponseBody{T}"/> containing the added media object Id</returns>
        [HttpPost]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status409Conflict)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult<ResponseBody<string>> CreateMedia([FromBody] MediaDTO media, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The service returns the new object's id; a null or empty string is treated as a
                // failed insert and reported as 500.
                var addedMedia = roomFacilitiesService.AddMedia(media);

                if (!string.IsNullOrEmpty(addedMedia))
                {
                    // Answers 201 with a Location that points at the GetMedia action, using the
                    // new id as the route value, and also returns the id in the body.
                    return CreatedAtAction(nameof(GetMedia), new
                    {
                        id = addedMedia
                    }, new ResponseBody<string>
                    {
                        Data = addedMedia
                    });
                }
                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody
                {
                    Code = StatusCodes.Status500InternalServerError,
                    Message = "Failed to create media"
                });
            }
            catch (ItemExistsException e)
            {
                // ItemExistsException is caught before ArgumentException, so if it derives from
                // ArgumentException it still maps to 409 rather than 400.
                return Conflict(new ErrorBody
                {
                    Code = StatusCodes.Status409Conflict,
                    Message = e.Message
                });
            }
            catch (ArgumentException e)
            {
                return BadRequest(new ErrorBody
                {
                    Code = StatusCodes.Status400BadRequest,                    
                    Message = e.Message
                });
            }
        }

        /// <summary>
        /// Delete the details of a media object and clear associateds database entries
        /// </summary>
        /// <param name="id">The media object Id</param>
        /// <param name="roomFacilitiesService"><see cref="RoomFacilitiesService"/></param>
        [HttpDelete("{id}")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult DeleteMedia([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The service reports a missing id by throwing ItemNotFoundException, not by a
                // return value, so reaching the next line means the delete went through.
                roomFacilitiesService.DeleteMedia(id);
                // Success returns 204 with no body.
                return NoContent();
            }
            catch (ItemNotFoundException e)
            {
                return NotFound(new ErrorBody
                {
                    Code = StatusCodes.Status404NotFound,
                    Message = e.Message
                });
            }
            catch (ArgumentException e)
            {
                return BadRequest(new ErrorBody
                {
                    Code = StatusCodes.Status400BadRequest,
                    Message = e.Message
                });
            }
        }

        /// <summary>
        /// Get a list of all the languages supported by any media including how many media objects support each language 
        /// </summary>
        /// <returns>A <see cref="ResponseBody{T}"/> containg a <see cref="IEnumerable{T}"/> of <see cref="Language"/></returns>
        [HttpGet("{id?}/languages")]
        [HttpGet("languages")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status304NotModified)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        public ActionResult<ResponseBody<IEnumerable<Language>>> GetMediaLanguages([FromRoute] string? id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // Same If-None-Match handling as the other reads.
            string? ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            try
            {
                // On the plain "languages" route id is null, and that null is passed to the
                // service; on the "{id}/languages" route it carries that media object's id.
                var result = roomFacilitiesService.GetMediaLanguages(id);

                if (result != null)
                {
                    var etagged = new ResponseBody<IEnumerable<Language>>
                    {
                        Data = result,
                        Count = result.Count()
                    };

                    var etag = JsonUtils.GenerateChecksum(etagged);
                    Response.Headers.Add(HeaderNames.ETag, etag);

                    if (etag != ifNoneMatch)
                    {
                        return etagged;
                    }
                    return StatusCode(StatusCodes.Status304NotModified);
                }
                // Only a null result is a 500; an empty language list returns 200 with Count 0.
                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody
                {
                    Code = StatusCodes.Status500InternalServerError,
                    Message = "Failed to fetch media languages"
                });
            }
            catch (ItemNotFoundException e)
            {
                // An ItemNotFoundException from the service, for an unknown id, becomes 404 with
                // the service's message.
                return NotFound(new ErrorBody
                {
                    Code = StatusCodes.Status404NotFound,
                    Message = e.Message
                });
            }
        }

        /// <summary>
        /// Sets media credentials when migrating from media with hashed passwords
        /// </summary>
        /// <param name="credentials"><see cref="UserHashCredentialsDTO"/></param>
        [HttpPut("credentials")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult SetLegacyMediaCredentials([FromBody] UserHashCredentialsDTO credentials, [FromServices] MaintenanceService maintenanceService)
        {
            try
            {
                // On success the action returns a bare 200 with no body.
                maintenanceService.SetLegacyMediaCredentials(credentials);
                return Ok();
            }
            catch (CredentialsException e)
            {
                // A CredentialsException is a server-side failure (500), and its message is
                // appended after a fixed prefix.
                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody { Code = StatusCodes.Status500InternalServerError, Message = "Failed to set credentials: " + e.Message });
            }
            catch (ArgumentException e)
            {
                // Argument problems with the supplied credentials are reported as 400 with the
                // service's message.
                return BadRequest(new ErrorBody
                {
                    Code = StatusCodes.Status400BadRequest,
                    Message = e.Message
                });
            }
        }

        /// <summary>
        /// Get current legacy media credentials
        /// </summary>
        /// <returns><see cref="UserHashCredentialsDTO"/></returns>
        [HttpGet("credentials")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        public ActionResult<ResponseBody<UserHashCredentialsDTO>> GetLegacyMediaCredentials([FromServices] MaintenanceService maintenanceService)
        {
            // This read does not use the ETag scheme, so it always returns the full body when
            // credentials exist.
            var credentials = maintenanceService.GetLegacyMediaCredentials();
            // A null from the service means no credentials have been stored yet, reported as 404.
            if (credentials == null)
            {
                return NotFound(new ErrorBody
                {
                    Code = StatusCodes.Status404NotFound,
                    Message = "Existing credentials not found"
                });
            }
            // Returns 200 with the credentials wrapped in a ResponseBody, with no Count.
            return Ok(new ResponseBody<UserHashCredentialsDTO> { Data = maintenanceService.GetLegacyMediaCredentials() });
        }
    }
}
