/*
 * Reads the x-player headers and User-Agent on each request and builds a DeviceDTO for the calling
 * player. It stores the DTO in HttpContext.Items under the device key for later handlers. For
 * paths outside /device and /api/version it also upserts the DTO through DevicesService, while
 * paths containing /updates bypass all of this. Errors while parsing or saving are logged and
 * swallowed, so the request always continues to the next component.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Belrofen.Common.Web;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Net.Http.Headers;

namespace Belrofen.Reserva.MediaAPI.Middleware
{
    public class PlayerDeviceMiddleware
    {
        /// <summary>
        /// Key under which later code finds the DeviceDTO in HttpContext.Items.
        /// </summary>
        public const string DeviceContext = "device";

        private readonly RequestDelegate _next;
        private readonly DevicesService _devicesService;

        /// <summary>
        /// Captures the text after "Android " up to the next semicolon, when it is preceded by "(",
        /// "|" or ";". For "Mozilla/5.0 (Linux; Android 11; Pixel)" group 1 is "11".
        /// </summary>
        private static readonly Regex AndroidVerRegex = new Regex(
            @"[(|;]\s*Android ([^;]*);",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public PlayerDeviceMiddleware(
            RequestDelegate next,
            DevicesService devicesService)
        {
            _next = next;
            _devicesService = devicesService;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            var request = context.Request;

            var uptime = WebUtils.GetFirstHeaderValue(request, "x-player-uptime");
            var capabilitiesStr = WebUtils.GetFirstHeaderValue(request, "x-player-capabilities");
            var playerMedia = WebUtils.GetFirstHeaderValue(request, "x-player-current-media");
            var playerSerialNo = WebUtils.GetFirstHeaderValue(request, "x-player-serial-number");
            var timezone = WebUtils.GetFirstHeaderValue(request, "x-player-timezone");

            var userAgent = WebUtils.GetFirstHeaderValue(request, HeaderNames.UserAgent);
            var ipAddress = WebUtils.GetFirstHeaderValue(request, "x-player-ip-address") ?? context.Connection.RemoteIpAddress.ToString();
            var macAddress = WebUtils.GetFirstHeaderValue(request, "x-player-mac-address");
            var hardware = WebUtils.GetFirstHeaderValue(request, "x-player-hardware");

            string deviceType = "Other";
            string deviceVersion = null;

            // SignalR traffic skips device tracking, so no DTO is stored for these requests and
            // later code must not expect one.
            if (context.Request.Path.Value.Contains("/updates")) // exclude SignalR endpoints
            {
                await _next(context);
                return;
            }

            try
            {
                // The type is taken from the hardware header first. Failing that, User-Agent gives
                // Android unless Windows also appears, or NTB for Linux only when no serial number
                // is sent; anything else stays Other. For example, a Linux User-Agent sent with a
                // serial header and no hardware header stays Other.
                if (!String.IsNullOrEmpty(hardware))
                {
                    deviceType = hardware;
                }
                else if (!String.IsNullOrEmpty(userAgent))
                {
                    if (userAgent.Contains("Android") && !userAgent.Contains("Windows"))
                    {
                        deviceType = "Android";
                    }
                    else if (userAgent.Contains("Linux") && String.IsNullOrEmpty(playerSerialNo))
                    {
                        deviceType = "NTB";
                    }

                    // The version is parsed only when no hardware header is sent, but then it is
                    // tried on every User-Agent. It stays null when the regex does not match.
                    var verMatch = AndroidVerRegex.Match(userAgent);
                    if (verMatch.Success && verMatch.Groups.Count > 1)
                    {
                        deviceVersion = verMatch.Groups[1].Value;
                    }
                }

                Log.Debug("Player: {Serial} - Device: {DeviceType}", playerSerialNo, deviceType);

                // A value that is not a flat JSON object of booleans throws here. The catch below
                // then skips storing and saving the DTO for this request.
                Dictionary<string, bool> capabilities = !String.IsNullOrEmpty(capabilitiesStr)
                    ? JsonSerializer.Deserialize<Dictionary<string, bool>>(capabilitiesStr)
                    : null;

                var device = new DeviceDTO
                {
                    Id = playerSerialNo,
                    IpAddress = ipAddress,
                    MacAddress = macAddress,
                    Type = deviceType,
                    Version = deviceVersion,
                    UpTime = uptime,
                    TimeZone = timezone,
                    UserAgent = userAgent,
                    Capabilities = capabilities,
                    Media = playerMedia
                };

                // The DTO is stored before the upsert, so handlers still see it if saving fails.
                context.Items[DeviceContext] = device;

                // Matching uses Contains, so any path holding /device, such as /devices/x, is also
                // not upserted.
                if (!context.Request.Path.Value.Contains("/device") && !context.Request.Path.Value.Contains("/api/version"))
                {
                    await _devicesService.Upsert(device);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error handing media device headers: {Message}", ex.Message);
            }

            // Runs after success or failure alike, so problems with the headers never block the
            // request.
            await _next(context);
        }
    }

    public static class DeviceMiddlewareExtensions
    {
        /// <summary>
        /// Because DevicesService is a constructor parameter of the middleware, ASP.NET Core
        /// resolves it once when the pipeline is built, not once per request.
        /// </summary>
        public static IApplicationBuilder UsePlayerDeviceHandler(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<PlayerDeviceMiddleware>();
        }
    }
}
