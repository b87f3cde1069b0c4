/*
 * Supplies the in-memory IdentityServer4 configuration from the names and scopes in Definitions:
 * identity resources including a custom "roles" resource, one API resource, one client and three
 * test users. Each property is expression-bodied, so every read builds a new collection. The API's
 * scopes and the client's allowed scopes both derive from Definitions.ApiScopes, so a scope added
 * there reaches both.
 */
using IdentityServer4.Models;
using IdentityServer4.Test;

using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.IdentityServer
{
    static class Config
    {
        /// <summary>
        /// Resources to access identity information about a user
        /// </summary>
        public static IEnumerable<IdentityResource> Ids =>
            new List<IdentityResource>
            {
                new IdentityResources.OpenId(),
                new IdentityResources.Profile(),
                new IdentityResource("roles", new [] { "role" })
            };

        /// <summary>
        /// APIs a client can access
        /// </summary>
        public static IEnumerable<ApiResource> Apis =>
            new ApiResource[]
            {
                new ApiResource(Definitions.Api, "API")
                {
                    // The secret is registered as its SHA-256 hash, which is how IdentityServer
                    // compares secrets. Each Definitions scope becomes an IdentityServer4 Scope
                    // with the same name and display name. Listing "role" in UserClaims puts the
                    // user's role claims into tokens issued for this API.
                    ApiSecrets = { new Secret(Definitions.ApiSecret.Sha256()) },
                    Scopes = Definitions.ApiScopes.Select(s => new IdentityServer4.Models.Scope(s.Name, s.DisplayName)).ToList(),
                    UserClaims = { "role" }
                 }
            };

        /// <summary>
        /// Defines clients allowed to access this API
        /// </summary>
        public static IEnumerable<Client> Clients =>
            new List<Client>
            {
                new Client
                {
                    // Reference access tokens are opaque handles that the API resolves through
                    // introspection, authenticating with the API secret above. Refresh lifetimes
                    // are in seconds: 30 × 1440 × 60 = 2,592,000 (30 days) absolute and 15 × 1440
                    // × 60 = 1,296,000 (15 days) sliding. Each use of a one-time refresh token
                    // issues a new one and pushes expiry out by up to 15 days, but never past 30
                    // days from the first grant.
                    ClientId = Definitions.ClientId,
                    ClientSecrets = { new Secret(Definitions.ClientSecret.Sha256()) },
                    AccessTokenType = AccessTokenType.Reference,

                    AllowedGrantTypes = GrantTypes.ResourceOwnerPasswordAndClientCredentials,
                    AllowedScopes = Definitions.ClientScopeNames,

                    // setting ClientClaimsPrefix to empty string will pass 
                    // claims sent by client through without prefixing by "client_" 
                    ClientClaimsPrefix = "",

                    // ** offline_access allows refresh token to extend expiry
                    AllowOfflineAccess = true,

                    // SlidingRefreshTokenLifetime throws error if this is less than 1 day (86400 secs)
                    AbsoluteRefreshTokenLifetime = 30 * 1440 * 60,
                    SlidingRefreshTokenLifetime = 15 * 1440 * 60,

                    RefreshTokenUsage = TokenUsage.OneTimeOnly,
                    RefreshTokenExpiration = TokenExpiration.Sliding,

                    UpdateAccessTokenClaimsOnRefresh = true
                }
            };

        // Test Users

        public static IEnumerable<TestUser> TestUsers =>
            new List<TestUser>
            {
                new TestUser
                {
                    // The three users share the default password and differ only by role claims:
                    // subject 1 holds user and analytics.user, subject 2 only user, and subject 3
                    // adds manager.admin. Repeating the "role" claim type gives a user several
                    // roles.
                    SubjectId = "1",
                    Username = Definitions.DefaultAnalyticsUser,
                    Password = Definitions.DefaultPassword,

                    Claims =
                    {
                        new System.Security.Claims.Claim("role", Definitions.Roles.User),
                        new System.Security.Claims.Claim("role", Definitions.Roles.AnalyticsUser)
                    }
                },
                new TestUser
                {
                    SubjectId = "2",
                    Username = "noaccess",
                    Password = Definitions.DefaultPassword,

                    Claims =
                    {
                        new System.Security.Claims.Claim("role", Definitions.Roles.User)
                    }
                },
                new TestUser
                {
                    SubjectId = "3",
                    Username = Definitions.DefaultAdminUser,
                    Password = Definitions.DefaultPassword,

                    Claims =
                    {
                        new System.Security.Claims.Claim("role", Definitions.Roles.User),
                        new System.Security.Claims.Claim("role", Definitions.Roles.ManagerAdmin),
                        new System.Security.Claims.Claim("role", Definitions.Roles.AnalyticsUser)
                    }
                }
            };
    }
}
