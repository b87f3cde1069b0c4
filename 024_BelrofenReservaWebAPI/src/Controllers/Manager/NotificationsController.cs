/*
 * Serves the manager endpoints under api/manager/notifications for notification settings and for
 * the manager notification queue. Every action gets NotificationsService from dependency injection
 * and delegates to it. It maps a null result to 404 and an ArgumentException to 400 with the
 * exception's message. The two reads, settings and queue, use a conditional-GET scheme: they wrap
 * the data in a ResponseBody, derive an ETag from it with JsonUtils.GenerateChecksum, send that
 * ETag, and answer 304 when it equals the client's first If-None-Match value. The settings upsert,
 * settings delete and test send run asynchronously and pass the request's cancellation token to
 * the service.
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
    /// Reads need manager.read; the write actions also carry manager.readwrite, and both policies
    /// must pass.
    /// </summary>
    [Route("api/manager/notifications")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [ApiController]
    [Authorize(Policy = "manager.read")]
    public class NotificationsController : ControllerBase
    {
        #region Manager notifications settings
        /// <summary>
        /// Get the current notification settings
        /// </summary>
        /// <param name="notificationsService"><see cref="NotificationsService"/></param>
        [HttpGet("settings")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status304NotModified)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        public ActionResult<ResponseBody<NotificationSettingsDTO>> GetSettings([FromServices] NotificationsService notificationsService)
        {
            // Null when no If-None-Match header was sent, which guarantees a full response on the
            // first request.
            string? ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            try
            {
                // A null return means no settings are stored, which this action reports as 404.
                var settings = notificationsService.GetSettings();

                if (settings != null)
                {
                    var etagged = new ResponseBody<NotificationSettingsDTO>
                    {
                        Data = settings
                    };

                    // The checksum covers the whole wrapper, so any change to the stored settings
                    // that alters the body gives a new ETag.
                    var etag = JsonUtils.GenerateChecksum(etagged);
                    // Added before the comparison, so the ETag is sent with both the 200 and the
                    // 304 response.
                    Response.Headers.Add(HeaderNames.ETag, etag);

                    // Exact string equality: the client must return the ETag value unchanged to
                    // get a 304.
                    if (etag != ifNoneMatch)
                    {
                        return etagged;
                    }
                    return StatusCode(StatusCodes.Status304NotModified);
                }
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
        /// Create or update notification settings
        /// </summary>
        /// <param name="settings"><see cref="NotificationSettingsDTO"/></param>
        /// <param name="notificationsService"><see cref="NotificationsService"/></param>
        /// <param name="cancellationToken">A cancellation token</param>
        [HttpPut("settings")]
        [HttpPost("settings")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult> CreateSettings([FromBody] NotificationSettingsDTO settings, [FromServices] NotificationsService notificationsService, CancellationToken cancellationToken = default)
        {
            try
            {
                // PUT and POST both reach this one upsert, so either verb creates the settings or
                // replaces existing ones. ConfigureAwait(false) lets the continuation run without
                // the captured context.
                await notificationsService.UpsertSettings(settings, cancellationToken).ConfigureAwait(false);
                // Answers 201 with a Location pointing at GetSettings and no body, since the
                // settings have no id of their own.
                return CreatedAtAction(nameof(GetSettings), null);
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
        /// Clears notification settings
        /// </summary>
        /// <param name="notificationsService"><see cref="NotificationsService"/></param>
        /// <param name="cancellationToken">A cancellation token</param>
        [HttpDelete("settings")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult> DeleteSettings([FromServices] NotificationsService notificationsService, CancellationToken cancellationToken = default)
        {
            // No exception mapping here, so any failure in the service propagates to the
            // framework's error handling instead of producing an ErrorBody.
            await notificationsService.DeleteSettings(cancellationToken).ConfigureAwait(false);
            return NoContent();
        }

        /// <summary>
        /// Sends a test notification
        /// </summary>
        /// <param name="recipients">An array containing the recipient addresses</param>
        /// <param name="notificationsService"><see cref="NotificationsService"/></param>
        /// <param name="cancellationToken">A cancellation token</param>
        /// <returns><see cref="SimpleReponseBody"/></returns>
        [HttpPost("test")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<SimpleReponseBody>> Test([FromBody] IList<NameEmail> recipients, [FromServices] NotificationsService notificationsService, CancellationToken cancellationToken = default)
        {
            try
            {
                // The null check comes first so the Any calls below never run on a null list; an
                // empty list is rejected the same way.
                if (recipients is null || !recipients.Any())
                {
                    return BadRequest(new ErrorBody
                    {
                        Code = StatusCodes.Status400BadRequest,
                        Message = "Request doesn't specify any contacts to send to"
                    });
                }
                // If even one recipient's address gives null from NetUtils.GetEmail, the whole
                // request is rejected with 400 and nothing is sent. For example, with two
                // recipients where one fails, the other gets no message either.
                if (recipients.Any(c => NetUtils.GetEmail(c.Email) is null))
                {
                    return BadRequest(new ErrorBody
                    {
                        Code = StatusCodes.Status400BadRequest,
                        Message = "One or more email addresses invalid"
                    });
                }
                // The service reports its own outcome, and that result's Code becomes the HTTP
                // status, so a failed send can return a non-200 status with the SimpleReponseBody
                // as its body.
                var result = await notificationsService.Test(recipients, cancellationToken).ConfigureAwait(false);
                return StatusCode(result.Code, result);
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
        #endregion

        #region Manager Notifications
        /// <summary>
        /// Gets all the notification in the manager notification queue
        /// </summary>
        /// <param name="notificationsService"><see cref="NotificationsService"/></param>
        /// <returns>A <see cref="ResponseBody{T}"/> containing a list of <see cref="NotificationIssueDTO"/></returns>
        [HttpGet("manager")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status304NotModified)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        public ActionResult<ResponseBody<List<NotificationIssueDTO>>> GetManagerNotifications([FromServices] NotificationsService notificationsService)
        {
            // Same If-None-Match handling as GetSettings.
            string? ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            try
            {
                // A null list is reported as 404; an empty list returns 200 with Count 0.
                var messages = notificationsService.GetManagerNotifications();

                if (messages != null)
                {
                    // Count uses the List's Count property, e.g. five queued notifications give
                    // Count 5.
                    var etagged = new ResponseBody<List<NotificationIssueDTO>>
                    {
                        Data = messages,
                        Count = messages.Count
                    };

                    // The ETag covers Data and Count, so adding or clearing notifications yields a
                    // different tag and a fresh 200.
                    var etag = JsonUtils.GenerateChecksum(etagged);
                    Response.Headers.Add(HeaderNames.ETag, etag);

                    if (etag != ifNoneMatch)
                    {
                        return etagged;
                    }
                    return StatusCode(StatusCodes.Status304NotModified);
                }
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
        /// Clears the manager notification queue
        /// </summary>
        /// <param name="notificationsService"><see cref="NotificationsService"/></param>
        [HttpDelete("manager")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult ClearAllManagerNotifications([FromServices] NotificationsService notificationsService)
        {
            try
            {
                // Success returns 204 with no body.
                notificationsService.ClearAllManagerNotifications();
                return NoContent();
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
        #endregion
    }
}
