/*
 * Handles player devices that are described by a DeviceDTO already stored in HttpContext.Items
 * under the key "device"; nothing in this controller creates that entry. The POST action records
 * the device's MAC address through DevicesService. The GET action returns the server-side device
 * record and, for outside-room media, the room that device is bound to. Both actions run the same
 * four header checks in the same order and answer 400 with an ErrorBody on the first failure. Each
 * action maps its own expected service exceptions to status codes, and any other exception is not
 * caught here.
 */
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Requests;
using Belrofen.Reserva.MediaAPI.Responses;
using Belrofen.Reserva.MediaAPI.Services;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.MediaAPI.Controllers
{
    [Route("device")]
    [ResponseCache(CacheProfileName = "NoCache")]
    [ApiController]
    public class DeviceController : ControllerBase
    {
        /// <summary>
        /// Registers the calling device: header checks first, then the body check, then
        /// DevicesService.RegisterDevice; success returns an empty 200.
        /// </summary>
        [HttpPost("register")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 304)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 400)]
        [ProducesResponseType(typeof(ErrorBody), 409)]
        [ProducesResponseType(typeof(ErrorBody), 500)]
        public async Task<ActionResult> RegisterDevice([FromBody] DeviceRegisterDTO deviceRegisterDTO, [FromServices] DevicesService devService, CancellationToken cancellationToken = default)
        {
            // The key test comes before the type test so that a missing entry and an entry of the
            // wrong type each get their own 400 message.
            if(!Request.HttpContext.Items.ContainsKey("device"))
            {
                return BadRequest(new ErrorBody
                {
                    Code = 400,
                    Message = "No device header information found"
                });
            }

            // The pattern rejects both a null entry and a non-DeviceDTO entry, and it binds the
            // value used by every later step.
            if (Request.HttpContext.Items["device"] is not DeviceDTO device)
            {
                return BadRequest(new ErrorBody()
                {
                    Code = 400,
                    Message = "Invalid device header information found"
                });
            }
            // Id and Media are both required; IsNullOrEmpty treats null and the empty string
            // alike.
            if (string.IsNullOrEmpty(device.Id))
            {
                return BadRequest(new ErrorBody()
                {
                    Code = 400,
                    Message = "Device x-player-serial-number header not set"
                });
            }
            if (string.IsNullOrEmpty(device.Media))
            {
                return BadRequest(new ErrorBody()
                {
                    Code = 400,
                    Message = "Device x-player-current-media header not set"
                });
            }
            try
            {
                // The body is checked only after the headers pass, so a request missing both gets
                // the header message.
                if (string.IsNullOrEmpty(deviceRegisterDTO.MacAddress))
                {
                    return BadRequest(new ErrorBody()
                    {
                        Code = 400,
                        Message = "macAddress missing or invalid"
                    });
                }
                // The MAC address from the body is copied onto the header-derived device, and that
                // device is what the service receives.
                device.MacAddress = deviceRegisterDTO.MacAddress;
                await devService.RegisterDevice(device, cancellationToken);
                return Ok();

            }
            catch (ItemNotFoundException ex)
            {
                // Known service exceptions map to 404, 400 and 409, with the exception message as
                // the body text; any other exception propagates out of the action.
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

        /// <summary>
        /// Returns the device's server-side configuration. The header checks here sit inside the
        /// try but still return directly. Faults in the device's own configuration are thrown as
        /// UnauthorizedAccessException so that they share the 401 handler below.
        /// </summary>
        [HttpGet("status")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ErrorBody), 404)]
        [ProducesResponseType(typeof(ErrorBody), 401)]
        public async Task<ActionResult> StatusRegister([FromServices] DevicesService devService,[FromServices] ConnectionsService connectionsService,[FromServices] RoomFacilitiesService roomService)
        {
            try
            {
                if (!Request.HttpContext.Items.ContainsKey("device"))
                {
                    return BadRequest(new ErrorBody
                    {
                        Code = 400,
                        Message = "No device header information found"
                    });
                }
                if (Request.HttpContext.Items["device"] is not DeviceDTO device)
                {
                    return BadRequest(new ErrorBody()
                    {
                        Code = 400,
                        Message = "Invalid device header information found"
                    });
                }
                if(string.IsNullOrEmpty(device.Id))
                {
                    return BadRequest(new ErrorBody()
                    {
                        Code = 400,
                        Message = "Device x-player-serial-number header not set"
                    });
                }
                if(string.IsNullOrEmpty(device.Media))
                {
                    return BadRequest(new ErrorBody()
                    {
                        Code = 400,
                        Message = "Device x-player-current-media header not set"
                    });
                }

                //get device auth
                var serverDevice = await devService.GetDeviceAuth(device.Id);
                // A device without a room list is rejected with 401 before any media-specific
                // handling.
                if(string.IsNullOrEmpty(serverDevice.RoomListId))
                {
                    throw new UnauthorizedAccessException("Device not configured with Room List");
                }
                ResourceDTO? resource = null;

                // Only media names that begin with "OutsideRoom" (case-sensitive) get a room; for
                // example, "OutsideRoomDisplay" triggers the lookup, while any other media leaves
                // Room null in the response.
                if(device.Media.StartsWith("OutsideRoom"))
                {
                    // An outside-room device must also carry a resource ID, or the request ends in
                    // 401.
                    if(string.IsNullOrEmpty(serverDevice.ResourceId))
                    {
                        throw new UnauthorizedAccessException("Device not configured with Resource ID");
                    }
                    //get the room details (if they exist)
                    var room = roomService.FindRoom(serverDevice.ResourceId);
                    // A null result means the configured resource ID matches no room; this becomes
                    // 401, not 404.
                    if (room == null)
                    {
                        throw new UnauthorizedAccessException("Invalid resource ID");

                    }
                    // The access level is computed per request by ConnectionsService for the room
                    // that was found.
                    resource = new ResourceDTO()
                    {
                        Id = room.Id,
                        Name = room.DisplayName,
                        Access = connectionsService.GetRoomAccessLevel(room)
                    };
                }
                var response = new DeviceConfigResponse()
                {
                    Device = serverDevice,
                    Room = resource
                };
                
                // The envelope's Data holds the device record and the optional room.
                return Ok(new ResponseBody<DeviceConfigResponse>()
                {
                    Data = response                    
                }
                );

            }
            catch (DeviceNotFoundException ex)
            {
                // Only DeviceNotFoundException is mapped to 404 in this action.
                return NotFound(new ErrorBody()
                {
                    Code = 404,
                    Message = ex.Message
                });
            }catch(UnauthorizedAccessException ex)
            {
                // Every configuration failure thrown above ends here as 401, with its own message.
                return Unauthorized(new ErrorBody()
                {
                    Code = 401,
                    Message = ex.Message
                });
            }
        }
    }
}
