using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Net.Http.Headers;

using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager {
	/// <summary>
	/// Gets status of Reserva and GWs.
	/// </summary>
	[Route("api/manager/status")]
	[ResponseCache(CacheProfileName = "NoCache")]
	[ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
	[ApiController]
	[Authorize("manager.read")]
	public class StatusController : ControllerBase {
		/// <summary>
		/// Gets status of Reserva and GWs.
		/// </summary>
		/// <param name="statusService"></param>
		[HttpGet]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<GeneralStatusDTO>> GetStatus([FromServices] StatusService statusService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			// Only the first If-None-Match value is read. A list of several ETags or a "*" never
			// equals the computed ETag, so such requests always get a full 200 body.
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// The status is read fresh on every call. The ETag only saves the client the body, not
			// the server the work of building it.
			GeneralStatusDTO status = statusService.GetGeneralStatus();
			ResponseBody<GeneralStatusDTO> response = new() {
				Data = status
			};

			// Add ETag
			string etag = response.GenerateChecksum();
			// The ETag is added before the 200/304 decision so that a 304 also carries it.
			// Headers.Add throws if an ETag header is already set on this response.
			Response.Headers.Add("ETag", etag);
			// The comparison is an exact, case-sensitive string match. A checksum that is equal
			// but quoted or weak-prefixed differently counts as changed.
			if (etag != ifNoneMatch) {
				return response;
			}
			else {
				// Not Modified
				return StatusCode(304);
			}
		}

		/// <summary>
		/// Gets status of all rooms.
		/// </summary>
		/// <param name="statusService"></param>
		[HttpGet("rooms")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<RoomStatusDTO>>> GetRoomStatus([FromQuery] bool includeDisabled, [FromQuery] string connectionId, [FromServices] StatusService statusService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// ToList materialises the result once so that Count and the checksum see the same
			// items. If no rooms match, the response is an empty list with Count 0, not a 404.
			List<RoomStatusDTO> status = statusService.GetRoomStatus(connectionId, includeDisabled).ToList();
			ResponseBody<IEnumerable<RoomStatusDTO>> response = new() {
				Data = status,
				Count = status.Count
			};

			// Add ETag
			string etag = response.GenerateChecksum();
			// Same ETag rule as GetStatus. The checksum covers Data and Count, so adding or
			// removing a room changes the tag.
			Response.Headers.Add("ETag", etag);
			if (etag != ifNoneMatch) {
				return response;
			}
			else {
				// Not Modified
				return StatusCode(304);
			}
		}

		/// <summary>
		/// Gets utilisation status.
		/// </summary>
		/// <param name="statusService"></param>
		[HttpGet("utilisation")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<UtilisationStatusDTO>> GetUtilisationStatus([FromServices] StatusService statusService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// Utilisation carries no Count, so only the DTO contents drive the checksum.
			UtilisationStatusDTO status = statusService.GetUtilisationStatus();
			ResponseBody<UtilisationStatusDTO> response = new() {
				Data = status
			};

			// Add ETag
			string etag = response.GenerateChecksum();
			Response.Headers.Add("ETag", etag);
			if (etag != ifNoneMatch) {
				return response;
			}
			else {
				// Not Modified
				return StatusCode(304);
			}
		}

		/// <summary>
		/// Gets status of backups.
		/// </summary>
		/// <param name="statusService"></param>
		[HttpGet("backup")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<Model.BackupLog>>> GetBackupHistory([FromServices] StatusService statusService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// GetBackupLogs already returns a List, so Count is read directly. An empty history
			// still yields 200 with Count 0.
			List<Model.BackupLog> status = statusService.GetBackupLogs();
			ResponseBody<IEnumerable<Model.BackupLog>> response = new() {
				Data = status,
				Count = status.Count
			};

			// Add ETag
			string etag = response.GenerateChecksum();
			// The ETag is set before deciding between 200 and 304 so both carry it.
			Response.Headers.Add("ETag", etag);
			if (etag != ifNoneMatch) {
				return response;
			}
			else {
				// Not Modified
				return StatusCode(304);
			}
		}

		/// <summary>
		/// Gets status of connections.
		/// </summary>
		/// <param name="statusService"></param>
		[HttpGet("connections")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<ConnectionStatusDTO>>> GetConnectionStatus([FromServices] StatusService statusService) {
			// NOTE: If-None-Match request header is in same format as ETag response header.
			string ifNoneMatch = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)) {
				ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// The result is materialised before counting so the body and the checksum agree.
			List<ConnectionStatusDTO> status = statusService.GetConnectionStatus().ToList();
			ResponseBody<IEnumerable<ConnectionStatusDTO>> response = new() {
				Data = status,
				Count = status.Count
			};

			// Add ETag
			string etag = response.GenerateChecksum();
			// The ETag is set before deciding between 200 and 304 so both carry it.
			Response.Headers.Add("ETag", etag);
			if (etag != ifNoneMatch) {
				return response;
			}
			else {
				// Not Modified
				return StatusCode(304);
			}
		}
	}
}
