using System;
using System.Collections.Generic;
using System.Linq;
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
	/// <summary>
	/// Every action requires the manager.read policy; write actions add manager.readwrite on top,
	/// so a caller needs both to create, update or delete.
	/// </summary>
	[Route("api/manager/groups")]
	[ResponseCache(CacheProfileName = "NoCache")]
	[ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
	[Authorize("manager.read")]
	[ApiController]
	public class GroupsController : ControllerBase
	{
		/// <summary>Returns collection of groups for the given root group ID (or all top-level groups if no root ID is specified).</summary>
		/// <param name="connectionId">Client connection identifier.</param>
		/// <param name="parentGroupId">Root group ID to fetch child groups for. If empty, all top-level groups will be returned.</param>
		/// <param name="asHierarchy">Whether to represents items in the collection hierarchically, i.e. include descendants (child, grandchildren, e.g.).</param>
		/// <response code="200">Returns an array of <see cref="DTOs.GroupDTO"/> objects in <b>Data</b> field.</response>
		/// <response code="304">Cached version is validated as fresh, so no data is returned.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpGet()]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<GroupDTO>>> GetGroups([FromServices]RoomFacilitiesService roomFacilitiesService, [FromQuery]string connectionId, [FromQuery]string parentGroupId, [FromQuery]bool asHierarchy = true, [FromQuery]string query = "", [FromQuery]int page = 0, [FromQuery]int itemsPerPage = 0)
		{
			// Stays null when the client sends no If-None-Match header, so the comparison below
			// never matches and a full body is returned.
			string etag = null;
			if (Request.Headers.ContainsKey("If-None-Match"))
			{
				// Only the first header value is used, so a header listing several tags matches
				// only when the current checksum is first.
				etag = Request.Headers["If-None-Match"].FirstOrDefault();
			}

			// A null result means the service failed; an empty collection is a valid answer and
			// still gets a checksum and a 200.
			var groups = roomFacilitiesService.GetGroups(connectionId, parentGroupId, asHierarchy, query, page, itemsPerPage);
			if (groups != null)
			{
				var resp = new ResponseBody<IEnumerable<GroupDTO>>() { Data = groups, Count = groups.Count() };
				// The checksum covers the whole response body, including Count, so any change to
				// the data or its count yields a new tag.
				var checksum = JsonUtils.GenerateChecksum(resp);
				// The tag is set before the comparison so that a 304 also carries the current
				// ETag.
				Response.Headers.Add("ETag", checksum);

				// The comparison is an exact string match; a weak tag or a quoted variant of the
				// same checksum counts as different and gets a full body.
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
				// No exception handling here: an ArgumentException thrown by the service surfaces
				// as an unhandled error rather than a 400.
				return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to fetch groups" });
			}
		}

		/// <summary>Returns group with the given identifier.</summary>
		/// <param name="id">Group ID.</param>
		/// <param name="asHierarchy">Whether to represent items in the collection hierarchically, i.e. include descendants (child, grandchildren, e.g.).</param>
		/// <response code="200">Returns <see cref="DTOs.GroupDTO"/> object in <b>Data</b> field.</response>
		/// <response code="304">Cached version is validated as fresh, so no data is returned.</response>
		/// <response code="404">Group with specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		[HttpGet("{id}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		public ActionResult<ResponseBody<GroupDTO>> GetGroup([FromRoute] string id, [FromServices]RoomFacilitiesService roomFacilitiesService, [FromQuery]bool asHierarchy = true)
		{
			string etag = null;
			if (Request.Headers.ContainsKey("If-None-Match"))
			{
				etag = Request.Headers["If-None-Match"].FirstOrDefault();
			}

			try
			{
				// ArgumentException from the service, such as a malformed ID, becomes a 400 below;
				// a null result with no exception means not found.
				var group = roomFacilitiesService.GetGroup(id, asHierarchy);
				if (group != null)
				{
					var resp = new ResponseBody<GroupDTO>() { Data = group };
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
					return NotFound(new ErrorBody() { Code = 404 });
				}
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>Create new group.</summary>
		/// <response code="201"><b>Request.Id</b> field contains ID of the created group.</response>
		/// <response code="404">Group with specified ID (either provided in body or one of the parent groups) was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="409">Group with specified ID already exists. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpPost()]
		[ProducesResponseType(201)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 409)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize("manager.readwrite")]
		public ActionResult<ResponseBody<string>> CreateGroup([FromBody]GroupDTO group, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			try
			{
				var groupId = roomFacilitiesService.AddGroup(group);
				if (!string.IsNullOrEmpty(groupId))
				{
					// The Location header points at GetGroup with the new ID, so the route
					// parameter name there must stay "id".
					return CreatedAtAction(nameof(GetGroup), new { id = groupId }, new ResponseBody<string>() { Data = groupId });
				}
				else
				{
					return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to create group" });
				}
			}
			catch (ItemExistsException ex)
			{
				return Conflict(new ErrorBody() { Code = 409, Message = ex.Message });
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

		/// <summary>Update group with the specified ID.</summary>
		/// <response code="204">No Content.</response>
		/// <response code="404">Group with specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpPut("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize("manager.readwrite")]
		public ActionResult Update([FromRoute]string id, [FromBody]GroupDTO group, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			try
			{
				// An ID in the body must equal the route ID; an empty body ID is filled in from
				// the route, so the service always receives the route ID.
				if (!string.IsNullOrEmpty(group.Id))
				{
					if (group.Id != id)
					{
						return BadRequest(new ErrorBody() { Code = 400, Message = "Group ID in body does not match ID in route" });
					}
				}
				else
				{
					group.Id = id;
				}

				// A false result without an exception is reported as a 500, not as not found.
				if (roomFacilitiesService.UpdateGroup(group))
				{
					return NoContent();
				}
				else
				{
					return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to update group" });
				}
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

		/// <summary>Delete group with specified ID.</summary>
		/// <response code="204">No Content.</response>
		/// <response code="404">Group with specified ID was not found. Object with details is returned in <b>Error</b> field.</response>
		/// <response code="400">Bad Request. Object with details is returned in <b>Error</b> field.</response>
		[HttpDelete("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[Authorize("manager.readwrite")]
		public ActionResult Delete([FromRoute]string id, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			try
			{
				// Success is assumed when no exception is thrown; the service's failures arrive
				// only as exceptions.
				roomFacilitiesService.DeleteGroup(id);

				return NoContent();
			}
			catch (HasChildrenException ex)
			{
				return BadRequest(new ErrorBody() { Code = 400, Message = ex.Message });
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

		/// <summary>Returns rooms for given group.</summary>
		/// <param name="id">ID of the group for which to fetch rooms.</param>
		/// <param name="connectionId">Client connection identifier.</param>
		/// <param name="includeDisabled">If <i>true</i>, returned collection will also include disabled rooms.</param>
		/// <response code="200">Returns an array of <see cref="DTOs.RoomDTO"/> objects in <b>Data</b> field.</response>
		/// <response code="304">Cached version is validated as fresh, so no data is returned.</response>
		/// <response code="500">Object with details is returned in <b>Error</b> field.</response>
		[HttpGet("{id}/rooms")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<RoomDTO>>> GetRoomsInGroup([FromRoute]string id, [FromQuery]bool includeDisabled, [FromQuery]string connectionId, [FromServices]RoomFacilitiesService roomFacilitiesService)
		{
			string etag = null;
			if (Request.Headers.ContainsKey("If-None-Match"))
			{
				etag = Request.Headers["If-None-Match"].FirstOrDefault();
			}

			// Rooms come back in Order sort with no text filter; the false flags are passed
			// unchanged on every call from this endpoint.
			var rooms = roomFacilitiesService.GetRooms(connectionId, id, false, null, includeDisabled, Common.SortOptions.Order, false, false);
			if (rooms != null)
			{
				var resp = new ResponseBody<IEnumerable<RoomDTO>>() { Data = rooms, Count = rooms.Count() };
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
				return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to fetch rooms" });
			}
		}
	}
}
