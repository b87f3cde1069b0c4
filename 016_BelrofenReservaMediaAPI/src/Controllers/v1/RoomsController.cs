/*
 * Serves room event data to player devices and passes booking actions on to a connection service.
 * Get first records the device's current resource through DevicesService. It then loads events
 * from EventDataService and compares their checksum with the If-None-Match header or, failing
 * that, the checksum query value, so it can return the full data, a copy without Resource, or a
 * 304. Each booking endpoint calls one ConnectionsService method and logs any unsuccessful result.
 * MapResult then turns the result into a status code, and any exception becomes a 500 whose body
 * carries the exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.MediaAPI.Responses.v1;
using Belrofen.Reserva.MediaAPI.Services;
using Serilog;

namespace Belrofen.Reserva.MediaAPI.Controllers.v1
{
    /// <summary>
    /// Every action requires an authorized caller and uses the "NoCache" response cache profile;
    /// the route templates on the actions are therefore taken from the site root.
    /// </summary>
    [Route("")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiController]
    [ApiExplorerSettings(GroupName = "mediaApi-v1.0")]
    [Authorize]

    public class RoomsController : ControllerBase
    {
        /// <summary>
        /// Serves the events of one room list, optionally narrowed to one resource, using
        /// checksum-based conditional responses.
        /// </summary>
        [HttpGet]
        [Route("{roomListId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]        
        public async Task<ActionResult<EventsResponse>> Get([FromRoute] string roomListId, [FromQuery] string? resource, [FromQuery] string? resourceId, [FromQuery] bool ffr, [FromQuery] string? checksum, [FromHeader(Name = "x-player-timezone")] string? timeZone, [FromHeader(Name = "x-player-serial-number")] string serial, [FromServices] EventDataService eventDataService, [FromServices] DevicesService devicesService)
        {
            // The older `resource` query parameter is used only when `resourceId` is empty, so if
            // both are given, `resourceId` wins.
            if (string.IsNullOrEmpty(resourceId))
            {
                resourceId = resource;
            }

            // This check runs after the fallback, so `?ffr=true&resource=x` passes while
            // `?ffr=true` alone gets a 400.
            if (ffr && string.IsNullOrEmpty(resourceId))
            {
                return BadRequest(new ErrorBody { Code = 400, Message = "Cannot specify 'ffr=true' without 'resourceId'" });
            }
           
            // This is awaited before the event lookup, so the device's resource is recorded even
            // for requests that end in 304 or 404.
            await devicesService.SetCurrentResource(serial, roomListId, resourceId).ConfigureAwait(false);

            // Marks that the comparison value came from the query string rather than from an ETag
            // header; the result branches on it below.
            var defaultChecksum = false;

            string clientChecksum;

            // If-None-Match takes precedence over the checksum query parameter, and only its first
            // value is used.
            if (Request.Headers.ContainsKey(Microsoft.Net.Http.Headers.HeaderNames.IfNoneMatch))
            {
                clientChecksum = Request.Headers[Microsoft.Net.Http.Headers.HeaderNames.IfNoneMatch].FirstOrDefault()!;
            }
            else
            { 
                clientChecksum = checksum;
                defaultChecksum = true;
            }                       

            // A null result means no events were found, which leads to the 404 at the end.
            var data =  eventDataService.LegacyGetEvents(roomListId, resourceId!, timeZone, ffr);

            if (data != null)
            {
                // The ETag is set on every found result, including the 304 path, so the client
                // always learns the current checksum.
                Response.Headers.Add("ETag", data.Checksum);
                // For example, with a current checksum of "A" and a client value of "B", the full
                // data is returned with status 200.
                if (clientChecksum != data.Checksum)
                {
                    return data;
                }
                else if (defaultChecksum)
                {
                    // Needed for PUSH which does not support ETags which compares using the check checksum (basically check if resource has changed)
                    data.Resource = null;
                    // Unlike the header path, a match from the query parameter still answers 200
                    // with a body.
                    return data;
                }
                else
                {
                    // A 304 is reached only when an If-None-Match header matched the current
                    // checksum.
                    return StatusCode(304);
                }
                
            }

            return NotFound(new ErrorBody { Code = 404, Message = "No results found" });
        }

        /// <summary>
        /// Creates a booking in the given room list through the connection service.
        /// </summary>
        [HttpPost("{roomListId}/create")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(CreateBookingResponse), 404)]
        public async Task<ActionResult<ConnectorActionResponse>> Create(CreateBookingRequest request, [FromRoute] string roomListId, [FromHeader(Name = "x-player-timezone")] string timeZone, [FromServices] ConnectionsService connectorService, CancellationToken cancellationToken=default)
        {
            // The header time zone fills in only an empty TimeZone in the body, so a value sent in
            // the body is kept.
            if (request != null && String.IsNullOrEmpty(request.TimeZone))
            {
                request.TimeZone = timeZone;
            }

            try
            {
                var response = await connectorService.CreateBooking(request, cancellationToken).ConfigureAwait(false);
                if (!response.Succeeded)
                {
                    // {@Request} makes Serilog record the request as a structured object rather
                    // than as its ToString text.
                    Log.Error("Unable to create appointment: {Reason} - Request - {@Request} - {TimeZone} ", response.Message, request, timeZone);
                }
                return MapResult(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to create appointment. Request - {@Request} - {TimeZone} ", request, timeZone);
                // The exception message is passed to the client in the response body, along with
                // code 500.
                var response = new CreateBookingResponse { Succeeded = false, Code = 500, Message = "Unable to create appointment: " + ex.Message };
                return StatusCode(500, response);
            }
        }

        /// <summary>
        /// Differs from Cancel only in passing false as the second argument to CancelBooking, and
        /// in its log and error texts.
        /// </summary>
        [HttpPost("{roomListId}/cancel_not_confirmed")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ConnectorActionResponse), 404)]
        public async Task<ActionResult<ConnectorActionResponse>> CancelNotConfirmed(CancelBookingRequest request, [FromRoute] string roomListId, [FromServices] ConnectionsService connectorService, CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await connectorService.CancelBooking(request, false, cancellationToken).ConfigureAwait(false);
                if (!response.Succeeded)
                {
                    Log.Error("Unable to cancel unconfirmed appointment: {Reason} - Request - {@Request}", response.Message, request);
                }
                return MapResult(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to cancel unconfirmed appointment. Request - {@Request}", request);
                var response = new ConnectorActionResponse { Succeeded = false, Code = 500, Message = "Unable to cancel unconfirmed appointment: " + ex.Message };
                return StatusCode(500, response);
            }
        }

        /// <summary>
        /// Passes true as the second argument to CancelBooking.
        /// </summary>
        [HttpPost("{roomListId}/cancel")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ConnectorActionResponse), 404)]
        public async Task<ActionResult<ConnectorActionResponse>> Cancel(CancelBookingRequest request, [FromRoute] string roomListId, [FromServices] ConnectionsService connectorService, CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await connectorService.CancelBooking(request, true, cancellationToken).ConfigureAwait(false);
                if (!response.Succeeded)
                {
                    Log.Error("Unable to cancel appointment: {Reason} - Request - {@Request}", response.Message, request);
                }
                return MapResult(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to cancel appointment. Request - {@Request}", request);
                var response = new ConnectorActionResponse { Succeeded = false, Code = 500, Message = "Unable to cancel appointment: " + ex.Message };
                return StatusCode(500, response);
            }
        }


        [HttpPost("{roomListId}/extend")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ConnectorActionResponse), 404)]
        public async Task<ActionResult<ConnectorActionResponse>> Extend(ExtendBookingRequest request, [FromRoute] string roomListId, [FromServices] ConnectionsService connectorService, CancellationToken cancellationToken = default)
        {
            try
            {
                // Only negative durations are rejected here, before the service is called, so a
                // duration of zero goes on to ExtendBooking.
                if (request.Duration < 0)
                {
                    return BadRequest(new ConnectorActionResponse { Succeeded = false, Code = 400, Message = "Duration cannot be negative" });
                }
                var response = await connectorService.ExtendBooking(request, cancellationToken).ConfigureAwait(false);

                if (!response.Succeeded)
                { 
                    Log.Error("Unable to extend appointment: {Reason} - Request - {@Request}", response.Message, request);
                }
                return MapResult(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to extend appointment. Request - {@Request}", request);
                var response = new ConnectorActionResponse { Succeeded = false, Code = 500, Message = "Unable to extend appointment: " + ex.Message };
                return StatusCode(500, response);
            }
        }

        [HttpPost("{roomListId}/confirm")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ConnectorActionResponse), 404)]
        public async Task<ActionResult<ConnectorActionResponse>> Confirm(ConfirmBookingRequest request, [FromRoute] string roomListId, [FromServices] ConnectionsService connectorService, CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await connectorService.ConfirmBooking(request, cancellationToken).ConfigureAwait(false);
                if (!response.Succeeded)
                {
                    Log.Error("Unable to confirm appointment: {Reason} - Request - {@Request}", response.Message, request);
                }
                return MapResult(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to confirm appointment. Request - {@Request}", request);
                var response = new ConnectorActionResponse { Succeeded = false, Code = 500, Message = "Unable to confirm appointment: " + ex.Message };
                return StatusCode(500, response);
            }
        }




        [HttpPost("{roomListId}/endnow")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ConnectorActionResponse), 404)]
        public async Task<ActionResult<ConnectorActionResponse>> EndNow(EndBookingRequest request, [FromRoute] string roomListId, [FromServices] ConnectionsService connectorService, CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await connectorService.EndBooking(request, cancellationToken).ConfigureAwait(false);
                if (!response.Succeeded)
                {
                    Log.Error("Unable to end appointment: {Reason} - Request - {@Request}", response.Message, request);
                }
                return MapResult(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to end appointment. Request - {@Request}", request);
                var response = new ConnectorActionResponse { Succeeded = false, Code = 500, Message = "Unable to end appointment: " + ex.Message };
                return StatusCode(500, response);
            }
        }

        /// <summary>
        /// The status is chosen from Code before Succeeded is checked. For example, Code 409 gives
        /// Conflict even if Succeeded is true, Code 200 with Succeeded false gives 500, and any
        /// other code with Succeeded true gives 200 with the response body.
        /// </summary>
        private ActionResult<ConnectorActionResponse> MapResult(ConnectorActionResponse response)
        {
            switch (response.Code)
            {
                case 404:
                    return NotFound(response);
                case 400:
                    return BadRequest(response);
                case 409:
                    return Conflict(response);
                default:
                    if (response.Succeeded)
                        return response;
                    else
                        return StatusCode(500, response);

            }
        }
    }
}
