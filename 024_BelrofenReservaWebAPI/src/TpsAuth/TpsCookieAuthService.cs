/*
 * Validates a session ID by forwarding it as the session cookie to the configured validation URL
 * and collecting the identity headers of a successful response. Results are cached per session for
 * ten minutes, so repeated requests skip the HTTP call, while rejections are evicted at once. The
 * permissions header is reduced to the names of granted scopes before it is returned. A debug
 * switch answers a fixed test session ID with canned values.
 */
using LazyCache;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Belrofen.Model.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Belrofen.Reserva.WebAPI.TpsAuth
{
    class TpsCookieAuthService
    {
        readonly TpsAuthConfig _authConfig;
        readonly HttpClient _httpClient;
        readonly IAppCache _cache;
        const int CacheExpireMinutes = 10;

        public TpsCookieAuthService(IOptions<TpsAuthConfig> authConfig, HttpClient httpClient, IAppCache cache)
        {
            // Without configuration nothing is stored and Enabled reports false; the handler
            // checks Enabled before calling AuthenticateSession.
            if (authConfig is not null)
            {
                _authConfig = authConfig.Value;
                _httpClient = httpClient;
                _cache = cache;
            }
        }

        public bool Enabled => _authConfig != null;

        public async Task<Dictionary<string, IEnumerable<string>>> AuthenticateSession(string sessionId, CancellationToken cancellationToken = default)
        {
            Dictionary<string, IEnumerable<string>> result = null;
            // The canned result bypasses both the cache and the HTTP call.
            if (_authConfig.DebugTest && sessionId == "TEST_VALID")
            {
                result = new Dictionary<string, IEnumerable<string>>(new List<KeyValuePair<string, IEnumerable<string>>> {
                    new KeyValuePair<string, IEnumerable<string>>("X-Authenticated-User-Id", new List<string>{ "TEST_VALID_ID" }),
                    new KeyValuePair<string, IEnumerable<string>>("X-Authenticated-User-Name", new List<string>{ "TEST_VALID_NAME" }),
                    new KeyValuePair<string, IEnumerable<string>>("X-Authenticated-User-Email", new List<string>{ "TEST_VALID_EMAL" }),
                    new KeyValuePair<string, IEnumerable<string>>("X-Authenticated-User-Locale", new List<string>{ "en-GB" }),
                    new KeyValuePair<string, IEnumerable<string>>("X-Authenticated-User-Permissions", new List<string>{ "reserva.access","reserva.admin","reserva.analytics" })
                });
            }
            else
            {
                // The expiry is absolute: an accepted session is not rechecked for ten minutes
                // after it is first cached, even if it ends sooner upstream.
                var cacheExpiresAt = DateTimeOffset.Now.AddMinutes(CacheExpireMinutes);
                var key = "tpscookie-" + sessionId;
                result = await _cache.GetOrAddAsync(key, async () =>
                {
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, _authConfig.ValidateUrl);
                    httpRequestMessage.Headers.Add("Cookie", $"{TpsAuthDefinitions.SessionCookie}={sessionId}");
                    var response = await _httpClient.SendAsync(httpRequestMessage, cancellationToken);
                    Log.Debug("Authenticate TPS session - {Valid}", response.IsSuccessStatusCode);
                    if (response.IsSuccessStatusCode)
                    {
                        var permissionHeader = response.Headers.Where(h => h.Key == TpsAuthDefinitions.AuthUserPermissionsHeader).FirstOrDefault().Value?.FirstOrDefault();
                        if (string.IsNullOrEmpty(permissionHeader))
                        {
                            throw new ArgumentException($"{TpsAuthDefinitions.AuthUserPermissionsHeader} header is empty, null or missing");
                        }
                        // The header holds URL-encoded JSON; EnumerateObject needs an object root
                        // and GetString needs string or null values, and anything else throws up
                        // to the handler.
                        var completePermissions = JsonDocument.Parse(HttpUtility.UrlDecode(permissionHeader));
                        // Keeps names containing reserva, in any case, whose value is "true" in
                        // any case. Example:
                        // {"reserva.access":"TRUE","reserva.admin":"false","hub":"true"} gives
                        // only reserva.access.
                        var scope = completePermissions.RootElement.EnumerateObject()
                            .Where(prop => prop.Name.Contains("reserva", StringComparison.InvariantCultureIgnoreCase) && prop.Value.GetString()?.ToLower() == "true")
                            .Select(prop => prop.Name);
                        // Only headers whose name contains the X-Authenticated-User- prefix are
                        // returned, with the permissions header's values swapped for the filtered
                        // scope names.
                        return response.Headers.Where(H => H.Key.Contains(TpsAuthDefinitions.AuthUserPrefix)).Select(h =>
                        {
                            if (h.Key == TpsAuthDefinitions.AuthUserPermissionsHeader)
                            {
                                // Amend to only valid scope(s)
                                return new KeyValuePair<string, IEnumerable<string>>(h.Key, scope);
                            }
                            return h;
                        }).ToDictionary(h => h.Key, h => h.Value);
                    }
                    // A non-success status gives an empty dictionary, which the handler treats as
                    // an invalid session.
                    return new Dictionary<string, IEnumerable<string>>();
                }, cacheExpiresAt);
                if (result.Count == 0)
                {
                    // Removing the empty entry keeps a rejected session out of the cache, so the
                    // next request asks the endpoint again.
                    _cache.Remove(key);
                }
            }
            return result;
        }
    }
}
