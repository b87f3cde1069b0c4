// Stand-in for IdentityServer4.AccessTokenValidation (not served): AddIdentityServerAuthentication with the options the
// web API sets, handed on to IdentityModel.AspNetCore.OAuth2Introspection. The web API's client issues reference tokens
// only, so every bearer token is checked at the token server's own introspection endpoint.
using IdentityModel.AspNetCore.OAuth2Introspection;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace IdentityServer4.AccessTokenValidation
{
    public class IdentityServerAuthenticationOptions
    {
        /// <summary>Base address of the token server; discovery finds the introspection endpoint there.</summary>
        public string Authority { get; set; }

        /// <summary>The API resource name, used as the introspection client id.</summary>
        public string ApiName { get; set; }

        /// <summary>The API resource secret, used as the introspection client secret.</summary>
        public string ApiSecret { get; set; }

        public bool EnableCaching { get; set; }

        public TimeSpan CacheDuration { get; set; } = TimeSpan.FromMinutes(5);

        public bool RequireHttpsMetadata { get; set; } = true;
    }

    public static class IdentityServerAuthenticationExtensions
    {
        public const string AuthenticationScheme = "Bearer";

        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, Action<IdentityServerAuthenticationOptions> configureOptions)
        {
            // The caller's options run when the scheme's options are first built (first request), not here.
            return builder.AddOAuth2Introspection(AuthenticationScheme, introspection =>
            {
                var options = new IdentityServerAuthenticationOptions();
                configureOptions?.Invoke(options);

                introspection.Authority = options.Authority;
                introspection.ClientId = options.ApiName;
                introspection.ClientSecret = options.ApiSecret;
                introspection.EnableCaching = options.EnableCaching;
                introspection.CacheDuration = options.CacheDuration;
                introspection.DiscoveryPolicy.RequireHttps = options.RequireHttpsMetadata;
                introspection.NameClaimType = "name";
                introspection.RoleClaimType = "role";
            });
        }
    }
}
