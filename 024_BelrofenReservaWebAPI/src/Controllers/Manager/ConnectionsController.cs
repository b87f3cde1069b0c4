/*
 * Serves the connection manager's REST endpoints under api/manager/connections, which list, read,
 * create, update, delete, test, sync, export and import connections. Each action gets its services
 * through [FromServices] parameters on each request, so the controller keeps no state between
 * calls. The read actions share one conditional-GET pattern: take the first If-None-Match value,
 * wrap the result in a ResponseBody, compute its checksum, send that checksum as ETag, and answer
 * 304 when it equals the client's value. Service exceptions are turned into status codes
 * separately in each action, mostly with an ErrorBody whose Code matches the status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Belrofen.Connection.Data;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Serilog;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    /// <summary>
    /// Every action needs the manager.read policy from the class attribute. Actions that add
    /// [Authorize(Policy = "manager.readwrite")] need that policy as well, because ASP.NET Core
    /// combines controller-level and action-level authorization requirements.
    /// </summary>
    [Route("api/manager/connections")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [ApiController]
    [Authorize(Policy = "manager.read")]
    public class ConnectionsController : ControllerBase
    {
        /// <summary>
        /// Lists connections, filtered by connection type when connectionTypeGuid is given. A null
        /// filter is passed to the service unchanged.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public ActionResult<ResponseBody<IEnumerable<Dictionary<string, object>>>> GetConnections([FromQuery] Guid? connectionTypeGuid, [FromServices] IConnectionDataService connectionsService)
        {
            // With no If-None-Match header, etag stays null, so a non-null checksum never matches
            // it and the full body is returned.
            string etag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                // Only the first header value is used. It is compared as an exact string, with no
                // parsing of lists or weak validators.
                etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            var connections = connectionsService.GetConnections(connectionTypeGuid);
            // A null result from the service becomes a 500. This action has no catch block, so an
            // exception from the service propagates out of the action.
            if (connections != null)
            {
                // Count() enumerates the returned sequence to fill the Count field.
                var response = new ResponseBody<IEnumerable<Dictionary<string, object>>>
                {
                    Data = connections,
                    Count = connections.Count()
                };

                var checksum = response.GenerateChecksum();
                // The ETag header is added before the comparison, so both the 200 and the 304
                // responses carry it.
                Response.Headers.Add("ETag", checksum);
                // For example, a client that resends the ETag it got earlier receives a 304 with
                // no body while the data is unchanged. Any difference in the checksum produces a
                // 200 with the new body.
                if (checksum != etag)
                {
                    return response;
                }
                return StatusCode(304);
            }

            return StatusCode(500, new ErrorBody
            {
                Code = 500,
                Message = "Failed to fetch connections"
            });
        }

        /// <summary>
        /// Returns one connection by route id, using the same ETag handling as the list action.
        /// </summary>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        public ActionResult<ResponseBody<Dictionary<string, object>>> GetConnection([FromRoute] string id, [FromServices] IConnectionDataService connectionsService)
        {
            string etag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                // An ArgumentException thrown by the service, presumably for a malformed id, is
                // mapped to 400 by the catch below.
                var connection = connectionsService.GetConnection(id);
                if (connection != null)
                {
                    var response = new ResponseBody<Dictionary<string, object>>
                    {
                        Data = new Dictionary<string, object>(connection)
                    };

                    var checksum = response.GenerateChecksum();
                    Response.Headers.Add("ETag", checksum);
                    if (checksum != etag)
                    {
                        return response;
                    }
                    return StatusCode(304);
                }
                // A null lookup result gives a 404 whose ErrorBody has no message.
                return NotFound(new ErrorBody
                {
                    Code = 404
                });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Deletes a connection along with the room-facility rooms and groups tied to it, and
        /// reports how many rooms and groups were removed.
        /// </summary>
        [HttpDelete("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<ResponseBody<string>>> Delete([FromRoute] string id, [FromServices] IConnectionDataService connectionsService, [FromServices] RoomFacilitiesService roomService)
        {
            try
            {
                Log.Information("Deleting connection Id: {Id}", id);

                // Delete associated room facility rooms and groups
                int deletedRooms = roomService.DeleteRoomsForConnection(id);
                // The room and group deletions run before the connection delete. If
                // DeleteConnection then throws, those deletions have already happened.
                int deletedGroups = roomService.DeleteGroupsForConnection(id);

                // A ConnectionNotFoundException from here becomes 404, and an ArgumentException
                // becomes 400.
                await connectionsService.DeleteConnection(id);
                // For example, with id "x", 3 rooms and 1 group, the data reads "Deleted
                // connection ID 'x' and 3 rooms, 1 groups, associated with connection".
                return Ok(new ResponseBody<string>
                {
                    Data = $"Deleted connection ID '{id}' and {deletedRooms} rooms, {deletedGroups} groups, associated with connection"
                });
            }
            catch (ConnectionNotFoundException ex)
            {
                return NotFound(new ErrorBody
                {
                    Code = 404,
                    Message = ex.Message
                });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Returns the resources the connection exposes, with ETag support. The request's
        /// cancellation token is passed on to the service.
        /// </summary>
        [HttpGet("{id}/resources")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 403)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        public async Task<ActionResult<ResponseBody<ConnectionResourcesDTO>>> GetAvailableResources([FromRoute] string id, [FromServices] IConnectionDataService connectionsService, CancellationToken token)
        {
            string etag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }
            
            try
            {
                // A null result is treated as an unknown connection. Exceptions map as follows:
                // ArgumentException to 400, FeatureNotLicensedException to 403,
                // ConnectionNotEnabledException to 503.
                var resources = await connectionsService.GetResources(id, token);
                if (resources == null)
                {
                    return NotFound(new ErrorBody
                    {
                        Code = 404,
                        Message = "Connection not found"
                    });
                }

                var response = new ResponseBody<ConnectionResourcesDTO>
                {
                    Data = resources
                };

                var checksum = response.GenerateChecksum();
                Response.Headers.Add("ETag", checksum);
                if (checksum != etag)
                {
                    return response;
                }

                return StatusCode(304);
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (FeatureNotLicensedException ex)
            {
                // A licensing failure is reported as 403 Forbidden and carries the exception's
                // message.
                return StatusCode(403, new ErrorBody
                {
                    Code = 403,
                    Message = ex.Message
                });
            }
            catch (ConnectionNotEnabledException ex)
            {
                // A connection that exists but is not enabled is reported as 503, not 404.
                return StatusCode(503, new ErrorBody
                {
                    Code = 503,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Starts a resource sync for the connection. Model binding leaves force false when the
        /// query parameter is missing.
        /// </summary>
        [HttpPost("{id}/sync")]
        [ProducesResponseType(202)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 503)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<ResponseBody<string>>> SyncResources([FromRoute] string id, [FromQuery] bool force, [FromServices] ISyncService syncService, CancellationToken cancellationToken)
        {
            try
            {
                // The sync call is awaited, but the reply still says the sync is scheduled and
                // returns 202 Accepted.
                await syncService.SyncResources(id, force, cancellationToken);
                return Accepted(new ResponseBody<string>
                {
                    Data = "Resource sync scheduled for connection ID: " + id
                });
            }
            catch (ConnectionNotFoundException ex)
            {
                // An unknown connection gives 404. A ConnectionSyncInProgressException gives 503,
                // so the client can retry once the running sync ends.
                return NotFound(new ErrorBody
                {
                    Code = 404,
                    Message = ex.Message
                });
            }
            catch (ConnectionSyncInProgressException ex)
            {
                return StatusCode(503, new ErrorBody
                {
                    Code = 503,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Reports a connection's sync state, using the same ETag and not-found handling as
        /// GetConnection.
        /// </summary>
        [HttpGet("{id}/sync")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        public ActionResult<ResponseBody<ConnectionSyncStateDTO>> GetConnectionSyncState([FromRoute] string id, [FromServices] ISyncService syncService)
        {
            string etag = null;
            if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
            {
                etag = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
            }

            try
            {
                // A null state becomes a 404 with no message, and an ArgumentException becomes a
                // 400.
                var syncInfo = syncService.GetConnectionSyncState(id);
                if (syncInfo != null)
                {
                    var response = new ResponseBody<ConnectionSyncStateDTO>
                    {
                        Data = syncInfo
                    };

                    var checksum = response.GenerateChecksum();
                    Response.Headers.Add("ETag", checksum);
                    if (checksum != etag)
                    {
                        return response;
                    }
                    return StatusCode(304);
                }
                return NotFound(new ErrorBody
                {
                    Code = 404
                });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Creates a connection from a free-form key/value body and returns its new id.
        /// </summary>
        [HttpPost("create")]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<ResponseBody<string>>> CreateConnection([FromBody] CaseInsensitiveDictionary connectionData, [FromServices] IConnectionDataService connectionsService)
        {
            try
            {
                // A null or empty id from the service counts as failure and gives a 500, not a
                // 201.
                string newId = await connectionsService.CreateConnection(connectionData);
                if (!String.IsNullOrEmpty(newId))
                {
                    // The Location header is built from the GetConnection action with route value
                    // id = newId, so it points at api/manager/connections/{newId}.
                    return CreatedAtAction("GetConnection", new { id = newId }, new ResponseBody<string>
                    {
                        Data = newId
                    });
                }
                return StatusCode(500, new ErrorBody
                {
                    Code = 500,
                    Message = "Failed to create connection"
                });
            }
            catch (ValidationException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (ConnectionExistsException ex)
            {
                // A ConnectionExistsException becomes a 409 Conflict.
                return Conflict(new ErrorBody
                {
                    Code = 409,
                    Message = ex.Message
                });
            }
            catch (ConnectionNotFoundException ex)
            {
                // In this action a ConnectionNotFoundException is mapped to 400, not 404, because
                // the missing item is referenced from the body and not named in the route.
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Replaces a connection's data. The route id is the authority, and success returns 204
        /// with no body.
        /// </summary>
        [HttpPut("{id}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult> Update([FromRoute] string id, [FromBody] CaseInsensitiveDictionary connectionData, [FromServices] IConnectionDataService connectionsService)
        {
            try
            {
                // The existence check runs first, so an unknown id gives 404 before the body is
                // inspected.
                var connection = connectionsService.GetConnection(id);
                if (connection == null)
                {
                    return NotFound(new ErrorBody
                    {
                        Code = 404
                    });
                }

                // If an Id is present in the body, it needs to be the same as the one in the route.
                // If an Id isn't present in the body, we define it before updating.
                if (connectionData.ContainsKey("Id"))
                {
                    // Example: route "abc" with body Id "abc" passes, while body Id "abd" gives
                    // 400. A body Id that is present but null becomes null after ?.ToString(),
                    // which never equals a route id, so it also gives 400.
                    if ((connectionData["Id"]?.ToString() != id))
                    {
                        return BadRequest(new ErrorBody
                        {
                            Code = 400,
                            Message = "Connection ID in body does not match ID in route"
                        });
                    }
                }
                else
                {
                    // Writing the route id into the body dictionary lets UpdateConnection find the
                    // target from connectionData alone.
                    connectionData["Id"] = id;
                }

                // A ConnectionNotFoundException raised here, for example if the connection
                // vanished after the check above, still maps to 404.
                await connectionsService.UpdateConnection(connectionData);
                return NoContent();
            }
            catch (ValidationException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (ConnectionNotFoundException ex)
            {
                // ValidationException is caught before ArgumentException. Both give 400, but for
                // different reasons.
                return NotFound(new ErrorBody
                {
                    Code = 404,
                    Message = ex.Message
                });
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Tests a saved connection by id and returns its ConnectionTestResult directly, not
        /// wrapped in a ResponseBody.
        /// </summary>
        [HttpPost("{id}/test")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 403)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<ConnectionTestResult>> Test([FromRoute] string id, [FromServices] IConnectionDataService connectionsService)
        {
            // Guards against a null or empty id before calling the service.
            if (String.IsNullOrEmpty(id))
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = "Must specify connection id"
                });
            }

            try
            {
                // A null result means the connection was not found. Argument and validation errors
                // give 400, and a licensing failure gives 403.
                var result = await connectionsService.Test(id);
                if (result == null)
                {
                    return NotFound(new ErrorBody
                    {
                        Code = 404,
                        Message = "Connection not found: " + id
                    });
                }
                
                // The implicit conversion to ActionResult<ConnectionTestResult> sends the result
                // with status 200.
                return result;
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (ValidationException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (FeatureNotLicensedException ex)
            {
                return StatusCode(403, new ErrorBody
                {
                    Code = 403,
                    Message = ex.Message
                });
            }
        }

        /// <summary>
        /// Tests connection settings taken from the body, which need not be saved. The literal
        /// "test" segment keeps this route separate from "{id}/test".
        /// </summary>
        [HttpPost("test")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 403)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<ConnectionTestResult>> Test([FromBody] CaseInsensitiveDictionary connectionData, [FromServices] IConnectionDataService connectionsService)
        {
            // The body must name an existing Id or a ConnectionTypeGuid. Otherwise the service is
            // never called and the request gets 400.
            if (!connectionData.ContainsKey("Id") && !connectionData.ContainsKey("ConnectionTypeGuid"))
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = "Must specify existing id or connectionTypeGuid"
                });
            }

            try
            {
                // The whole body is passed to the service, which decides how to use an Id versus a
                // ConnectionTypeGuid.
                var result = await connectionsService.Test(connectionData);
                if (result == null)
                {
                    // When the body had an Id, the 404 message includes it. For example, Id "abc"
                    // gives "Connection not found: abc".
                    if (connectionData.ContainsKey("Id"))
                    {
                        return NotFound(new ErrorBody
                        {
                            Code = 404,
                            Message = $"Connection not found: {connectionData["Id"]}"
                        });
                    }
                    return NotFound(new ErrorBody
                    {
                        Code = 404,
                        Message = "Connection not found"
                    });
                }
                
                return result;
            }
            catch (ArgumentException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (ValidationException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (FeatureNotLicensedException ex)
            {
                return StatusCode(403, new ErrorBody
                {
                    Code = 403,
                    Message = ex.Message
                });
            }
        }
        
        /// <summary>
        /// Streams a connection as a downloadable JSON file. It returns Task rather than an
        /// ActionResult because it writes straight to Response.
        /// </summary>
        [HttpGet("{id}/export")]
        [ProducesResponseType(200)]
        [Authorize(Policy = "manager.read")]
        public async Task Export([FromRoute] string id, [FromServices] IConnectionDataService connectionsService, CancellationToken token)
        {
            try
            {
                var connection = connectionsService.GetConnection(id);
                // A connection without a Name key is treated like a missing one and gets 404,
                // because the file name is derived from Name.
                if (connection != null && connection.ContainsKey("Name"))
                {
                    // The file name is whatever GetValidFilename returns for the connection's
                    // Name, with ".json" appended.
                    string filename = FileUtils.GetValidFilename(connection["Name"].ToString()) + ".json";

                    // The status and headers are set before anything is written to the body,
                    // because they are sent once body output begins.
                    Response.StatusCode = 200;
                    Response.ContentType = "application/json";
                    // ContentDisposition.ToString() produces an "attachment; filename=..." value,
                    // so browsers download the response instead of displaying it.
                    Response.Headers[HeaderNames.ContentDisposition] = new ContentDisposition("attachment") { FileName = filename }.ToString();

                    await using (var outputStream = Response.Body)
                    {
                        // The service writes the export straight into the response body stream and
                        // honors the request's cancellation token.
                        await connectionsService.Export(Response.Body, connection, token).ConfigureAwait(false);
                    }
                    return;
                }

                // If the connection is missing or unnamed, only the status code is set, with no
                // ErrorBody.
                Response.StatusCode = 404;
            }
            catch (ArgumentException)
            {
                // An ArgumentException from the lookup or the export sets 400, again with no body.
                Response.StatusCode = 400;
            }
        }
        
        /// <summary>
        /// Imports one connection from each uploaded file in the multipart form and reports how
        /// many were created.
        /// </summary>
        [HttpPost("import")]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [Authorize(Policy = "manager.readwrite")]
        public async Task<ActionResult<ResponseBody<string>>> ImportConnection(IFormCollection form, [FromServices] IConnectionDataService connectionsService, CancellationToken token)
        {
            try
            {
                // Counts only the files whose create call returned a non-empty id.
                int newConnectionsCount = 0;

                // The files are handled in order, and any early return or exception stops the
                // loop. Files handled before that point have already been created.
                foreach (var file in form.Files)
                {
                    // A null entry aborts the whole request with 400.
                    if (file == null)
                    {
                        return BadRequest(new ErrorBody
                        {
                            Code = 400,
                            Message = "No file data"
                        });
                    }

                    // The content type is trimmed and lower-cased before it is mapped. A missing
                    // content type stays null.
                    string contentType = file.ContentType?.Trim().ToLowerInvariant();
                    FileType type = MimeUtils.GetObjectFileType(contentType);
                    // Files whose MIME type maps to FileType.Unknown are rejected. Every accepted
                    // type is still read as JSON below.
                    if (type == FileType.Unknown)
                    {
                        return BadRequest(new ErrorBody
                        {
                            Code = 400,
                            Message = "Unsupported Content-Type: " + contentType
                        });
                    }

                    // The using block disposes the reader, and with it the upload stream, after
                    // each file.
                    using (StreamReader streamreader = new StreamReader(file.OpenReadStream()))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        // The whole file is read into a string and deserialized into a
                        // CaseInsensitiveDictionary of connection fields.
                        var connectionData = JsonConvert.DeserializeObject<CaseInsensitiveDictionary>(streamreader.ReadToEnd());

                        // Want a unique ID inserted into the database, regardless of what import file says.
                        connectionData.Remove("Id");

                        // Create errors surface through the catch blocks below.
                        // ConnectionExistsException gives 409, and validation or not-found errors
                        // give 400.
                        string newId = await connectionsService.CreateConnection(connectionData);
                        if (!String.IsNullOrEmpty(newId))
                        {
                            ++newConnectionsCount;
                        }
                    }
                }

                // With zero files, or with every create returning an empty id, the count stays 0
                // and the request ends in 500.
                if (newConnectionsCount > 0)
                {
                    // This is the CreatedAtAction(actionName, value) overload, so the body is the
                    // summary message. For example, three files with two successful creates give
                    // "Created 2 new connections.".
                    return CreatedAtAction("ImportConnection", new ResponseBody<string>
                    {
                        Data = $"Created {newConnectionsCount} new connections."
                    });
                }
                return StatusCode(500, new ErrorBody
                {
                    Code = 500,
                    Message = "Failed to create connection"
                });
            }
            catch (ValidationException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
            catch (ConnectionExistsException ex)
            {
                return Conflict(new ErrorBody
                {
                    Code = 409,
                    Message = ex.Message
                });
            }
            catch (ConnectionNotFoundException ex)
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = ex.Message
                });
            }
        }
    }
}
