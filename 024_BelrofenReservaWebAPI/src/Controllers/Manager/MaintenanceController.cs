/*
 * Provides manager maintenance endpoints: download a support snapshot, download a backup, restore
 * a backup from an uploaded zip archive, and restart. The two downloads set the status, content
 * type and attachment filename first. They then let the service write the archive straight into
 * the response body, passing along the request's cancellation token. A restore opens the uploaded
 * file as a ZipArchive and hands it to BackupService. Validation and data exceptions map to 400
 * and BackupException maps to 500.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Manager
{
    [ApiController]
    [Route("api/manager/maintenance")]
    [ApiExplorerSettings(GroupName = "connection-manager-v1.0")]
    [Authorize("manager.read")]
    [ResponseCache(CacheProfileName = "NoCache")]
    public class MaintenanceController : ControllerBase
    {
        [HttpGet("snapshot")]
        [ProducesResponseType(200)]
        public async Task GetSupportSnapshot([FromQuery] string timeZone, [FromServices] SupportSnapshotService supportSnapshotService, CancellationToken cancellationToken)
        {
            // The time-zone id from the query string is converted by DateUtils before the service
            // builds the download filename, so the filename can reflect the caller's time zone.
            string filename = supportSnapshotService.GetFilename(DateUtils.GetTimeZoneInfoFromId(timeZone));

            // The status and headers must be set before any byte is written, because the first
            // write to Response.Body sends the headers to the client, after which they can no
            // longer change.
            Response.StatusCode = 200;
            Response.ContentType = "application/octet-stream";
            Response.Headers[HeaderNames.ContentDisposition] = new ContentDisposition("attachment") { FileName = filename }.ToString();

            // The await using ties the response body stream's lifetime to this method, so it is
            // disposed when the method returns or the snapshot write throws.
            await using System.IO.Stream outputStream = Response.Body;
            // The snapshot is streamed rather than buffered. If the client disconnects, the
            // request's cancellation token is signalled to the service.
            await supportSnapshotService.CreateSnapshot(Response.Body, cancellationToken);
        }

        [HttpGet("backup")]
        [ProducesResponseType(200)]
        public async Task GetBackup([FromQuery] string timeZone, [FromServices] BackupService backupService, CancellationToken cancellationToken)
        {
            string filename = backupService.GetFilename(DateUtils.GetTimeZoneInfoFromId(timeZone));

            Response.StatusCode = 200;
            Response.ContentType = "application/octet-stream";
            Response.Headers[HeaderNames.ContentDisposition] = new ContentDisposition("attachment") { FileName = filename }.ToString();

            await using System.IO.Stream outputStream = Response.Body;
            // The backup is written directly to the response stream in the same way as the
            // snapshot, using the same cancellation token.
            await backupService.CreateBackup(Response.Body, cancellationToken);
        }

        [HttpPut("backup")]
        [Consumes("multipart/form-data")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [Authorize("manager.readwrite")]
        public async Task<ActionResult> RestoreBackup(IFormFile file, [FromServices] BackupService backupService, CancellationToken cancellationToken)
        {
            // No file bound from the multipart form field gives a bare 400 with no ErrorBody.
            if (file is null)
            {
                return BadRequest();
            }

            // The archive reads the uploaded file's stream, and the using block disposes it after
            // the restore, whichever response is returned.
            using (ZipArchive zip = new ZipArchive(file.OpenReadStream()))
            {
                try
                {
                    await backupService.RestoreBackup(zip, cancellationToken);

                    return Ok();
                }
                catch (ArgumentException e)
                {
                    // Argument, invalid-data and invalid-operation exceptions from the restore are
                    // treated as client errors with the exception message, while a BackupException
                    // from the service is a server-side 500.
                    return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
                }
                catch (InvalidDataException e)
                {
                    return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
                }
                catch (InvalidOperationException e)
                {
                    return BadRequest(new ErrorBody { Code = 400, Message = e.Message });
                }
                catch (BackupService.BackupException e)
                {
                    return StatusCode(500, new ErrorBody { Code = 500, Message = e.Message });
                }
            }
        }

        [HttpPost("restart")]
        [ProducesResponseType(200)]
        [Authorize("manager.readwrite")]
        public async Task<ActionResult> Restart([FromServices] MaintenanceService maintenanceService, CancellationToken cancellationToken)
        {
            // Returns 200 only after the service's Restart task has completed. The request's
            // cancellation token is passed to that call.
            await maintenanceService.Restart(cancellationToken);

            return Ok();
        }
    }
}
