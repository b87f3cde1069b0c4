/*
 * Authenticates API requests from the Basic Authorization header and picks one of two schemes per
 * request. Requests to the updates, registration and version paths get no result, so the handler
 * neither accepts nor rejects them. Otherwise the header is Base64-decoded into a name and a
 * secret. If x-player-capabilities declares deviceAuth true, the name must equal the
 * x-player-serial-number header and the secret is checked through the device record and
 * CredentialsService. If not, the pair is checked as a legacy username and password. Success
 * yields a ticket carrying either the serial number or the legacy ID and name as claims.
 */
using System;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Net.Http.Headers;
using Belrofen.Common.Web;
using Belrofen.Reserva.MediaAPI.Services;
using Serilog;

namespace Belrofen.Reserva.MediaAPI.Middleware
{
    public class BasicAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        /// <summary>
        /// Both services come from dependency injection through the constructor.
        /// </summary>
        private DevicesService _devicesService { get; set; }
        private CredentialsService _credentialService { get; set; }

        public BasicAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock, DevicesService devicesService, CredentialsService credentialService) :
            base(options, logger, encoder, clock)
        {
            _devicesService = devicesService;
            _credentialService = credentialService;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // Paths match by case-sensitive Contains. Any path holding one of these fragments
            // anywhere skips authentication, but /Updates does not.
            if (Request.Path.Value.Contains("/updates"))
            {
                return AuthenticateResult.NoResult();
            }
            else if (Request.Path.Value.Contains("/device/register"))
            {
                return AuthenticateResult.NoResult(); // allow device/register end-point without authentication
            } else if (Request.Path.Value.Contains("/api/version"))
            {
                return AuthenticateResult.NoResult(); // allow /api/version, used for swaggerUI without authentication
            }

            if (!Request.Headers.ContainsKey("Authorization"))
            {
                return AuthenticateResult.Fail("Missing Authorization Header");
            }

            // TryParse splits a value such as "Basic abc=" into scheme and parameter. A header
            // with no parameter, such as just "Basic", fails the next check.
            if (!AuthenticationHeaderValue.TryParse(Request.Headers["Authorization"], out var authHeader))
            {
                return AuthenticateResult.Fail("Invalid Authorization Header");
            }
            if (String.IsNullOrEmpty(authHeader.Parameter))
            {
                return AuthenticateResult.Fail("Missing Authorization Header value");
            }

            byte[] credentialBytes;
            try
            {
                // A parameter that is not valid Base64 throws FormatException and is reported as
                // an invalid header.
                credentialBytes = Convert.FromBase64String(authHeader.Parameter);
            }
            catch (FormatException)
            {
                return AuthenticateResult.Fail("Invalid Authorization Header");
            }
            var credentials = Encoding.UTF8.GetString(credentialBytes);
            // Splitting at the first colon only keeps any later colons inside the secret. For
            // example "SN1:a:b" gives the name SN1 and the secret a:b, while text with no colon
            // yields one part and fails.
            var credentialParts = credentials.Split(new[] { ':' }, 2);
            if (credentialParts.Length != 2)
            {
                return AuthenticateResult.Fail("Invalid Authorization Header");
            }

            // The device branch runs only when the capabilities header parses with deviceAuth
            // true; otherwise the legacy branch runs. A FormatException below, such as a secret
            // that is not Base64, is logged and fails. Any other exception, including one from
            // SupportsDeviceAuth, is logged and fails in the same way.
            try
            {
                // default device authentication
                if (this.SupportsDeviceAuth())
                {
                    var mediaSN = WebUtils.GetFirstHeaderValue(Request, "x-player-serial-number");
                    // In device mode the secret must itself be Base64. Decoding it gives the
                    // string compared with the stored MAC address.
                    var base64MacBytes = Convert.FromBase64String(credentialParts[1]);
                    var base64MacStr = Encoding.UTF8.GetString(base64MacBytes);

                    var userName = credentialParts[0].Trim();
                    // It is this trimmed but undecoded secret that goes to HashVerifyCredentials.
                    var hashMac = credentialParts[1].Trim();

                    // A missing serial header gives null, which never equals the trimmed name, so
                    // such requests fail here.
                    if (userName != mediaSN)
                    {
                        return AuthenticateResult.Fail("Invalid Authentication");
                    }

                    // The device must already be stored with a MAC address.
                    var device = await _devicesService.GetDevice(mediaSN);
                    if (device == null || device.MacAddress == null)
                    {
                        return AuthenticateResult.Fail("Device " + mediaSN + " not registered.");
                    }

                    // A matching decoded MAC only matters on /device/status. There it returns no
                    // result instead of a ticket, so the request carries no identity. On other
                    // paths the hash check below still decides.
                    if (device.MacAddress == base64MacStr)
                    {
                        if (Request.Path.Value.Contains("/device/status"))
                        {
                            return AuthenticateResult.NoResult(); // a matching mac address is enough for /device/status
                        }
                    }

                    // The hash check verifies the raw secret for this serial number. On success
                    // the ticket's only claim is the serial number.
                    if (this._credentialService.HashVerifyCredentials(mediaSN, hashMac))
                    {
                        var claims = new[] {
                            new Claim(ClaimTypes.SerialNumber, mediaSN),
                        };
                        var identity = new ClaimsIdentity(claims, Scheme.Name);
                        var principal = new ClaimsPrincipal(identity);
                        var ticket = new AuthenticationTicket(principal, Scheme.Name);

                        // Task.FromResult wraps a result that is already known, so the await
                        // completes at once.
                        return await Task.FromResult(AuthenticateResult.Success(ticket));
                    }
                    else
                    {
                        return AuthenticateResult.Fail("Invalid Serial Number");
                    }
                }
                else
                {
                    // support older credential based device login
                    string username = credentialParts[0].Trim();
                    // Both parts are trimmed, so " admin : pw " is checked as admin and pw. An
                    // empty part fails before the service is called.
                    string password = credentialParts[1].Trim();

                    if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
                    {
                        return AuthenticateResult.Fail("Invalid Username or Password");
                    }

                    // A non-null result means the pair matched, and its Id and Username become the
                    // identity claims.
                    var legacyCredentials = this._credentialService.VerifyMediaLegacyCredentials(username, password);
                    if (legacyCredentials != null)
                    {
                        var claims = new[] {
                            new Claim(ClaimTypes.NameIdentifier, legacyCredentials.Id),
                            new Claim(ClaimTypes.Name, legacyCredentials.Username),
                        };
                        var identity = new ClaimsIdentity(claims, Scheme.Name);
                        var principal = new ClaimsPrincipal(identity);
                        var ticket = new AuthenticationTicket(principal, Scheme.Name);

                        return await Task.FromResult(AuthenticateResult.Success(ticket));
                    }
                    else
                    {
                        return AuthenticateResult.Fail("Invalid Username or Password");
                    }
                }
            }
            catch (FormatException ex)
            {
                Log.Error(ex, "Invalid Authorization Header");
                return AuthenticateResult.Fail("Invalid Authorization Header");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Invalid Authorization");
                return AuthenticateResult.Fail("Invalid Authorization");
            }
        }

        /// <summary>
        /// Returns true only when x-player-capabilities parses as JSON with a deviceAuth property
        /// holding true. Invalid JSON is logged at debug level and gives false. If deviceAuth is
        /// not a boolean, or the root is not an object, InvalidOperationException propagates
        /// instead. The caller's general catch then turns it into a failed result.
        /// </summary>
        private bool SupportsDeviceAuth()
        {
            if (Request.Headers.ContainsKey("x-player-capabilities"))
            {
                var capabilitiesStr = WebUtils.GetFirstHeaderValue(Request, "x-player-capabilities");
                try
                {
                    var docs = JsonDocument.Parse(capabilitiesStr);
                    if (docs.RootElement.TryGetProperty("deviceAuth", out var deviceAuthObj))
                    {
                        return deviceAuthObj.GetBoolean();
                    }
                }
                catch (JsonException ex)
                {
                    Log.Debug(ex, "Could not parse Capabilities Header");
                }
            }

            return false;
        }
    }
}
