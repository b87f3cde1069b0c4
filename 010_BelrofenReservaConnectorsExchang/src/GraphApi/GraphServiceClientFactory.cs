using System;
using Azure.Identity;
using Microsoft.Graph;
using Microsoft.Graph.Authentication;

namespace Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi
{
    /// <summary>
    /// Builds the Graph client of a connection: app credentials signed in at the authority of its
    /// cloud instance, calls sent to that cloud's Graph endpoint.
    /// </summary>
    public static class GraphServiceClientFactory
    {
        /// <summary>
        /// When set, used in place of every cloud instance's sign-in authority; a run points it at
        /// another server with the environment variable GRAPH_AUTHORITY_HOST.
        /// </summary>
        public static Uri AuthorityHost { get; set; } = FromEnvironment("GRAPH_AUTHORITY_HOST");

        /// <summary>
        /// When set, used in place of every cloud instance's Graph endpoint (environment variable
        /// GRAPH_ENDPOINT).
        /// </summary>
        public static Uri GraphEndpoint { get; set; } = FromEnvironment("GRAPH_ENDPOINT");

        private static Uri FromEnvironment(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : new Uri(value);
        }

        /// <summary>
        /// Sign-in authority and Graph endpoint of a cloud instance.
        /// </summary>
        public static (Uri Authority, Uri Graph) GetEndpoints(CloudInstance cloudInstance)
        {
            return cloudInstance switch
            {
                CloudInstance.China => (AzureAuthorityHosts.AzureChina, new Uri("https://microsoftgraph.chinacloudapi.cn/")),
                CloudInstance.Germany => (new Uri("https://login.microsoftonline.de/"), new Uri("https://graph.microsoft.de/")),
                CloudInstance.US_GOV => (AzureAuthorityHosts.AzureGovernment, new Uri("https://graph.microsoft.us/")),
                CloudInstance.US_GOV_DOD => (AzureAuthorityHosts.AzureGovernment, new Uri("https://dod-graph.microsoft.us/")),
                _ => (AzureAuthorityHosts.AzurePublicCloud, new Uri("https://graph.microsoft.com/"))
            };
        }

        public static GraphServiceClient GetClient(AppCredentials credentials, CloudInstance cloudInstance)
        {
            var (authority, graph) = GetEndpoints(cloudInstance);
            graph = GraphEndpoint ?? graph;
            var credential = new ClientSecretCredential(credentials.TenantId, credentials.AppId, credentials.ClientSecret,
                new ClientSecretCredentialOptions
                {
                    AuthorityHost = AuthorityHost ?? authority,
                    // Instance discovery asks the public cloud about an authority it does not know.
                    DisableInstanceDiscovery = AuthorityHost != null
                });
            // The token is sent only to the Graph host, for the app's permissions on that endpoint.
            var authProvider = new AzureIdentityAuthenticationProvider(credential, new[] { graph.Host }, null, true, new Uri(graph, ".default").ToString());
            return new GraphServiceClient(authProvider, new Uri(graph, "v1.0").ToString());
        }
    }
}
