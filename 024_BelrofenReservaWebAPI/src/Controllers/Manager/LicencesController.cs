/*
 * Exposes the manager licence endpoints: listing and fetching installed licences, adding,
 * validating and deleting them, and creating or reading an activation code. Each action gets its
 * LicenceService from the container per request and passes the request data straight to it. It
 * turns the service's result or exception into an HTTP status and a ResponseBody or ErrorBody
 * payload. The two read actions also support conditional requests: they compute an ETag from the
 * response they would send and return 304 when the client's If-None-Match matches it. Writes pass
 * the raw request body text to the service unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// The class-level "manager.read" policy applies to every action. Actions that also carry
    /// "manager.readwrite" need both policies, because ASP.NET Core requires every Authorize
    /// attribute on the controller and the action to succeed.
    /// </summary>
    [ApiController]
    [Route("api/manager/licences")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [Authorize("manager.read")]
    [ResponseCache(CacheProfileName = "NoCache")]
    public class LicencesController : ControllerBase
    {
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 500)]

        public ActionResult<ResponseBody<IEnumerable<LicenceDTO>>> GetLicences([FromServices] LicenceService licencesService)
        {
            // Stays null when the header is absent, so the ETag comparison below can never match
            // and the full body is sent. If the header has several values, only the first one is
            // used.
            string ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            // A null result from the service means the fetch failed and becomes a 500 response. An
            // empty sequence is still a success: it gives Data empty and Count 0.
            IEnumerable<LicenceDTO> licences = licencesService.GetLicences();

            if (licences != null)
            {
                // Count() walks the sequence once more to fill the Count field. The checksum below
                // covers Data and Count together, so a change to either one changes the ETag.
                ResponseBody<IEnumerable<LicenceDTO>> results = new ResponseBody<IEnumerable<LicenceDTO>> { Data = licences, Count = licences.Count() };

                // The ETag is a checksum of the serialized response body, so it changes only when
                // the content changes. It is added before the branch below, so a 304 response
                // carries the same ETag as a full 200.
                string eTag = JsonUtils.GenerateChecksum(results);
                Response.Headers.Add(HeaderNames.ETag, eTag);

                // The test is exact string equality with the client's value. For example, a client
                // that sends back the ETag it received unchanged gets 304; any other value gets
                // the full body.
                if (eTag != ifNoneMatch)
                {
                    return results;
                }
                else
                {
                    return StatusCode(304);
                }
            }
            else
            {
                return StatusCode(500, new ErrorBody {Code = 500, Message = "Failed to fetch licences" });
            }
        }

        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]

        public ActionResult<ResponseBody<LicenceDTO>> GetLicence([FromRoute] int id, [FromServices] LicenceService licencesService)
        {
            string ifNoneMatch = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            try
            {
                // The service can reject the id with an ArgumentException, which becomes a 400
                // response. A null result means no licence has that id, which becomes a 404
                // response. The ETag handling is the same as in GetLicences, but without a Count.
                LicenceDTO licence = licencesService.GetLicence(id);

                if (licence != null)
                {
                    ResponseBody<LicenceDTO> results = new ResponseBody<LicenceDTO> { Data = licence };

                    string eTag = JsonUtils.GenerateChecksum(results);
                    Response.Headers.Add(HeaderNames.ETag, eTag);

                    if (eTag != ifNoneMatch)
                    {
                        return results;
                    }
                    else
                    {
                        return StatusCode(304);
                    }
                }
                else
                {
                    // The 404 body carries only the code, with no message.
                    return NotFound(new ErrorBody { Code = 404 });
                }

            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [Authorize("manager.readwrite")]
        public async Task<ActionResult> DeleteLicence([FromRoute] int id, [FromServices] LicenceService licencesService)
        {
            try
            {
                // A missing licence is reported by LicenceNotFoundException and becomes 404. An
                // ArgumentException becomes 400. On success the response is 204 with no body.
                await licencesService.DeleteLicence(id).ConfigureAwait(false);
                return NoContent();
            }
            catch (LicenceNotFoundException ex)
            {
                return NotFound(new ErrorBody { Code = 404, Message = ex.Message});
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        [HttpPost]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize("manager.readwrite")]
        public async Task<ActionResult<ResponseBody<int>>> AddLicence([FromServices] LicenceService licencesService)
        {
            try
            {
                // The whole request body is read as UTF-8 text and passed to the service unchanged
                // as the licence content. The body is not model-bound, so the client posts the
                // licence text directly.
                using (StreamReader reader = new StreamReader(Request.Body, Encoding.UTF8))
                {
                    int id = await licencesService.AddLicence(await reader.ReadToEndAsync()).ConfigureAwait(false);

                    // Returns 201 with a Location header that routes to GetLicence for the new id.
                    // The id in the body is formatted with the invariant culture, so 1234 is sent
                    // as "1234" whatever the server's locale.
                    return CreatedAtAction(nameof(GetLicence), new { id }, new ResponseBody<string> { Data = id.ToString(CultureInfo.InvariantCulture) });
                }
            }
            catch (LicenceAlreadyAppliedException ex)
            {
                // Catch clauses are tried in order, so the specific licensing exceptions map to
                // 409 and 400 before the general BelrofenLicensingException maps to 500.
                // ArgumentException, for example from bad input, also gives 400.
                return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
            }
            catch (LicenceInvalidException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
            catch (BelrofenLicensingException ex)
            {
                return StatusCode(500, new ErrorBody { Code = 500, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        [HttpPost("validate")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize("manager.readwrite")]
        public async Task<ActionResult<ResponseBody<LicenceDTO>>> ValidateLicence([FromServices] LicenceService licencesService)
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body, Encoding.UTF8))
                {
                    // The body is read the same way as in AddLicence and checked by the service's
                    // synchronous ValidateLicence. The licence details come back with 200, and the
                    // exceptions map to the same statuses as in AddLicence.
                    LicenceDTO result = licencesService.ValidateLicence(await reader.ReadToEndAsync());

                    return Ok(new ResponseBody<LicenceDTO> { Data = result });
                }
            }
            catch (LicenceAlreadyAppliedException ex)
            {
                return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
            }
            catch (LicenceInvalidException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
            catch (BelrofenLicensingException ex)
            {
                return StatusCode(500, new ErrorBody { Code = 500, Message = ex.Message });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
            }
        }

        [HttpPost("activationCode")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize("manager.readwrite")]
        public ActionResult<ResponseBody<ActivationCodeDTO>> GenerateActivationCode([FromBody] ActivationCodeRequestDTO activationCodeRequest, [FromServices] LicenceService licencesService)
        {
            try
            {
                // Only BelrofenLicensingException is mapped here; any other failure propagates to
                // the framework's error handling.
                return Ok(new ResponseBody<ActivationCodeDTO> { Data = licencesService.GenerateActivationCode(activationCodeRequest.Text) });
            }
            catch (BelrofenLicensingException ex)
            {
                return StatusCode(500, new ErrorBody { Code = 500, Message = ex.Message });
            }
        }

        [HttpGet("activationCode")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public ActionResult<ResponseBody<ActivationCodeDTO>> GetActivationCode([FromServices] LicenceService licencesService)
        {
            try
            {
                // This action has no "manager.readwrite" attribute, so any caller that passes the
                // class-level read policy can fetch the activation code. An
                // ActivationCodeInvalidException from the service is returned as 500.
                return Ok(new ResponseBody<ActivationCodeDTO> { Data = licencesService.GetActivationCode() });
            }
            catch (ActivationCodeInvalidException ex)
            {
                return StatusCode(500, new ErrorBody { Code = 500, Message = ex.Message });
            }
        }
    }
}
