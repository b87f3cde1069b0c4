/*
 * Serves the connection manager's list of connector descriptors and each connector's logo, both
 * fetched from IConnectionDataService. Both use ETags, so a client that resends the last tag gets
 * 304 Not Modified instead of the body. The list's tag is a checksum of the whole response body,
 * and the logo's tag is a Base64 SHA-1 of the image bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.Services;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
  [Route("api/manager/connectors")]
  [ResponseCache(CacheProfileName = "NoCache")]
  [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
  [ApiController]
  [Authorize("manager.read")]
  public class ConnectorsController : ControllerBase
  {

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status304NotModified)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status500InternalServerError)]
    public ActionResult<ResponseBody<IEnumerable<ConnectorDTO>>> GetConnectors([FromQuery] bool includeUnlicensed, [FromServices] IConnectionDataService connectionsService)
    {

      // Only the first If-None-Match value is used, and it is later compared as a plain string
      // with the new checksum, so only an identical value yields 304.
      var etag = HttpContext.Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)
        ? HttpContext.Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault()
        : null;

      var list = connectionsService.GetDescriptors(includeUnlicensed);
      if (list != null)
      {
        var apiResult = new ResponseBody<IEnumerable<ConnectorDTO>>() { Data = list, Count = list.Count() };

        // The checksum covers both Data and Count, so a change to either changes the tag, and the
        // header is added before branching, so it also goes out with a 304.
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

      // A null list from the service is treated as a failure, not as an empty result.
      return StatusCode(StatusCodes.Status500InternalServerError, new ErrorBody { Code = StatusCodes.Status500InternalServerError, Message = "Failed to fetch connections" });
    }

    /// <summary>
    /// AllowAnonymous lifts the class-level manager.read policy, so logos can be loaded without
    /// credentials.
    /// </summary>
    [HttpGet("{id}/logo")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status304NotModified)]
    [ProducesResponseType(typeof(ErrorBody), StatusCodes.Status404NotFound)]
    [AllowAnonymous]
    public IActionResult GetConnectionLogo([FromRoute] string id, [FromServices] IConnectionDataService connectionsService)
    {

      var etag = HttpContext.Request.Headers.ContainsKey(HeaderNames.IfNoneMatch)
          ? HttpContext.Request.Headers[HeaderNames.IfNoneMatch].FirstOrDefault()
          : null;

      var connectorDesc = connectionsService.GetDescriptor(id);
      var imageData = connectorDesc?.LogoData;

      // An unknown id, missing image bytes or a missing MIME type all end in 404, since the file
      // result needs a content type.
      if (imageData != null && connectorDesc != null && connectorDesc.LogoMimeType != null)
      {

        var sha1 = SHA1.Create();
        var checksum = Convert.ToBase64String(sha1.ComputeHash(imageData));
        Response.Headers.Add("ETag", checksum);

        // Lets shared caches keep the logo for 60 seconds; it is set before branching, so it also
        // goes out with a 304.
        Response.Headers[HeaderNames.CacheControl] = "public,max-age=60";

        if (checksum != etag)
        {
          return File(imageData, connectorDesc.LogoMimeType);
        }
        else
        {
          return StatusCode(StatusCodes.Status304NotModified);
        }

      }


      return NotFound(new ErrorBody { Code = StatusCodes.Status404NotFound });
    }



  }
}
