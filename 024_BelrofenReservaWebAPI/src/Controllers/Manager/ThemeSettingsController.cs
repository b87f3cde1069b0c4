/*
 * An ASP.NET Core API controller for managers to list, read, create, update, delete and reset
 * theme settings, and to upload and download a logo for each one. Each action hands the work to
 * the injected RoomFacilitiesService and turns its results and exceptions into HTTP status codes.
 * A null or false result from the service becomes 500, ItemExistsException becomes 409,
 * ItemNotFoundException becomes 404 and ArgumentException becomes 400. The read endpoints send an
 * ETag and answer 304 when the request's If-None-Match equals it. The class-level policy covers
 * reads, the write actions require manager.readwrite, and the logo download allows anonymous
 * callers.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// Provides functions to update theme settings.
    /// </summary>
    [Route("api/manager/themeSettings")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [ApiController]
    [Authorize(Policy = "manager.read")]
    public class ThemeSettingsController : ControllerBase
    {
        /// <summary>
        /// This is 1024 × 1024 bytes. UploadLogo compares against it and also divides by the same
        /// figure to show the limit in MiB in its error message.
        /// </summary>
        private const long DEFAULT_MAX_LOGO_IMAGE_FILE_SIZE_BYTES = 1048576;  // 1 MB.

        /// <summary>
        /// Get the theme settings collection.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public ActionResult<ResponseBody<System.Collections.Generic.IEnumerable<ThemeSettingsDTO>>> GetAllThemeSettings([FromQuery] string parentGroupId, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // Checks 'If-None-Match' header.
            string ifNoneMatch = null;

            // Only the first If-None-Match value is used; without the header ifNoneMatch stays
            // null and never equals a computed tag.
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // The comparison later is plain string equality, so the client must echo the tag
                // exactly as it was issued for a 304 to happen.
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            // A null return from the service is treated as a failed fetch and leads to 500, while
            // an empty sequence is still returned with status 200 and Count 0.
            var themeSettings = roomFacilitiesService.GetThemeSettings();

            if (themeSettings != null)
            {
                if (parentGroupId != null)
                {
                    // The filter keeps entries whose Groups contain the exact id. An empty string
                    // is not null, so it still filters. The Where is deferred, so Count() and
                    // later serialization each enumerate the service's sequence again.
                    themeSettings = themeSettings.Where(s => s.Groups.Contains(parentGroupId));
                }

                // Count holds the number of entries after filtering; for example, with five
                // settings of which two are in the group, Data has two items and Count is 2.
                var result = new ResponseBody<System.Collections.Generic.IEnumerable<ThemeSettingsDTO>>
                {
                    Data = themeSettings,
                    Count = themeSettings.Count()
                };

                // Assigns checksum to the 'ETag' header.
                string chksum = JsonUtils.GenerateChecksum(result);

                // The ETag is added even when a 304 is returned, so the client keeps a current
                // tag. The checksum covers the whole body, so filtered and unfiltered lists get
                // different tags.
                Response.Headers.Add(HeaderNames.ETag, chksum);

                // A 304 carries no body, and the client reuses its cached copy.
                return (chksum == ifNoneMatch) ? StatusCode(304) : result;
            }
            else
            {
                return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to fetch settings" });
            }
        }

        /// <summary>
        /// Gets a specific theme settings entry.
        /// </summary>
        /// <param name="id">The unique theme settings identifier.</param>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        public ActionResult<ResponseBody<ThemeSettingsDTO>> GetThemeSettings([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // Checks 'If-None-Match' header.
            string ifNoneMatch = null;

            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // The same If-None-Match handling as the list endpoint: only the first value is
                // used, and it stays null when the header is absent.
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                // The service may throw ArgumentException for an id it rejects, which the catch
                // turns into 400, while a null result means no such entry and gives 404.
                var data = roomFacilitiesService.GetThemeSettings(id);

                if (data != null)
                {
                    var result = new ResponseBody<ThemeSettingsDTO>
                    {
                        Data = data
                    };

                    // Assigns checksum to the 'ETag' header.
                    string chksum = JsonUtils.GenerateChecksum(result);

                    Response.Headers.Add(HeaderNames.ETag, chksum);

                    // The checksum is computed over the wrapped single entry, so any change in its
                    // fields yields a new tag.
                    return (chksum == ifNoneMatch) ? StatusCode(304) : result;
                }
                else
                {
                    return NotFound(new ErrorBody { Code = 404 });
                }
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        /// <summary>
        /// Creates a new theme setting.
        /// </summary>
        /// <param name="settings">The theme settings to create.</param>
        /// <returns>The location or URI of the newly-added entry.</returns>
        [HttpPost]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult<ResponseBody<string>> CreateThemeSettings([FromBody] ThemeSettingsDTO settings, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The service returns the id of the stored entry; a null or empty id is treated as
                // failure and answered with 500.
                string id = roomFacilitiesService.AddThemeSettings(settings);

                if (!string.IsNullOrEmpty(id))
                {
                    var value = new ResponseBody<string>
                    {
                        Data = id
                    };

                    // CreatedAtAction builds the Location header from the GetThemeSettings route
                    // using this id, and the body wraps the same id.
                    return CreatedAtAction(nameof(GetThemeSettings), new { id }, value);
                }
                else
                {
                    return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to create settings" });
                }
            }
            catch (ItemExistsException ex)
            {
                // Only these three exception types are caught here; any other exception from the
                // service leaves the action uncaught.
                return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        /// <summary>
        /// Updates a specific theme setting.
        /// </summary>
        /// <param name="id">The unique theme settings identifier.</param>
        /// <param name="settings">The settings to update.</param>
        [HttpPut("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult UpdateThemeSettings([FromRoute] string id, [FromBody] ThemeSettingsDTO settings, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            try
            {
                // The route id wins when the body has none: a route of "a" with no body id sets
                // settings.Id to "a". A route of "a" with body id "b" returns 400 before the
                // service is called.
                if (!string.IsNullOrEmpty(settings.Id))
                {
                    if (settings.Id != id)
                    {
                        return BadRequest(new ErrorBody { Code = 400, Message = "Settings ID in body does not match ID in route" });
                    }
                }
                else
                {
                    settings.Id = id;
                }

                // The service reports success as a boolean; false becomes 500, while its
                // exceptions are mapped by the catches below.
                if (roomFacilitiesService.UpdateThemeSettings(settings))
                {
                    return NoContent();
                }
                else
                {
                    return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to update settings" });
                }
            }
            catch (ItemExistsException ex)
            {
                return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        /// <summary>
        /// Deletes a specific theme setting entry.
        /// </summary>
        /// <param name="id">The unique theme settings identifier.</param>
        [HttpDelete("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 405)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult DeleteThemeSettings([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // The entry is looked up first so that the default theme can be refused before any
            // delete is attempted. This lookup sits outside the try block below.
            ThemeSettingsDTO theme = roomFacilitiesService.GetThemeSettings(id);

            // When the lookup finds nothing, the request still goes on to the delete call, and the
            // service's ItemNotFoundException then produces the 404.
            if (theme != null && theme.IsDefault)
            {
                return BadRequest(new ErrorBody { Code = 405, Message = "Cannot delete default theme." });
            }

            try
            {
                // Success is inferred from the absence of an exception, since the service call
                // returns nothing that is checked here.
                roomFacilitiesService.DeleteThemeSettings(id);
                return NoContent();
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        /// <summary>
        /// Upload a theme setting logo image.
        /// </summary>
        /// <param name="file">The form file payload.</param>
        /// <param name="id">The unique theme settings identifier.</param>
        /// <returns>The details of the newly-created logo item.</returns>
        [HttpPost("{id}/logo")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [Authorize(Policy = "manager.readwrite")]
        public async System.Threading.Tasks.Task<ActionResult<UploadItemResult>> UploadLogo(Microsoft.AspNetCore.Http.IFormFile file, [FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // The file is null when the form carries no file that binds to this parameter.
                if (file == null)
                {
                    return BadRequest(new ErrorBody { Code = 400, Message = "No file data" });
                }

                // The content type is trimmed and lower-cased before lookup, so "Image/PNG " and
                // "image/png" are treated alike. A missing ContentType passes null to
                // GetImageFileType.
                var mimeType = file.ContentType?.Trim().ToLowerInvariant();
                var type = MimeUtils.GetImageFileType(mimeType);

                // Only types that MimeUtils maps to a known image FileType are accepted; the
                // rejected type is echoed in the message.
                if (type == FileType.Unknown)
                {
                    return BadRequest(new ErrorBody { Code = 400, Message = "Unsupported Content-Type: " + mimeType });
                }

                // The check is strictly greater than, so a file of exactly 1048576 bytes is
                // accepted and one of 1048577 bytes is refused.
                if (file.Length > DEFAULT_MAX_LOGO_IMAGE_FILE_SIZE_BYTES)
                {
                    // Integer division: 1048576 / 1048576 = 1, so the message reads "File exceeds
                    // file size limit of 1MiB".
                    long sizeMiB = DEFAULT_MAX_LOGO_IMAGE_FILE_SIZE_BYTES / 1048576;

                    return BadRequest(new ErrorBody { Code = 400, Message = $"File exceeds file size limit of {sizeMiB}MiB" });
                }

                // The form stream goes straight to the service with the detected type and the
                // request's cancellation token; an unknown theme id surfaces as
                // ItemNotFoundException and becomes 404.
                UploadItemResult result = await roomFacilitiesService.UploadThemeSettingLogo(file.OpenReadStream(), id, type, cancellationToken).ConfigureAwait(false);

                return Ok(result);
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        /// <summary>
        /// Gets the logo image for the specified theme setting.
        /// </summary>
        /// <param name="id">The unique theme settings identifier.</param>
        [HttpGet("{id}/logo")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [AllowAnonymous]
        public async System.Threading.Tasks.Task<IActionResult> GetThemeSettingsLogo([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                string etag = null;

                if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
                {
                    // The same If-None-Match pattern as the other reads, compared below with the
                    // logo's hash.
                    etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
                }

                FileData upload = await roomFacilitiesService.GetThemeSettingLogo(id, cancellationToken).ConfigureAwait(false);

                // Both the bytes and the MIME type must be present; a null result or a missing
                // part is answered with 404, the same as an unknown id.
                if (upload?.Data != null && upload?.MimeTye != null)
                {
                    // This tag is a SHA-1 of the raw image bytes, Base64-encoded, unlike the JSON
                    // checksum used for the settings endpoints, so it changes only when the image
                    // content changes.
                    var hash = System.Security.Cryptography.SHA1.Create().ComputeHash(upload.Data);
                    string chksum = Convert.ToBase64String(hash);

                    Response.Headers.Add(HeaderNames.ETag, chksum);
                    // Public caching for 60 seconds fits this endpoint because it allows anonymous
                    // callers; after that the browser revalidates with the ETag and can get a 304.
                    Response.Headers[HeaderNames.CacheControl] = "public,max-age=60";  // Browser can cache for 60 seconds.

                    // Passing a file name makes the response carry a Content-Disposition download
                    // name along with the bytes and MIME type.
                    return (chksum == etag) ? StatusCode(304) : File(upload.Data, upload.MimeTye, upload.Filename);
                }
                else
                {
                    return NotFound(new ErrorBody { Code = 404 });
                }
            }
            catch (ItemNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        /// <summary>
        /// Reset theme settings.
        /// </summary>
        [HttpPost("reset")]
        [ProducesResponseType(204)]
        [Authorize(Policy = "manager.readwrite")]
        public ActionResult ResetThemeSettings([FromQuery] bool all, [FromServices] RoomFacilitiesService roomFacilitiesService)
        {
            // The all flag is passed through unchanged and its meaning is decided by the service.
            // The action always answers 204, and any exception from the service propagates.
            roomFacilitiesService.ResetThemeSettings(all);

            return NoContent();
        }
    }
}
