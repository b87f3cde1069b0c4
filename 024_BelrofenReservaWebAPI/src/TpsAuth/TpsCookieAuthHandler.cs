/*
 * Authenticates requests that carry the session cookie but no Authorization header, by having
 * TpsCookieAuthService validate the session and turning the returned identity headers into claims,
 * with permission scopes mapped to roles. A successful sign-in also writes a JSON "user" cookie
 * describing the identity if the request lacks one; a failed one deletes that cookie. The handler
 * does nothing when the service has no configuration.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Belrofen.Model.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using static Belrofen.Reserva.WebAPI.TpsAuth.TpsAuthDefinitions;

namespace Belrofen.Reserva.WebAPI.TpsAuth
{
    /// <summary>
    /// Authentication scheme options for TpsCookie authentication
    /// </summary>
    class TpsCookieAuthOptions : AuthenticationSchemeOptions
    {
    }

    class TpsCookieAuthHandler : AuthenticationHandler<TpsCookieAuthOptions>
    {
        readonly TpsCookieAuthService _authService;

        public TpsCookieAuthHandler(IOptionsMonitor<TpsCookieAuthOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock,
            TpsCookieAuthService service) : base(options, logger, encoder, clock)
        {
            _authService = service;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            try
            {
                // NoResult lets other schemes handle the request instead of failing it.
                if (!_authService.Enabled)
                {
                    return AuthenticateResult.NoResult();
                }
                // A request with an Authorization header is left to other schemes even if the
                // cookie is present.
                if (Request.Cookies.ContainsKey(SessionCookie) && !Request.Headers.ContainsKey("Authorization"))
                {
                    var sessionId = Request.Cookies[SessionCookie];
                    var properties = await _authService.AuthenticateSession(sessionId);
                    // The service returns an empty dictionary for a rejected session, and the
                    // stale user cookie is removed along with the failure.
                    if (properties.Count == 0)
                    {
                        DeleteSessionUser();
                        return AuthenticateResult.Fail("Invalid session ID");
                    }
                    // Each header value becomes its own claim. Example: a permissions header
                    // holding reserva.access and reserva.analytics yields the roles user and
                    // analytics.user; unknown headers or scopes map to null and are dropped by the
                    // Where below.
                    var claims = properties.SelectMany(r => r.Value.Select(v => new { r.Key, v }))
                        .Select(h => {
                            switch (h.Key)
                            {
                                case AuthUserIdHeader:
                                    // Identity values are URL-decoded here; permission values are
                                    // compared as they stand.
                                    return new Claim("id", HttpUtility.UrlDecode(h.v));
                                case AuthUserNameHeader:
                                    return new Claim("name", HttpUtility.UrlDecode(h.v));
                                case AuthUserEmailHeader:
                                    return new Claim("email", HttpUtility.UrlDecode(h.v));
                                case AuthUserLocaleHeader:
                                    return new Claim("locale", HttpUtility.UrlDecode(h.v));
                                case AuthUserPermissionsHeader:
                                    // X- permissons
                                    switch (h.v)
                                    {
                                        case AuthUserScope:
                                            return new Claim("role", "user");
                                        case AuthAdminScope:
                                            return new Claim("role", "manager.admin");
                                        case AuthAnalyticsScope:
                                            return new Claim("role", "analytics.user");
                                    }
                                    break;
                            }
                            return null;
                        }).Where(c => c != null).ToArray();
                    // Naming the name and role claim types lets Identity.Name and IsInRole read
                    // them.
                    var identity = new ClaimsIdentity(claims, Scheme.Name, "name", "role");
                    var principal = new ClaimsPrincipal(identity);
                    var ticket = new AuthenticationTicket(principal, Scheme.Name);
                    SetSessionUser(identity);
                    return AuthenticateResult.Success(ticket);
                }
                else
                {
                    return AuthenticateResult.NoResult();
                }
            }
            catch (Exception ex)
            {
                // Any error, including a failed validation call, clears the user cookie and fails
                // with the exception message.
                DeleteSessionUser();
                return AuthenticateResult.Fail(ex.Message);
            }
        }

        void SetSessionUser(ClaimsIdentity identity)
        {
            // An existing user cookie is never replaced, so its contents stay as first written
            // until a failure deletes it.
            if (!Request.Cookies.ContainsKey(UserCookie))
            {
                var user = identity.Claims
                    .Where(p => p.Type != "role")
                    .Select(prop =>
                    {
                        switch (prop.Type)
                        {
                            case "id":
                                // The id claim is stored under username and other non-role claims
                                // keep their type as the key; a repeated type makes ToDictionary
                                // throw, which ends in the failure path above.
                                return new KeyValuePair<string, object>("username", prop.Value);
                            default:
                                return new KeyValuePair<string, object>(prop.Type, prop.Value);
                        }
                    }).ToDictionary(i => i.Key, i => i.Value);
                var roles = identity.Claims.Where(p => p.Type == "role");
                if (roles.Any())
                {
                    // Roles are added only when present, and appear as an array in the serialised
                    // JSON.
                    user.Add("roles", roles.Select(i => i.Value));
                }
                Response.Cookies.Append(UserCookie, JsonSerializer.Serialize(user));
            }
        }

        void DeleteSessionUser()
        {
            if (Request.Cookies.ContainsKey(UserCookie))
            {
                Response.Cookies.Delete(UserCookie);
            }
        }
    }
}
