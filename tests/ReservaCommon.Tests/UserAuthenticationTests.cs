/*
 * Checks UserAuthentication's two failure reports. With the Simple method aimed at a loopback port
 * where nothing listens, Authenticate throws AuthServerUnvailableException. With a default
 * configuration that names no method, it throws NoAuthenticatorConfiguredException.
 */
using System.Net;
using System.Net.Sockets;
using Belrofen.Model.Configuration;
using Belrofen.UserAuth;

namespace ReservaCommon.Tests
{
    public class UserAuthenticationTests
    {
        [Fact]
        public void UnreachableDirectoryIsReportedAsServerUnavailable()
        {
            // A port that was free a moment ago: nothing answers there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopped before use, so connections to the port are refused instead of accepted.
            listener.Stop();
            var authentication = new UserAuthentication(new UserAuthConfiguration
            {
                UserAuthenticationMethod = AuthenticationMethod.Simple,
                Config = new LdapConfig { ServerOrDomain = "127.0.0.1", Port = port }
            });

            Assert.Throws<AuthServerUnvailableException>(() => authentication.Authenticate("ann@example.com", "secret"));
        }

        [Fact]
        public void WithoutAMethodNothingIsAuthenticated()
        {
            // A default configuration leaves the authentication method at its default value.
            var authentication = new UserAuthentication(new UserAuthConfiguration());

            Assert.Throws<NoAuthenticatorConfiguredException>(() => authentication.Authenticate("ann@example.com", "secret"));
        }
    }
}
