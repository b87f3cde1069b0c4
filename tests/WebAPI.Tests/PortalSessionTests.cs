using System.Net;
using PortalStandIn;

// Each WebApiHost sets the process-wide APP_DATA_PATH and start-up statics, so hosts must not start side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebAPI.Tests
{
    /// <summary>
    /// The web API with tpsAuth:validateUrl set to the portal stand-in: requests carrying the portal session cookie.
    /// </summary>
    public class PortalSessionTests
    {
        [Fact]
        public async Task PortalSession_GivesRolesOfItsPermissions()
        {
            await using var portal = await StandInServer.StartAsync(new[]
            {
                new PortalSession { Id = "admin-session", UserId = "admin", Name = "Portal Admin", Email = "admin@example.com", Permissions = { "reserva.access", "reserva.admin" } },
                new PortalSession { Id = "user-session", UserId = "jsmith", Name = "J Smith", Email = "jsmith@example.com", Permissions = { "reserva.access" } },
            });
            using var host = new WebApiHost(new() { ["tpsAuth:validateUrl"] = portal.ValidateUrl });

            async Task<HttpStatusCode> Users(string session)
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "/api/manager/users");
                request.Headers.Add("Cookie", "PHPSESSID=" + session);
                return (await host.Http.SendAsync(request)).StatusCode;
            }

            Assert.Equal(HttpStatusCode.OK, await Users("admin-session"));
            Assert.Equal(HttpStatusCode.Forbidden, await Users("user-session"));
            Assert.Equal(HttpStatusCode.Unauthorized, await Users("unknown-session"));
        }
    }
}
