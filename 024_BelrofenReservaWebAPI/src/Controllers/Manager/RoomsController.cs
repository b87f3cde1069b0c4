/*
 * Serves the manager room endpoints: listing, reading one room, creating, updating one room or
 * many, and deleting, with all storage work handed to RoomFacilitiesService. The two read
 * endpoints can pass rooms through three summary-population services in a fixed order. They then
 * hash the response body into an ETag and answer 304 when it equals the client's If-None-Match
 * value. Write endpoints need the manager.readwrite policy on top of the class-level manager.read
 * policy. They check required body fields before calling the service and map service exceptions to
 * 409, 404 or 400 error bodies. Services are injected per action, so the controller keeps no state
 * between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.Services;
using SortOptions = Belrofen.Reserva.Common.SortOptions;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
  [Route("api/manager/rooms")]
  [ResponseCache(CacheProfileName = "NoCache")]
  [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
  [ApiController]
  [Authorize("manager.read")]
  public class RoomsController : ControllerBase
  {
    /// <summary>
    /// Steps run in a fixed order: service query, then summary-based filters, then text search,
    /// then paging. Paging only applies when both page and itemsPerPage are above zero; otherwise
    /// every matching room is returned.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status304NotModified)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
    public ActionResult<ResponseBody<IEnumerable<RoomDTO>>> GetRooms(
      [FromQuery]bool includeDisabled, 
      [FromQuery]bool includeSummary, 
      [FromQuery]string connectionId, 
      [FromQuery]string parentGroupId, 
      [FromQuery]bool childGroups,
      [FromQuery]string tag,
      [FromQuery]bool enabled,
      [FromQuery]bool disabled,
      [FromQuery]bool hasIssues,
      [FromQuery]bool hasErrors,
      [FromQuery]SortOptions? sortBy,
      [FromQuery]string query,
      [FromQuery]int page,
      [FromQuery]int itemsPerPage,
      [FromServices]RoomFacilitiesService roomFacilitiesService,
      [FromServices]DevicesService devicesService,
      [FromServices]StatusService statusService)
    {
      // Stays null when the header is missing. Only the first header value is kept and compared as
      // one whole string.
      var ifNoneMatch = (string)null;

      if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
      {
        ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
      }

      IEnumerable<RoomDTO> rooms = roomFacilitiesService.GetRooms(connectionId, parentGroupId, childGroups, tag, includeDisabled, 
        sortBy, enabled, disabled);
      // A null result from the service is treated as a failure and falls through to the 500
      // response at the end.
      if (rooms != null)
      {
        // Each population step takes the sequence returned by the previous one. The hasIssues and
        // hasErrors filters read RoomSummary, so they sit inside this block and have no effect
        // when includeSummary is false.
        if (includeSummary)
        {
          rooms = roomFacilitiesService.PopulateRoomsSummary(rooms);
          rooms = devicesService.PopulateRoomsSummary(rooms);
          rooms = statusService.PopulateResourceStatus(rooms);
          if (hasIssues)
          {
            rooms = rooms.Where(r => r.RoomSummary.UnresolvedIssues > 0);
          }

          if (hasErrors)
          {
            // Matches on the string form of the status, so a status whose name is not exactly
            // "Error" is filtered out.
            rooms = rooms.Where(r => r.RoomSummary.Status.ToString() == "Error");
          }
        }

        if (query != null && query.Length > 0)
        {
          // Lowercasing both sides makes the substring match case-insensitive. A room is kept if
          // either its DisplayName or its Name contains the query.
          var lowerCaseQuery = query.ToLower();
          rooms = rooms.Where(r => r.DisplayName.ToLower().Contains(lowerCaseQuery) || r.Name.ToLower().Contains(lowerCaseQuery)).ToList();
        }

        // Counted after filtering but before paging, so clients get the full match count alongside
        // one page.
        var totalCount = rooms.Count();
        
        //Page
        if (page > 0 && itemsPerPage > 0)
        {
          // For example, with 45 matches, itemsPerPage 20 and page 3, Skip(40) and Take(20) leave
          // 5 rooms, giving Count 5 and TotalCount 45.
          rooms = rooms.Skip(itemsPerPage * (page -1)).Take(itemsPerPage).ToList();
        }
        var body = new ResponseBody<IEnumerable<RoomDTO>>
        {
          Data = rooms,
          Count = rooms.Count(),
          TotalCount = totalCount
        };
        // The checksum covers the data and both counts, so a change in page contents or in the
        // total gives a new ETag. The header is added before the comparison, so 304 responses
        // carry it too.
        var checksum = JsonUtils.GenerateChecksum(body);

        Response.Headers.Add("ETag", checksum);

        if (checksum != ifNoneMatch)
        {
          return body;
        }

        return StatusCode(StatusCodes.Status304NotModified);
      }

      return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody  {Code = 500, Message = "Failed to fetch rooms"});
    }

    [HttpGet("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status304NotModified)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    public ActionResult<ResponseBody<RoomDTO>> GetRoom(
      [FromRoute] string id, 
      [FromQuery] bool includeSummary,
      [FromServices]RoomFacilitiesService roomFacilitiesService,
      [FromServices]DevicesService devicesService,
      [FromServices]StatusService statusService)
    {
      var ifNoneMatch = (string)null;

      if (Request.Headers.ContainsKey(HeaderNames.IfNoneMatch))
      {
        ifNoneMatch = Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault();
      }

      try
      {
        var room = roomFacilitiesService.GetRoom(id);
        if (room == null)
          return NotFound(new ErrorBody { Code = 404, Message = "Room Not Found" });

        // The single room is wrapped in a list so the same sequence-based population services can
        // be reused. FirstOrDefault below unwraps it again.
        IEnumerable<RoomDTO> rooms = new List<RoomDTO>
        {
          room
        };
        if (includeSummary)
        {
          rooms = roomFacilitiesService.PopulateRoomsSummary(rooms);
          rooms = devicesService.PopulateRoomsSummary(rooms);
          rooms = statusService.PopulateResourceStatus(rooms);
        }

        var body = new ResponseBody<RoomDTO> {Data = rooms.FirstOrDefault()};

        var checksum = JsonUtils.GenerateChecksum(body);

        Response.Headers.Add("ETag", checksum);

        if (checksum != ifNoneMatch)
        {
          return body;
        }

        return StatusCode(StatusCodes.Status304NotModified);
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
      }
    }

    [HttpPost]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status409Conflict)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
    [Authorize("manager.readwrite")]
    public ActionResult<ResponseBody<string>> CreateRoom([FromBody] RoomDTO room,
      [FromServices]RoomFacilitiesService roomFacilitiesService)
    {
      try
      {
        // The caller must supply the room's Id. The three required fields are checked in order,
        // and only the first missing one is reported.
        if (string.IsNullOrEmpty(room.Id))
        {
          return BadRequest(new ErrorBody {Code = 400, Message = "'id' must be specified in body. This should be a globally unique ID identifying the room within the data source"});
        }
        
        if (string.IsNullOrEmpty(room.ConnectionId))
        {
          return BadRequest(new ErrorBody { Code = 400, Message = "'connectionId' must be specified in body" });
        }

        if (string.IsNullOrEmpty(room.SourceId))
        {
          return BadRequest(new ErrorBody { Code = 400, Message = "'sourceId' must be specified in body" });
        }

        var newRoomId = roomFacilitiesService.AddRoom(room);
        
        // An empty or null id from AddRoom means the service did not create the room, so it
        // becomes a 500. On success the Location header points at GetRoom for the new id.
        if(!string.IsNullOrEmpty(newRoomId))
          return CreatedAtAction("GetRoom", new {id = newRoomId }, new ResponseBody<string>{ Data = newRoomId });

        return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody {Code = 500, Message = "Failed to create room"});
      }
      catch (ItemExistsException e)
      {
        return Conflict(new ErrorBody { Code = 409, Message = e.Message });
      }
      catch (ItemNotFoundException e)
      {
        return NotFound(new ErrorBody { Code = 404, Message = e.Message });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
      }
    }

    [HttpPut("{id}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
    [Authorize("manager.readwrite")]
    public ActionResult UpdateRoom([FromRoute] string id, [FromBody] RoomDTO room, [FromServices]RoomFacilitiesService roomFacilitiesService)
    {
      try
      {
        // The route id is authoritative. A body Id is optional, but if it is given it must match,
        // and if it is absent it is filled from the route before validation.
        if (!string.IsNullOrEmpty(room.Id))
        {
          if (room.Id != id)
          {
            return BadRequest(new ErrorBody { Code = 400, Message = "Room ID in body does not match ID in route" });
          }
        }
        else
        {
          room.Id = id;
        }
        
        if (string.IsNullOrEmpty(room.ConnectionId))
        {
          return BadRequest(new ErrorBody { Code = 400, Message = "'connectionId' must be specified in body" });
        }

        if (string.IsNullOrEmpty(room.SourceId))
        {
          return BadRequest(new ErrorBody { Code = 400, Message = "'sourceId' must be specified in body" });
        }

        // A false return from UpdateRoom means the update failed and becomes a 500. A missing room
        // comes back instead as ItemNotFoundException and becomes a 404.
        if(roomFacilitiesService.UpdateRoom(room))
          return NoContent();

        return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody {Code = 500, Message = "Failed to update room"});
      }
      catch (ItemNotFoundException e)
      {
        return NotFound(new ErrorBody { Code = 404, Message = e.Message });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
      }
    }

    [HttpPut]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
    [Authorize("manager.readwrite")]
    public ActionResult UpdateRooms([FromBody] RoomDTO[] rooms, [FromQuery] bool updateGroupOnly, [FromServices]RoomFacilitiesService roomFacilitiesService)
    {
      try
      {
        List<RoomDTO> roomsToUpdate = new List<RoomDTO>();
        // Every entry must have an Id that resolves to a stored room. The first bad entry returns
        // an error before UpdateRooms runs, so no room in the batch is saved. An empty array skips
        // the loop and passes an empty list.
        foreach (var room in rooms)
        {
          if (string.IsNullOrEmpty(room.Id))
          {
            return BadRequest(new ErrorBody { Code = 400, Message = "Room ID is null or empty" });
          }

          var r = roomFacilitiesService.GetRoom(room.Id);
          if (r == null)
          {
            return NotFound(new ErrorBody { Code = 404, Message = "Room Not Found" });
          }

          // Changes are copied onto the stored room instead of saving the body, so fields not
          // listed here are kept. With updateGroupOnly set, only ParentGroupId is copied.
          // Otherwise five editable fields are copied.
          if (updateGroupOnly)
          {
            r.ParentGroupId = room.ParentGroupId;
          }
          else
          {
            r.Enabled = room.Enabled;
            r.AnalyticsEnabled = room.AnalyticsEnabled;
            r.Description = room.Description;
            r.DisplayName = room.DisplayName;
            r.ParentGroupId = room.ParentGroupId;
          }
          roomsToUpdate.Add(r);
        }

        if (roomFacilitiesService.UpdateRooms(roomsToUpdate)) 
          return NoContent();

        return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody {Code = 500, Message = "Failed to update room"});
      }
      catch (ItemNotFoundException e)
      {
        return NotFound(new ErrorBody { Code = 404, Message = e.Message });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
      }
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status400BadRequest)]
    [Authorize("manager.readwrite")]
    public ActionResult DeleteRoom([FromRoute] string id, [FromServices]RoomFacilitiesService roomFacilitiesService)
    {
      try
      {
        // Any call that does not throw returns 204. A missing room has to be signalled by
        // ItemNotFoundException to produce a 404.
        roomFacilitiesService.DeleteRoom(id);
        return NoContent();
      }
      catch (ItemNotFoundException e)
      {
        return NotFound(new ErrorBody { Code = 404, Message = e.Message });
      }
      catch (ArgumentException e)
      {
        return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
      }
    }
  }
}
