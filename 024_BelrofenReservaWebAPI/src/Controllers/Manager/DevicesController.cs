/*
 * Handles device management for the connection manager: listing and fetching devices with
 * ETag-based 304 responses, inserting, updating and deleting them, linking a device to a room list
 * and optionally a room, and CSV import and export. All of the work is handed to DevicesService.
 * Reads need the manager.read policy, and every write endpoint adds manager.readwrite on top.
 * Where the methods catch exceptions, ArgumentException becomes 400 and DeviceNotFoundException
 * becomes 404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
  [Route("api/manager/devices")]
  [ResponseCache(CacheProfileName = "NoCache")]
  [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
  [ApiController]
  [Authorize("manager.read")]
  public class DevicesController : ControllerBase
  {

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status304NotModified)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
    public ActionResult<ResponseBody<IEnumerable<DeviceDTO>>> GetDevices([FromQuery] string resourceId, [FromServices] DevicesService devicesService)
    {

      // This uses the same conditional-GET scheme as the connector list: the first If-None-Match
      // value is matched exactly against a checksum of the response body.
      var etag = HttpContext.Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)
        ? HttpContext.Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault()
        : null;

      // resourceId comes from the query string and may be absent; how it filters the list is
      // decided by DevicesService.
      var list = devicesService.GetDevices(resourceId);
      if (list != null)
      {
        var apiResult = new ResponseBody<IEnumerable<DeviceDTO>>() { Data = list, Count = list.Count() };

        var checksum = Belrofen.Common.JsonUtils.GenerateChecksum(apiResult);
        Response.Headers.Add("ETag", checksum); // Return our new server etag

        if (checksum != etag)
        {
          return apiResult; // success, and data fetched has changed
        }
        else
        {
          return StatusCode(StatusCodes.Status304NotModified);
        }
      }

      // A null list is reported as a server failure rather than as an empty list.
      return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody { Code = StatusCodes.Status500InternalServerError, Message = "Failed to fetch devices" });
    }

    [HttpGet("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status304NotModified)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    public ActionResult<ResponseBody<DeviceDTO>> GetDevice([FromRoute] string id, [FromServices] DevicesService devicesService)
    {

      var etag = HttpContext.Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)
       ? HttpContext.Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault()
       : null;

      try
      {
        var hw = devicesService.GetDevice(id);
        if (hw != null)
        {
          // Count is left unset here, unlike in the list endpoint, because a single device is
          // returned.
          var apiResult = new ResponseBody<DeviceDTO>() { Data = hw };

          var checksum = Belrofen.Common.JsonUtils.GenerateChecksum(apiResult);
          Response.Headers.Add("ETag", checksum); // Return our new server etag

          if (checksum != etag)
          {
            return apiResult; // success, and data fetched has changed
          }
          else
          {
            return StatusCode(StatusCodes.Status304NotModified);
          }
        }
        // A null result from the service means the id is unknown, while an ArgumentException
        // thrown by the service is turned into a 400 below.
        return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
    }

    [HttpPost]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [Authorize("manager.readwrite")]
    public ActionResult UpsertDevice([FromBody] DeviceDTO device, [FromServices] DevicesService devicesService)
    {
      try
      {
        // The body and its Id are checked here, so the service is never called without a serial
        // number; both failures return 400.
        if (device == null)
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "No device data supplied" });

        if (string.IsNullOrEmpty(device.Id))
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "Device ID (serial number) missing" });

        // One call covers both creating and updating, and success returns 204 with no body.
        devicesService.Upsert(device);

        return NoContent();
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [Authorize("manager.readwrite")]
    public ActionResult DeleteDevice([FromRoute] string id, [FromServices] DevicesService devicesService)
    {
      try
      {
        devicesService.DeleteDevice(id);

        return NoContent();
      }
      catch (DeviceNotFoundException e)
      {
        // The not-found case is listed first because C# uses the first matching catch clause, so
        // its 404 wins over the ArgumentException 400 whenever both could match.
        return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = e.Message });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
    }

    [HttpDelete]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [Authorize("manager.readwrite")]
    public ActionResult DeleteDevices([FromBody] IEnumerable<string> deviceIds, [FromServices] DevicesService devicesService)
    {
      try
      {
        // The id list is passed in one call, and the response is 204 only if the service throws
        // neither exception type.
        devicesService.DeleteDevices(deviceIds);

        return NoContent();
      }
      catch (DeviceNotFoundException e)
      {
        return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = e.Message });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
    }

    [HttpPost("configure")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [Authorize("manager.readwrite")]
    public ActionResult Configure([FromBody] DeviceDTO device, [FromServices] DevicesService devicesService, [FromServices] RoomFacilitiesService roomService)
    {

      // This operation links a device with a room list (and where associated, a resource/room).

      try
      {
        // Checks run in a fixed order and return on the first failure, so nothing is written until
        // all pass: device id, stored device, its MAC address, room list id, then room id for
        // OutsideRoom media.
        if (string.IsNullOrEmpty(device.Id))
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "Unique device ID required" });

        var hw = devicesService.GetDevice(device.Id);
        if (hw == null)
          return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = "Device ID not found" });

        if (string.IsNullOrEmpty(hw.MacAddress))
          return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = "Device has no MAC address associated" });

        // Media starting with "OutsideRoom" marks a device tied to one room, so it also needs a
        // valid ResourceId; for other media the ResourceId is not checked and is passed on as
        // given.
        var isAssociatedMedia = hw.Media.StartsWith("OutsideRoom");

        if (string.IsNullOrEmpty(device.RoomListId))
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "Room List ID required" });

        if (isAssociatedMedia && string.IsNullOrEmpty(device.ResourceId))
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "Resource ID required for OutsideRoom media" });

        // The room list and the room are checked against RoomFacilitiesService, and unknown ids
        // give 404 rather than 400.
        if (!roomService.IsValidRoomList(device.RoomListId))
          return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = "Invalid room list ID" });

        if (isAssociatedMedia && (roomService.GetRoom(device.ResourceId) == null))
          return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound, Message = "Invalid resource (room) ID" });

        // The link is stored before the credentials are created; if SetCurrentResource throws
        // ArgumentException, CreateCredentials is skipped and the call returns 400.
        devicesService.SetCurrentResource(hw, device.RoomListId, device.ResourceId);

        devicesService.CreateCredentials(hw);

        return StatusCode(StatusCodes.Status200OK);
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
    }

    [HttpPost("import")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [Authorize("manager.readwrite")]
    public async Task<ActionResult<ResponseBody<SyncResult>>> Import(IFormFile file, [FromServices] DevicesService devicesService, CancellationToken token)
    {
      try
      {
        // The file is bound from the multipart form, and a request without one gives null here.
        if (file == null)
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = "No file data" });

        // The Content-Type is trimmed and lowercased before the lookup, so " Text/CSV " is looked
        // up as "text/csv"; a missing header stays null and is passed on as null.
        var contentType = file.ContentType?.Trim().ToLowerInvariant();
        var fileType = MimeUtils.GetCsvFileType(contentType);
        // The error message repeats the normalised type.
        if (fileType == FileType.None)
          return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = $"Unsupported Content-Type: {contentType}" });

        // Only ImportDevicesException and ArgumentNullException are turned into 400; any other
        // exception from the import propagates.
        var result = await devicesService.Import(file.OpenReadStream(), token).ConfigureAwait(false);
        // Count is 1 because the body holds a single SyncResult summary, not a list of devices.
        return Ok(new ResponseBody<SyncResult> { Count = 1, Data = result });
      }
      catch (ImportDevicesException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
      catch (ArgumentNullException e)
      {
        return BadRequest(new ErrorBody { Code = StatusCodes.Status400BadRequest, Message = e.Message });
      }
    }

    /// <summary>
    /// Returns Task rather than an action result because the CSV is written straight into the
    /// response body.
    /// </summary>
    [HttpGet("export")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [Authorize("manager.read")]
    public async Task Export([FromQuery] string timeZone, [FromServices] DevicesService devicesService, CancellationToken token)
    {
      // The download name depends on the requested time zone, which DateUtils resolves from its
      // id.
      var filename = devicesService.GetFilename(DateUtils.GetTimeZoneInfoFromId(timeZone));

      // Status and headers are set before any bytes are written, because once the body starts they
      // are sent and can no longer change.
      Response.StatusCode = StatusCodes.Status200OK;
      Response.ContentType = "text/csv";
      Response.Headers[HeaderNames.ContentDisposition] =
          new ContentDisposition("attachment") { FileName = filename }.ToString();

      var outputStream = Response.Body;

      // await using disposes Response.Body after the export finishes.
      await using (outputStream)
      {
        await devicesService.Export(Response.Body, token).ConfigureAwait(false);
      }

    }

  }
}
