/*
 * Serves read and write HTTP endpoints for room tags, passing each request to the injected
 * RoomFacilitiesService and turning its results and exceptions into status codes. The two reads
 * wrap results in ResponseBody, send a checksum of it as the ETag and answer 304 when that equals
 * the client's If-None-Match. Writes need the manager.readwrite policy on top of the class-level
 * manager.read. ItemExistsException maps to 409, ItemNotFoundException to 404 and
 * ArgumentException to 400. A null tag list, an empty new ID or a false update becomes 500, while
 * a missing single tag becomes 404.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;

using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager {
	/// <summary>
	/// Controller responsible for room tags.
	/// </summary>
	[Route("api/manager/tags")]
	[ResponseCache(CacheProfileName = "NoCache")]
	[ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
	[ApiController]
	[Authorize("manager.read")]
	public class TagsController : ControllerBase {
		/// <summary>
		/// Gets all tags.
		/// </summary>
		/// <param name="roomFacilitiesService"></param>
		[HttpGet]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<TagDTO>>> GetTags([FromServices] RoomFacilitiesService roomFacilitiesService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				// Only the first If-None-Match value is kept, and it is later compared by exact
				// string equality, so a list of tags, a W/ prefix or * never matches and a full
				// 200 follows.
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			IEnumerable<TagDTO> data = roomFacilitiesService.GetTags();
			// A null list from the service is treated as a failure and answered with 500 below; an
			// empty list is still a 200 with Count 0.
			if (data is not null) {
				ResponseBody<IEnumerable<TagDTO>> result = new() {
					Data = data,
					Count = data.Count()
				};

				// Add ETag
				string etag = result.GenerateChecksum();
				// The ETag header is set before the comparison, so a 304 carries it too.
				Response.Headers.Add("ETag", etag);
				// Example: if the checksum is "abc" and the client sent "abc", the method returns
				// 304 with no body; any other value, or no header, returns the full result.
				if (etag != ifNoneMatch) {
					return result;
				}
				// Not Modified
				return StatusCode(304);
			}
			return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to fetch tags" });
		}

		/// <summary>
		/// Gets specified tag.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="roomFacilitiesService"></param>
		[HttpGet("{id}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		public ActionResult<ResponseBody<TagDTO>> GetTag([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			try {
				// An ArgumentException from the lookup becomes 400, while a null result means no
				// such tag and becomes 404.
				TagDTO tag = roomFacilitiesService.GetTag(id);
				if (tag is not null) {
					ResponseBody<TagDTO> result = new() {
						Data = tag
					};

					// Add ETag
					string etag = result.GenerateChecksum();
					Response.Headers.Add("ETag", etag);
					if (etag != ifNoneMatch) {
						return result;
					}
					// Not Modified
					return StatusCode(304);
				}
				return NotFound(new ErrorBody() { Code = 404 });
			}
			catch (ArgumentException ae) {
				return BadRequest(new ErrorBody() { Code = 400, Message = ae.Message });
			}
		}
		
		/// <summary>
		/// Creates new tag.
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="roomFacilitiesService"></param>
		[HttpPost]
		[ProducesResponseType(201)]
		[ProducesResponseType(typeof(ErrorBody), 409)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize("manager.readwrite")]
		public ActionResult<ResponseBody<string>> CreateTag([FromBody] TagDTO tag, [FromServices] RoomFacilitiesService roomFacilitiesService) {
			try {
				string result = roomFacilitiesService.AddTag(tag); 
				if (!string.IsNullOrEmpty(result)) {
					ResponseBody<string> response = new() { Data = result };
					// The 201 response carries a Location pointing at GetTag with the new ID, and
					// the ID itself as the body data.
					return CreatedAtAction(nameof(GetTag), new { id = result }, response);
				}
				// A null or empty ID from AddTag is treated as a failed insert.
				return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to create tag" });
			}
			catch (ItemExistsException iee) {
				return Conflict(new ErrorBody() { Code = 409, Message = iee.Message });
			}
			catch (ArgumentException ae) {
				return BadRequest(new ErrorBody() { Code = 400, Message = ae.Message });
			}
		}

		/// <summary>
		/// Update specified tag.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tag"></param>
		/// <param name="roomFacilitiesService"></param>
		[HttpPut("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 409)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize("manager.readwrite")]
		public ActionResult UpdateTag([FromRoute] string id, [FromBody] TagDTO tag, [FromServices] RoomFacilitiesService roomFacilitiesService) {
			try {
				// The body ID is optional: when it is empty the route ID is used, so route "t1"
				// with no body ID updates "t1", while body ID "t2" against route "t1" is rejected
				// before the service is called.
				if (!string.IsNullOrEmpty(tag.Id)) {
					if (tag.Id != id) {
						return BadRequest(new ErrorBody() { Code = 400, Message = "Tag ID in body does not match ID in route" });
					}
				}
				else {
					tag.Id = id;
				}
				// False from the service means the update did not happen and becomes 500; its
				// exceptions map to 409, 404 or 400 below.
				if (roomFacilitiesService.UpdateTag(tag)) {
					return NoContent();
				}
				return StatusCode(500, new ErrorBody() { Code = 500, Message = "Failed to update tag" });
			}
			catch (ItemExistsException iee) {
				return Conflict(new ErrorBody() { Code = 409, Message = iee.Message });
			}
			catch (ItemNotFoundException ie) {
				return NotFound(new ErrorBody() { Code = 404, Message = ie.Message });
			}
			catch (ArgumentException ae) {
				return BadRequest(new ErrorBody() { Code = 400, Message = ae.Message });
			}
		}
		
		/// <summary>
		/// Deletes specified tag.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="roomFacilitiesService"></param>
		[HttpDelete("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[Authorize("manager.readwrite")]
		public ActionResult DeleteTag([FromRoute] string id, [FromServices] RoomFacilitiesService roomFacilitiesService) {
			try {
				// The service's result is not inspected; any call that does not throw yields 204.
				roomFacilitiesService.DeleteTag(id);
				return NoContent();
			}
			catch (ItemNotFoundException ie) {
				return NotFound(new ErrorBody() { Code = 404, Message = ie.Message });
			}
			catch (ArgumentException ae) {
				return BadRequest(new ErrorBody() { Code = 400, Message = ae.Message });
			}
		}
	}
}
