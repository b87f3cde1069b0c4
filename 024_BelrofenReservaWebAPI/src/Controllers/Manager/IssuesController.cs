using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
	[Route("api/manager/issues")]
	[ResponseCache(CacheProfileName = "NoCache")]
	[ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
	[Authorize("manager.read")]
	[ApiController]
	public class IssuesController : ControllerBase
	{
		/// <summary>Returns collection of room facility issues filtered by room and/or facility ID.</summary>
		/// <param name="roomId">Room identifier.</param>
		/// <param name="facilityId">Room facility identifier.</param>
		/// <param name="includeResolved">Indicates whether to also include resolved issues.</param>
		/// <response code="200">Returns an array of <see cref="DTOs.AssetIssueDTO"/> objects in <b>Data</b> field.</response>
		/// <response code="304">Cached version is validated as fresh, so no data is returned.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpGet]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<AssetIssueDTO>>> GetIssues([FromServices]RoomFacilitiesService roomFacilitiesService, [FromQuery]string roomId = null, [FromQuery]string facilityId = null, [FromQuery]bool includeResolved = false)
		{
			// Same conditional-request handling as the other read actions: a missing header leaves
			// etag null and forces a full response.
			string etag = null;
			if (Request.Headers.ContainsKey("If-None-Match"))
			{
				etag = Request.Headers["If-None-Match"].FirstOrDefault();
			}

			// All filters are optional; null room and facility IDs are passed through to the
			// service unchanged.
			var issues = roomFacilitiesService.GetIssues(roomId, facilityId, includeResolved);
			if (issues != null)
			{
				var resp = new ResponseBody<IEnumerable<AssetIssueDTO>>() { Data = issues, Count = issues.Count() };
				// Count is part of the hashed body, so resolving an issue while includeResolved is
				// false changes both the list and the tag.
				var checksum = JsonUtils.GenerateChecksum(resp);
				Response.Headers.Add("ETag", checksum);

				if (checksum != etag)
				{
					return resp;
				}
				else
				{
					return StatusCode(304);
				}
			}
			else
			{
				return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to fetch issues" });
			}
		}

		/// <summary>Returns room's facility issue with the given identifier.</summary>
		/// <param name="id">Issue ID.</param>
		/// <response code="200">Returns <see cref="DTOs.AssetIssueDTO"/> object in <b>Data</b> field.</response>
		/// <response code="304">Cached version is validated as fresh, so no data is returned.</response>
		/// <response code="404">Issue with specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		[HttpGet("{id}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		public ActionResult<ResponseBody<AssetIssueDTO>> GetIssue([FromRoute] string id, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			string etag = null;
			if (Request.Headers.ContainsKey("If-None-Match"))
			{
				etag = Request.Headers["If-None-Match"].FirstOrDefault();
			}

			try
			{
				// A null result with no exception is answered as 404 with a fixed message.
				var issue = roomFacilitiesService.GetIssue(id);
				if (issue != null)
				{
					var resp = new ResponseBody<AssetIssueDTO>() { Data = issue };
					var checksum = JsonUtils.GenerateChecksum(resp);
					Response.Headers.Add("ETag", checksum);

					if (checksum != etag)
					{
						return resp;
					}
					else
					{
						return StatusCode(304);
					}
				}
				else
				{
					return NotFound(new ErrorBody() { Code = 404, Message = "Room facility issue with specified ID not found" });
				}
			}
			catch (System.ArgumentException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>Create new issue for the specified room and facility.</summary>
		/// <response code="201"><b>Request.Id</b> field contains ID of the created issue.</response>
		/// <response code="404">Room or facility with specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="409">There is already an issue registered for the specified room and facility. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpPost()]
		[ProducesResponseType(201)]
		[ProducesResponseType(409)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize("manager.readwrite")]
		public async Task<ActionResult<ResponseBody<string>>> CreateIssue([FromBody]AssetIssueDTO issue, [FromServices]RoomFacilitiesService roomFacilitiesService, CancellationToken cancellationToken)
		{
			try
			{
				// ConfigureAwait(false) has no synchronization context to skip in ASP.NET Core, so
				// the rest runs on any pool thread either way.
				var issueId = await roomFacilitiesService.AddIssue(issue, cancellationToken).ConfigureAwait(false);
				if (!string.IsNullOrEmpty(issueId))
				{
					// Location points at GetIssue, whose route parameter is "id"; the anonymous
					// object must use that name.
					return CreatedAtAction(nameof(GetIssue), new { id = issueId }, new ResponseBody<string>() { Data = issueId });
				}
				else
				{
					return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to create issue" });
				}
			}
			catch (ItemNotFoundException ex)
			{
				return NotFound(new ErrorBody() { Code = 404, Message = ex.Message });
			}
			catch (InvalidIssueException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
			catch (IssueAlreadyReportedException ex)
			{
				return Conflict(new ErrorBody() { Code = 409, Message = ex.Message });
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>Update issue.</summary>
		/// <response code="204">No Content.</response>
		/// <response code="404">Issue with specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpPut("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize("manager.readwrite")]
		public ActionResult Update([FromRoute]string id, [FromBody]AssetIssueDTO issue, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			try
			{
				// The route ID wins: a differing body ID is rejected, an empty one is overwritten
				// with the route ID.
				if (!string.IsNullOrEmpty(issue.Id))
				{
					if (issue.Id != id)
					{
						return BadRequest(new ErrorBody() { Code = 400, Message = "Issue ID in body does not match ID in route" });
					}
				}
				else
				{
					issue.Id = id;
				}

				if (roomFacilitiesService.UpdateIssue(issue))
				{
					return NoContent();
				}
				else
				{
					return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to update issue" });
				}
			}
			catch (ItemNotFoundException ex)
			{
				return NotFound(new ErrorBody() { Code = 404, Message = ex.Message });
			}
			catch (InvalidChangeException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>Delete issue with the specified ID.</summary>
		/// <response code="204">No Content.</response>
		/// <response code="404">Issue with the specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		[HttpDelete("{issueId}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[Authorize("manager.readwrite")]
		public ActionResult Delete([FromRoute]string issueId, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			try
			{
				// Success is assumed when no exception is thrown.
				roomFacilitiesService.DeleteIssue(issueId);

				return NoContent();
			}
			catch (ItemNotFoundException ex)
			{
				return NotFound(new ErrorBody() { Code = 404, Message = ex.Message });
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
		}
	}
}
