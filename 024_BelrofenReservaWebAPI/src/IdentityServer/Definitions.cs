using IdentityServer4.Models;

using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.IdentityServer
{
    /// <summary>
    /// Defines names used by client, web API and Identity Server
    /// </summary>
    static class Definitions
    {
        /// <summary>
        /// Roles are matched by exact string equality against lists held on stored credentials.
        /// Renaming a value here stops existing users matching it.
        /// </summary>
        public static class Roles
        {
            public const string User = "user";
            public const string AnalyticsUser = "analytics.user";
            public const string ManagerUser = "manager.user";
            public const string ManagerAdmin = "manager.admin";
            public const string EndpointUser = "endpoint.user";

            /// <summary>
            /// Any one of the four login roles is enough. For example, ["analytics.user"] gives
            /// true, while ["endpoint.user"] alone gives false.
            /// </summary>
            public static bool IsRcmLoginUser(IList<string> roles)
            {
                // The guard exists for null. An empty list would also fail every Contains below.
                if (roles == null || roles.Count == 0)
                {
                    return false;
                }

                // ManagerUser counts as a login role even though no test user holds it.
                return roles.Contains(User) || roles.Contains(AnalyticsUser) || roles.Contains(ManagerUser) || roles.Contains(ManagerAdmin);
            }

            /// <summary>
            /// This is true whenever endpoint.user is present, even alongside login roles. Callers
            /// that need an endpoint-only user must also check the count.
            /// </summary>
            public static bool IsRoomSignUser(IList<string> roles) 
            { 
                if (roles == null || roles.Count == 0)
                {
                    return false;
                }

                return roles.Contains(EndpointUser);
            }
        }

        /// <summary>
        /// This is a name and display-name pair that Config.Apis turns into IdentityServer4 scopes.
        /// </summary>
        public class Scope
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
        }

        /// <summary>
        /// Allows for grouping scopes for better management. Please ensure these are in sync with ApiScopes
        /// </summary>
        public static class Policies
        {
            /// <summary>
            /// These values must equal the scope names in ApiScopes. ApiScopeMappings builds a
            /// dictionary keyed by scope name and throws on a duplicate, so names must stay unique.
            /// Api duplicates Definitions.Api.
            /// </summary>
            public const string AnalyticsRead = "analytics.read";
            public const string ManagerRead = "manager.read";
            public const string ManagerReadWrite = "manager.readwrite";
            public const string ApiUser = "api.user";
            public const string Api = "api";
        }

        /// <summary>
        /// Name of the API as used throughout solution
        /// </summary>
        public const string Api = "api";

        /// <summary>
        /// The API secret need only be unique between different security tokens.
        /// </summary>
        public const string ApiSecret = "webapi-secret";

        /// Client ID unique per customer. Web-API to check this is present in access tokens.
        public const string ClientId = "webclient";

        /// <summary>
        /// Matching password for client ID
        /// </summary>
        public const string ClientSecret = "webclient-secret";

        /// <summary>
        /// Description of each scope available
        /// </summary>
        /// <remarks>
        /// Grant rights to different roles of user. Again if roles specified the API will enforce these rights. 
        /// Platform will not enforce these.
        /// </remarks>
        public static readonly IList<Scope> ApiScopes = new List<Scope>
        {
            new Scope { Name = Api, DisplayName = "Basic API access without user" },
            new Scope { Name = Policies.ApiUser, DisplayName = "Basic API authenticated access" },
            new Scope { Name = Policies.AnalyticsRead, DisplayName = "Read only access to Analytics API" },
            new Scope { Name = Policies.ManagerRead, DisplayName = "Read only access to Connection Manager API" },
            new Scope { Name = Policies.ManagerReadWrite, DisplayName = "Read-write access to Connection Manager API" }
        };

        /// <summary>
        /// Convert API scopes list to a simple array of scope names
        /// </summary>
        public static string[] ApiScopeNames => ApiScopes.Select(s => s.Name).ToArray();

        /// <summary>
        /// List of all scopes we want a client to request when accessing tokens
        /// </summary>
        public static string[] ClientScopeNames => new[] { "openid", "profile", "role" }.Concat(ApiScopeNames).ToArray();

        /// <summary>
        /// Expose a static version of this lookup for APIs where we need to know scope description, 
        /// but not have to configure DI to inject Identity Server specific service into those controllers.
        /// </summary>
        public static IDictionary<string, string> ApiScopeMappings => ApiScopes.Select(s => new { Name = s.Name, DisplayName = s.DisplayName })
                .ToDictionary(s => s.Name, s => s.DisplayName);

        /// <summary>
        /// Username for default user when creating Reserva Postgres DB. Has rights to view Analytics and Connection Manager APIs.
        /// </summary>
        public const string DefaultAnalyticsUser = "reserva";

        /// <summary>
        /// Username for admin user for control of Connection Manager (a user would not normally use this user; a break-glass user)
        /// </summary>
        public const string DefaultAdminUser = "remote";

        /// <summary>
        /// Default password to initialise users
        /// </summary>
        /// <remarks>
        /// Refer: https://stackoverflow.com/a/24014596/782709, a 4 character password of same characters will have entropy of 0.
        /// </remarks>
        public const string DefaultPassword = "9999";
    }
}
