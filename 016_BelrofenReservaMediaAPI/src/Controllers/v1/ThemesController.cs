/*
 * Serves theme data for an id, media type and media version, and registers media items. Get parses
 * the version, asks ThemesService for the theme and computes its checksum. It then compares that
 * checksum with If-None-Match or the checksum query value. Image data is fetched only when the
 * client's checksum differs. Register passes each media item to ThemesService in turn and joins
 * their result messages into one response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Responses.v1;
using Belrofen.Reserva.MediaAPI.Services;
using Semver;
using System.Text;
using ThemeResponseBase = Belrofen.Reserva.MediaAPI.Responses.v1.ThemeResponseBase;

namespace Belrofen.Reserva.MediaAPI.Controllers.v1
{
    [Route("")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "mediaApi-v1.0")]
    [Authorize]
    public class ThemesController : ControllerBase
    {
        [HttpGet]
        [Route("{id}/theme/1.0/{media}/{mediaVersion}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<ThemeResponseBase>> Get([FromRoute] string id, [FromRoute] string media, [FromRoute] string mediaVersion, [FromQuery] string? checksum, [FromServices] ThemesService themesService)
        {
            // Same checksum source rule as in the rooms controller: the header takes precedence,
            // and the flag marks a value taken from the query string.
            var defaultChecksum = false;

            string clientChecksum;

            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                clientChecksum = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault()!;
            }
            else
            {
                clientChecksum = checksum;
                defaultChecksum = true;
            }
            // SemVersion.Parse throws on a version string it cannot read, and nothing in this
            // method catches that exception.
            var result = themesService.GetThemeResponse(id, media, Semver.SemVersion.Parse(mediaVersion, SemVersionStyles.Any));

            if (result == null)
            {
                return NotFound(new ConnectorActionResponse { Code = 404, Message = "Media specified not found", Succeeded=false });
            }
            // The checksum is computed here, after the lookup, so both the ETag and the comparison
            // below use it.
            result.GenerateChecksum();

            Response.Headers.Add("ETag", result.Checksum);
            if (clientChecksum != result.Checksum)
            {
                // Image data is loaded only on this full-response path; images with an empty
                // FileId are skipped, and the rest are fetched one at a time.
                if (result != null && result.Images !=null)
                {
                    foreach (var image in result.Images.Values)
                    {
                        if (!String.IsNullOrEmpty(image.FileId))
                        {
                            await themesService.FetchImageData(image).ConfigureAwait(false);
                        }
                    }
                }
                return result;
            }
            else if (defaultChecksum)
            {
                // Needed for PUSH which does not support ETags which compares using the check checksum (basically check if resource has changed)
                return new ThemeResponseBase(result);
            }
            else
            {
                return StatusCode(304);
            }           
        }

        /// <summary>
        /// Items are registered one by one in request order, and each returned string becomes one
        /// line of Message. The response always reports Code 200 and Succeeded true, whatever the
        /// strings say, and an exception from RegisterMedia is not caught here.
        /// </summary>
        [HttpPost("theme/1.0/register")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<ConnectorActionResponse>> Register([FromBody] IEnumerable<MediaDTO> mediaItems, [FromServices] ThemesService themesService)
        {
            var summaryMessage = new StringBuilder();

            foreach (var mediaItem in mediaItems)
            {
                summaryMessage.AppendLine(await themesService.RegisterMedia(mediaItem).ConfigureAwait(false));
            }

            return new ConnectorActionResponse { Code = 200, Succeeded=true, Message = summaryMessage.ToString() };
        }
    }
}
