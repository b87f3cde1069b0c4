/*
 * Serves the manager endpoints for users: reading, creating, updating and deleting them,
 * bulk-deleting endpoint users, CSV import and export, password reset and change, and listing auth
 * tag types. Each action gets a UsersService injected for that call, hands the work to it, and
 * turns the service's exceptions into HTTP status codes with an ErrorBody. The read endpoints
 * share one conditional-GET pattern: they build the response body, checksum it into an ETag, and
 * return 304 when that tag equals the client's If-None-Match value. Create and update apply the
 * same extra checks for login users before they call the service.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Belrofen.Model;
using Belrofen.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using static Belrofen.Reserva.WebAPI.IdentityServer.Definitions;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// The NoCache profile set here covers every action, while each action names its own
    /// authorization policy.
    /// </summary>
    [Route("api/manager/users")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
	[ApiController]
	public class UsersController : ControllerBase
	{
		/// <summary>
		/// Get all rcm users
		/// </summary>
		[HttpGet]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize(Policy = "manager.read")]
		public ActionResult<ResponseBody<IEnumerable<UserDTO>>> GetUsers
			([FromQuery] bool onlyWithTags, [FromServices] UsersService usersService)
		{
			// The etag stays null when the client sends no If-None-Match, so a non-null checksum
			// will differ from it and the full body is returned. Only the first header value is
			// read, and it is compared as an exact string.
			string etag = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
			{
				etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// A null result means the service failed and gives 500. An empty collection is not
			// null, so it returns 200 with Count 0.
			var users = usersService.GetUsers(onlyWithTags);
			if (users != null)
			{
				var body = new ResponseBody<IEnumerable<UserDTO>>
				{
					Data = users,					
					Count = users.Count()
				};

				// The checksum covers the whole body, Count included, and the ETag header is added
				// to both 200 and 304 responses. Example: a first call without the header gets 200
				// with tag X; a repeat call sending X, with unchanged users, recomputes X and gets
				// 304.
				var newTag = JsonUtils.GenerateChecksum(body);
				Response.Headers.Add("ETag", newTag);
				return newTag != etag ? body : StatusCode(304);
			}
			else
			{
				return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to fetch users" });
			}
		}

		/// <summary>
		/// Get a rcm user by ID
		/// </summary>
		/// <param name="id">The User's Identifier (GUID)</param>
		[HttpGet("{id}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[Authorize(Policy = "manager.read")]
		public ActionResult<ResponseBody<UserDTO>> GetUser([FromRoute] string id, [FromServices] UsersService usersService)
		{
			// Same If-None-Match handling as GetUsers: only the first value, compared exactly.
			string etag = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
			{
				etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			try
			{
				// An ArgumentException raised by the service for this id becomes 400 below, and a
				// null user becomes 404 with no message.
				var user = usersService.GetUser(id);
				if (user != null)
				{
					var body = new ResponseBody<UserDTO>
					{
						Data = user
					};

					// The tag is built from the single-user body, so any change to that user's
					// data gives a new tag.
					var newTag = JsonUtils.GenerateChecksum(body);
					Response.Headers.Add("ETag", newTag);
					return newTag != etag ? body : StatusCode(304);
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
		/// Add a rcm user
		/// </summary>
		[HttpPost]
		[ProducesResponseType(201)]
		[ProducesResponseType(typeof(ErrorBody), 409)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize(Policy = "manager.readwrite")]
		public async Task<ActionResult<CreatedUserDTO>> CreateUser([FromBody] UserDTO user, [FromServices] UsersService usersService)
		{
			// Validation runs before any service call, so a login user without a username or email
			// is rejected with 400 and nothing is created.
			if (Roles.IsRcmLoginUser(user.Roles))
			{
				// Auth logins have stricter validation requirements
				if (string.IsNullOrEmpty(user.Username))
				{
					return BadRequest(new ErrorBody { Code = 400, Message = "Username must be provided for a login user" });
				}

				if (string.IsNullOrEmpty(user.Email))
				{
					return BadRequest(new ErrorBody { Code = 400, Message = "Email must be provided for a login user" });
				}
			}

			try
			{
				// A null or empty id from AddUser is the only failure signal that is not an
				// exception, and it maps to 500.
				var userId = usersService.AddUser(user);
				if (string.IsNullOrEmpty(userId))
				{
					return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to create user" });
				}
                else
                {
					// For login users a password reset runs right after creation. The 201 body
					// carries the new id plus the reset result's EmailServerActive and
					// TempPassword flags. Other users get a 201 whose Location points at GetUser.
					if (Roles.IsRcmLoginUser(user.Roles))
                    {
						// If setting email, attempt to sent welcome email to new user
						var result = await usersService.ResetPassword(new ResetPasswordDTO { Email = user.Email }).ConfigureAwait(false);

						return StatusCode(201, new CreatedUserDTO
						{
							Id = userId,
							EmailServerActive = result.EmailServerActive,
							TempPassword = result.TempPassword
						});
					}
					else
                    {
						return CreatedAtAction(nameof(GetUser), new { id = userId }, new ResponseBody<string> { Data = userId });
					}
				}
			}
			catch (TagAssignedException ex)
			{
				// TagAssignedException and ItemExistsException both map to 409, so a client sees
				// the same status for a tag that is already in use and for a user that already
				// exists.
				return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
			}
			catch (ItemExistsException ex)
			{
				return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>
		/// Update a rcm user
		/// </summary>
		/// <param name="id">The User's Identifier (GUID)</param>
		[HttpPut("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 409)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		[Authorize(Policy = "manager.readwrite")]
		public ActionResult UpdateUser([FromRoute] string id, [FromBody] UserDTO user, [FromServices] UsersService usersService)
		{
			// If Id is set in both ID and body check they are the same
			if (!string.IsNullOrEmpty(user.Id))
			{
				// The route id is the authority. A body id must match it exactly and
				// case-sensitively, so route "abc" with body "ABC" gives 400. An empty body id is
				// filled from the route so the service always receives an id.
				if (user.Id != id)
				{
					return BadRequest(new ErrorBody { Code = 400, Message = "User ID in body does not match ID in route" });
				}
			}
			else
			{
				user.Id = id;
			}

			// Same login-user checks as CreateUser, applied after the id has been settled.
			if (Roles.IsRcmLoginUser(user.Roles))
			{
				// Auth logins have stricter validation requirements
				if (string.IsNullOrEmpty(user.Username))
				{
					return BadRequest(new ErrorBody { Code = 400, Message = "Username must be provided for a login user" });
				}

				if (string.IsNullOrEmpty(user.Email))
				{
					return BadRequest(new ErrorBody { Code = 400, Message = "Email must be provided for a login user" });
				}
			}
			
			try
			{
				// Three service exceptions mean conflict (tag assigned, item exists, edit not
				// allowed) and give 409; not found gives 404; any other ArgumentException gives
				// 400.
				usersService.UpdateUser(user);
				return NoContent();
			}
			catch (TagAssignedException ex)
			{
				return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
			}
			catch (ItemExistsException ex)
			{
				return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
			}
			catch (ItemEditNotAllowedException ex)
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
		/// Delete a rcm user
		/// </summary>
		/// <param name="id">The User's Identifier (GUID)</param>
		[HttpDelete("{id}")]
		[ProducesResponseType(204)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[Authorize(Policy = "manager.readwrite")]
		public ActionResult DeleteUser([FromRoute] string id, [FromServices] UsersService usersService)
		{
			try
			{
				// 204 is returned only when DeleteUser completes without throwing.
				usersService.DeleteUser(id);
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
		/// Delete endpoint users
		/// </summary>
		/// <param name="confirm">Must be the text 'CONFIRM'. Used to prevent accidental deletion</param>
		/// <returns>The count of deleted users</returns>
		[HttpDelete("endpoint")]
		[ProducesResponseType(200)]
		[ProducesResponseType(typeof(ErrorBody), 404)]
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[Authorize(Policy = "manager.readwrite")]
		public ActionResult<SimpleReponseBody> DeleteEndpointUsers([FromQuery] string confirm, [FromServices] UsersService usersService)
		{
			// The match is case-sensitive, so "confirm" or "Confirm" is rejected before the
			// service is touched.
			if (string.IsNullOrEmpty(confirm) || confirm != "CONFIRM")
            {
				return BadRequest(new ErrorBody { Code = 400, Message = "Must supply 'confirm' with CONFIRM value" });
			}

			try
			{
				// The deleted count is reported only in the message text, inside a 200 response.
				// NotSupportedException is treated as a client error alongside ArgumentException.
				var count = usersService.DeleteEndpointUsers();
				return Ok(new SimpleReponseBody { Succeeded = true, Code = 200, Message = $"Deleted {count} endpoint users" });
			}
			catch (ItemNotFoundException ex)
			{
				return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
			}
			catch (NotSupportedException ex)
			{
				return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>
		/// Import users from csv file
		/// </summary>
		[HttpPost("import")]
		[ProducesResponseType(200)]		
		[ProducesResponseType(typeof(ErrorBody), 400)]
		[ProducesResponseType(typeof(ErrorBody), 409)]		
		[Authorize(Policy = "manager.readwrite")]
		public async Task<ActionResult<ResponseBody<SyncResult>>> Import(IFormFile file, [FromServices] UsersService usersService, CancellationToken token)
		{
			try
			{
				// A missing file is checked before the content type is read.
				if (file == null)
				{
					return BadRequest(new ErrorBody { Code = 400, Message = "No file data" });
				}

				// The content type is trimmed and lower-cased before lookup; a missing ContentType
				// passes null to GetCsvFileType.
				var contentType = file.ContentType?.Trim().ToLowerInvariant();
				if (MimeUtils.GetCsvFileType(contentType) == FileType.Unsupported)
				{
					return BadRequest(new ErrorBody { Code = 400, Message = $"Unsupported Content-Type: {contentType}" });
				}

				// The upload stream and the request's cancellation token go straight to the
				// service. Count is fixed at 1 because Data holds a single SyncResult, not a list.
				var result = await usersService.Import(file.OpenReadStream(), token).ConfigureAwait(false);
				
				return Ok(new ResponseBody<SyncResult>
				{
					Count = 1,
					Data = result
				});
			}
			catch (ImportUserConflictException ex)
			{
				return Conflict(new ErrorBody { Code = 409, Message = ex.Message });
			}
			catch (ImportUserException ex)
			{
				return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
			}
			catch (ArgumentNullException ex)
			{
				return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
			}
		}

		/// <summary>
		/// Export users as csv file
		/// </summary>
		/// <param name="timeZone">Timezone Id used to create filename date time offset</param>
		[HttpGet("export")]
		[ProducesResponseType(200)]
		[Authorize(Policy = "manager.read")]
		public async Task Export([FromQuery] string timeZone, [FromServices] UsersService usersService, CancellationToken token)
		{
			// The time zone only shapes the download filename. Status and headers are set before
			// any body bytes are written, because headers cannot change once the response starts.
			var timeZoneInfo = DateUtils.GetTimeZoneInfoFromId(timeZone);
			var filename = usersService.GetFilename(timeZoneInfo);

			Response.StatusCode = 200;			
			Response.ContentType = "text/csv";
			Response.Headers[HeaderNames.ContentDisposition] = new System.Net.Mime.ContentDisposition("attachment") { FileName = filename }.ToString();

			// The service writes the CSV directly into the response body. The "attachment"
			// disposition makes clients save it under the generated filename.
			await using (var outputStream = Response.Body)
            {
				await usersService.Export(Response.Body, token).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Send a password change reset email to user
		/// </summary>
		[HttpPost("resetPassword")]
		[ProducesResponseType(200)]
		[Authorize(Policy = "api")]
		public async Task<ActionResult<PasswordResetStatusDTO>> ResetPassword([FromBody] ResetPasswordDTO resetPassword, 
						[FromServices] NotificationsService notificationsService,
						[FromServices] UsersService usersService)
		{
			// The service's reset status is returned with 200 whatever it contains, so callers
			// must check its fields.
			var result = await usersService.ResetPassword(resetPassword).ConfigureAwait(false);

			return StatusCode(200, result);
		}

		/// <summary>
		/// Change a user password
		/// </summary>
		[HttpPost("changePassword")]
		[ProducesResponseType(204)]
		[ProducesResponseType(400)]
		[ProducesResponseType(404)]
		[Authorize(Policy = "api.user")]
		public ActionResult ChangePassword([FromBody] ChangePasswordDTO changePassword, [FromServices] UsersService usersService)
		{
			// The user id comes from the token's "sub" claim, not from the request body, so the
			// call can only change the caller's own password. A token with no subject gives 404.
			var id = User.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
			if (string.IsNullOrEmpty(id))
			{
				return NotFound(new ErrorBody { Code = 404, Message = $"No subject found in token" });
			}

			try
			{
				usersService.ChangePassword(id, changePassword);
				return NoContent();
			}
			catch (ArgumentException ex)
			{
				return BadRequest(new ErrorBody { Code = 400, Message = ex.Message });
			}
			catch (ItemNotFoundException ex)
			{
				return NotFound(new ErrorBody { Code = 404, Message = ex.Message });
			}
		}

		/// <summary>
		/// Gets a list of supported authenticated tag types
		/// </summary>
		[HttpGet("authTagTypes")]
		[ProducesResponseType(200)]
		[ProducesResponseType(404)]
		[ProducesResponseType(304)]
		[ProducesResponseType(typeof(ErrorBody), 500)]
		public ActionResult<ResponseBody<IEnumerable<string>>> GetAuthTagTypes()
		{
			string etag = null;
			if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
			{
				etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
			}

			// Same ETag pattern as GetUsers, over the list of supported tag type names; a null
			// list gives 500.
			var descriptions = Belrofen.Commom.AuthTagMapping.GetSupportedAuthTagTypes();
			if (descriptions != null)
			{
				var body = new ResponseBody<IEnumerable<string>>
				{
					Data = descriptions,
					Count = descriptions.Count()
				};

				var newTag = JsonUtils.GenerateChecksum(body);
				Response.Headers.Add("ETag", newTag);
				return newTag != etag ? body : StatusCode(304);
			}
			else
			{
				return StatusCode(500, new ErrorBody { Code = 500, Message = "Failed to fetch auth tag types" });
			}
		}
	}
}
