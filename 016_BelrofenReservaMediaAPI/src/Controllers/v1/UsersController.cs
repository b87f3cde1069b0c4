/*
 * Exposes HTTP endpoints that list users, authenticate a user and link a tag to a user, each
 * passing the real work to an injected UsersService. The list endpoint builds a response body,
 * checksums it and compares that checksum with the client's If-None-Match header, answering 304
 * when they are equal. Authentication and tag linking wrap the single returned user in a
 * one-element array and turn each known service exception into an ErrorBody with a matching status
 * code. When the service returns null without throwing, the result is 401. Tag linking first
 * checks a licence feature and answers 403 when it is not licensed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Requests;
using Belrofen.Reserva.MediaAPI.Services;
using Belrofen.UserAuth;


namespace Belrofen.Reserva.MediaAPI.Controllers.v1
{
    /// <summary>
    /// Users related endpoints
    /// </summary>
    [Route("users")]    
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiController]
    [ApiExplorerSettings(GroupName = ApiDefinitions.V1.ApiDoc)]
    [Authorize]
    public class UsersController : ControllerBase
    {
        /// <summary>
        /// List all users that the current group account has access to
        /// </summary>        
        /// HTTP GET: /users
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        public ActionResult<ResponseBody<IEnumerable<UserDTO>>> Get([FromServices] UsersService usersService)
        {
            // Stays null when the header is absent, so the comparison below never matches and the
            // full body is returned.
            string clientEtag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // Only the first If-None-Match value is read, so a request listing several ETags
                // matches only when its first one equals the current checksum.
                clientEtag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            var users = usersService.GetUsers();
            var responseBody = new ResponseBody<IEnumerable<UserDTO>>()
            {
                Data = users,
                Count = users.Count()
            };

            if (responseBody != null)
            {
                // The checksum covers the whole body, both Data and Count, so any change to the
                // user list, including its size, gives a different ETag.
                string etag = JsonUtils.GenerateChecksum(responseBody);

                // The header is added before the branch, so it goes out on both the 200 and the
                // 304 response and the client can keep sending it back.
                Response.Headers.Add("ETag", etag);

                // Plain string comparison: if a client resends the ETag from an earlier call and
                // the list has not changed, the two strings are equal and a 304 with no body is
                // returned. Any difference in the string counts as a change.
                if (etag != clientEtag)
                {
                    return responseBody;
                }
                else
                {
                    return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            else
            {
                return NotFound(new ErrorBody()
                {
                    Code = (int)HttpStatusCode.NotFound,
                    Message = "No results found"
                }); ;
            }

        }


        /// <summary>
        /// Authenticates a user. Returns 404 when no user is found, 503 when the service cannot be reached
        /// </summary>
        /// HTTP POST: /users/authenticate        
        [HttpPost("authenticate")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 401)]
        [ProducesResponseType(typeof(ErrorBody), 404)]        
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<ResponseBody<IEnumerable<UserDTO>>> Authenticate([FromBody] AuthenticateRequest authenticateRequest, [FromServices] UsersService usersService)
        {
            // Exceptions not caught below are left to the framework's own error handling.
            try
            {                                
                UserDTO user = usersService.AuthenticateUser(authenticateRequest);

                if (user != null)
                {
                    var responseBody = new ResponseBody<IEnumerable<UserDTO>>();
                    // The user is wrapped in a one-element array so the response has the same
                    // shape as the list endpoint.
                    responseBody.Data = new UserDTO[] { user };                    
                    return responseBody;
                }
            }
            catch (ArgumentException e)
            {
                // A service ArgumentException becomes a 400 that carries the exception message to
                // the caller.
                return BadRequest(new ErrorBody { Code = (int)HttpStatusCode.BadRequest, Message = e.Message });
            }
            catch (ItemNotFoundException inf)
            {
                return NotFound(new ErrorBody() { Code = (int)HttpStatusCode.NotFound, Message = inf.Message});
            }
            catch (UnableToAuthenticateException ua)
            {
                // An UnableToAuthenticateException maps to 500, which is separate from the 401
                // returned at the end for a null user.
                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody() { Code = (int)HttpStatusCode.InternalServerError, Message = ua.Message });
            }
            catch (AuthServerUnvailableException asu)
            {
                // An unreachable auth server and an unsupported platform both map to 503. Only
                // this branch passes the exception message through.
                return StatusCode(StatusCodes.Status503ServiceUnavailable, new ErrorBody(){ Code = (int)HttpStatusCode.ServiceUnavailable, Message = asu.Message});
            }
            catch (PlatformNotSupportedException)
            {
                return StatusCode(StatusCodes.Status503ServiceUnavailable, new ErrorBody(){ Code = (int)HttpStatusCode.ServiceUnavailable, Message = "Service unavailable on this platform"});
            }
            
            // Reached only when the service returned null without throwing.
            return Unauthorized(new ErrorBody(){ Code = (int)HttpStatusCode.Unauthorized, Message = "User not authenticated"});
        }

        /// <summary>
        /// Links a tag to a user and returns that user
        /// </summary>
        /// HTTP POST: /users/linkTag        
        [HttpPost("linkTag")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 401)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 403)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public ActionResult<ResponseBody<IEnumerable<UserDTO>>> LinkTag([FromBody] LinkTagRequest linkTagRequest, [FromServices] UsersService usersService)
        {
            // The licence check runs before the service is called, so an unlicensed installation
            // gets 403 no matter what the request contains.
            if (!LicenceHelper.IsFeatureLicensed(LicenseProperty.ReservaApiV1FobPairing, null))
            {
                return StatusCode(StatusCodes.Status403Forbidden, new ErrorBody(){ Code = (int)HttpStatusCode.Forbidden, Message = "Feature not licensed"});
            }

            try
            {
                UserDTO user = usersService.LinkTag(linkTagRequest);

                if (user != null)
                {
                    var responseBody = new ResponseBody<IEnumerable<UserDTO>>();
                    responseBody.Data = new UserDTO[] { user };
                    return responseBody;
                }
            }
            catch (ArgumentException e)
            {
                return BadRequest(new ErrorBody() { Code = (int)HttpStatusCode.BadRequest, Message = e.Message });
            }
            catch (ItemNotFoundException inf)
            {
                return NotFound(new ErrorBody() { Code = (int)HttpStatusCode.NotFound, Message = inf.Message});
            }
            catch (TagAssignedException ta)
            {
                // A tag that is already assigned gets the same 400 status as invalid arguments.
                // Only the message tells the two cases apart.
                return BadRequest(new ErrorBody() { Code = (int)HttpStatusCode.BadRequest, Message = ta.Message });
            }
            catch (UnableToAuthenticateException ua)
            {
                return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody() { Code = (int)HttpStatusCode.InternalServerError, Message = ua.Message });
            }
            catch (AuthServerUnvailableException asu)
            {
                return StatusCode(StatusCodes.Status503ServiceUnavailable, new ErrorBody() { Code = (int)HttpStatusCode.ServiceUnavailable, Message = asu.Message });
            }
            catch (PlatformNotSupportedException)
            {
                return StatusCode(StatusCodes.Status503ServiceUnavailable, new ErrorBody() { Code = (int)HttpStatusCode.ServiceUnavailable, Message = "Service unavailable on this platform" });
            }

            // Reached only when LinkTag returned null without throwing.
            return Unauthorized(new ErrorBody() { Code = (int)HttpStatusCode.Unauthorized, Message = "User not authenticated" });
        }
        
    }
}
