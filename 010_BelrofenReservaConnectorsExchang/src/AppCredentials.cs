/*
 * Groups an application ID, tenant ID and client secret as three settable strings.
 */
namespace Belrofen.Reserva.Connectors.ExchangeGraph
{
    public class AppCredentials
    {
        public string AppId { get; set; }
        public string TenantId { get; set; }
        public string ClientSecret { get; set; }
    }
}
