/*
 * Provides licensed facility-management endpoints over RoomFacilitiesService: a GET that lists
 * room facilities with checksum-based ETags, and a POST that reports an issue against one
 * facility. Both actions check the FacilityManagementApp licence first and return 403 before
 * reading any other input. The GET hashes the whole response envelope, sends that hash as the
 * ETag, and answers 304 when the client's If-None-Match equals it. The POST reconciles the
 * facility ID from the route and the body, calls the service, and maps its exceptions to 404, 400
 * or 409.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Requests;
using Belrofen.Reserva.MediaAPI.Services;

namespace Belrofen.Reserva.MediaAPI.Controllers.v1
{
    [Route("facilities")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "mediaApi-v1.0")]
    [Authorize]
    public class FacilitiesController : ControllerBase
    {
        /// <summary>
        /// Gets a list of facilities
        /// </summary>
        /// <param name="facilitiesService">The facility data service</param>
        /// <param name="roomId">The optional room ID to get the facilities for</param>
        /// <param name="enabledRoomsOnly">Returns only enabled room resources (true by default)</param>
        /// <param name="includeResolvedIssues">when set to true, includes all reported issues. is false by default (i.e. includes only active issues)</param>
        /// <returns></returns>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 403)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(304)]
        public ActionResult<ResponseBody<IEnumerable<RoomFacilityDTO>>> Get([FromServices] RoomFacilitiesService facilitiesService, [FromQuery] string? roomId, [FromQuery] bool enabledRoomsOnly = true, [FromQuery] bool includeResolvedIssues = false)
        {
            // The licence check comes before any header or query handling, so unlicensed callers
            // never reach the service.
            if (!LicenceHelper.IsFeatureLicensed(LicenseProperty.FacilityManagementApp))
            {
                return StatusCode(403, new ErrorBody()
                {
                    Code = 403,
                    Message = "Feature not licensed"
                });
            }
            // Only the first If-None-Match value is kept, and it is compared verbatim with the
            // checksum, so it must match exactly.
            string? eTag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                eTag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            // roomId may be null; the flags default to enabled rooms only and active issues only.
            var results = facilitiesService.GetFacilitiesDTO(roomId, enabledRoomsOnly, includeResolvedIssues);

            // Count is set from the same sequence, so it is part of the checksummed payload along
            // with Data.
            var response = new ResponseBody<IEnumerable<RoomFacilityDTO>>()
            {
                Data = results,
                Count = results.Count()
            };
            if (response != null)
            {
                //add eTags here
                var csum = JsonUtils.GenerateChecksum(response);
                // The ETag header is added on both the 200 and the 304 paths. Example: a first
                // call returns checksum X. A repeat call that sends If-None-Match: X while the
                // data is unchanged gets 304 with no body. Any change to the facilities or their
                // count produces a new checksum and a full 200.
                Response.Headers.Add("ETag", csum);
                if (csum != eTag)
                {
                    return response;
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

        /// <summary>
        /// Reports an issue for a facility
        /// </summary>
        /// <param name="id"> Facility/room resource ID</param>
        /// <param name="reportIssueRequest">The request object with the issue details to report</param>
        /// <returns></returns>
        [HttpPost("{id}/issues")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 403)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public async Task<ActionResult<ResponseBody<IEnumerable<RoomFacilityDTO>>>> ReportIssue([FromRoute] string id, [FromBody] ReportIssueRequest reportIssueRequest, [FromHeader(Name ="x-player-timezone")] string? timeZone, [FromServices] RoomFacilitiesService facilitiesService, CancellationToken cancellationToken = default)
        {
            if (!LicenceHelper.IsFeatureLicensed(LicenseProperty.FacilityManagementApp))
            {
                return StatusCode(403, new ErrorBody()
                {
                    Code = 403,
                    Message = "Feature not licensed"
                });
            }
            // The facility can come from the route or the body; the request is rejected only when
            // both are empty.
            if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(reportIssueRequest.FacilityId))
            {
                return BadRequest(new ErrorBody()
                {
                    Code = 400,
                    Message = "No facility ID specified"
                });
            }
            // Reconciliation cases, traced: route "r1" with an empty body ID fills the body ID
            // with "r1"; body "r1" passes; body "r2", or even "R1" because Equals is
            // case-sensitive, is a 400 mismatch. When the route ID is empty, the body ID is used
            // unchanged.
            if (!string.IsNullOrEmpty(id))
            {
                if (string.IsNullOrEmpty(reportIssueRequest.FacilityId))
                {
                    reportIssueRequest.FacilityId = id;
                }
                else
                {
                    if (!id.Equals(reportIssueRequest.FacilityId))
                    {
                        return BadRequest(new ErrorBody()
                        {
                            Code = 400,
                            Message = "Facility ID in request does not match ID in route"
                        });
                    }
                }
            }

            try
            {

                // The timezone comes from the optional x-player-timezone header and is passed
                // through as-is, null when the header is absent.
                var res = await facilitiesService.ReportIssue(reportIssueRequest, timeZone, cancellationToken);
                // A non-null result is returned as a one-element Data array with Count left unset;
                // a null result counts as a failure and becomes 500.
                if (res != null)
                {
                    return new ResponseBody<IEnumerable<RoomFacilityDTO>>()
                    {
                        Data = new[] { res }
                    };
                }
                return StatusCode(500, new ErrorBody()
                {
                    Code = 500,
                    Message = "Failed to report issue"
                });
            }
            catch (ItemNotFoundException ex)
            {
                // The exception mapping matches DeviceController.RegisterDevice: not found becomes
                // 404, an invalid issue becomes 400, and an already reported issue becomes 409.
                return NotFound(new ErrorBody()
                {
                    Code = 404,
                    Message = ex.Message
                });

            }
            catch (InvalidIssueException ex)
            {
                return BadRequest(new ErrorBody()
                {
                    Code = 400,
                    Message = ex.Message
                });

            }
            catch (IssueAlreadyReportedException ex)
            {
                return Conflict(new ErrorBody()
                {
                    Code = 409,
                    Message = ex.Message
                });
            }
        }

    }
}
