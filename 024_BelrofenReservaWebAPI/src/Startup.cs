/*
 * Configures the ASP.NET Core host for the web API. The constructor reads the URL path base and
 * writes a system info file. ConfigureServices registers caching, singleton services, an embedded
 * IdentityServer, bearer and optional cookie authentication, role-based policies, Swagger, MVC,
 * CORS and SignalR. Configure then builds the request pipeline in a fixed order. The runtime calls
 * ConfigureServices before Configure, and PathBase from the constructor is used by both.
 * GetIdServerBaseUrl derives the token authority from the first "urls" entry and caches it in
 * _idServerBaseUrl, so its first call fixes the value for the process.
 */
using AutoMapper;
using IdentityServer4;
using IdentityServer4.AccessTokenValidation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.WebAPI.IdentityServer;
using Belrofen.Reserva.WebAPI.Services;
using Belrofen.Reserva.WebAPI.TpsAuth;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Belrofen.Reserva.Common;
using System.Net;

namespace Belrofen.Reserva.WebAPI
{
    public class Startup
    {
        static readonly Regex UrlRegex = new Regex(@"^(?<Protocol>\w+):\/\/(?<Domain>[\w+.@*]+|\[[\w:]*\]):?(?<Port>.+)?$", RegexOptions.Compiled);

        /// <summary>
        /// Holds the result of GetIdServerBaseUrl; it stays null until the first call.
        /// </summary>
        string _idServerBaseUrl;

        IConfiguration Configuration { get; set; }

        IWebHostEnvironment Environment { get; set; }

        /// <summary>
        /// Never null: a missing setting becomes an empty string, so the concatenations below yield
        /// root-relative paths such as "/connect/token".
        /// </summary>
        string PathBase { get; set; }

        public Startup(IWebHostEnvironment environment, IConfiguration configuration)
        {
            Configuration = configuration;
            Environment = environment;

            // Allow apps to be served from url subpath, e.g. https://example.com/reserva
            PathBase = Configuration.GetValue<string>("webApiConfig:pathBase")?.Trim() ?? string.Empty;

            // Path.Combine throws ArgumentNullException if "appDataPath" is absent, so this
            // setting must exist when the host is constructed.
            var appDataPath = Configuration["appDataPath"];
            SystemInfo.GenerateSystemInfoFile(Path.Combine(appDataPath, "sysinfo.json"));
        }

        // For more information on how to configure your application, visit https://go.microsoft.com/fwlink/?LinkID=398940
        public void ConfigureServices(IServiceCollection services)
        {
            // Takes the client address and scheme from X-Forwarded-For and X-Forwarded-Proto; this
            // only takes effect through app.UseForwardedHeaders in Configure.
            services.Configure<ForwardedHeadersOptions>(options =>
            {
                options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto;
            });

            services
                .AddLazyCache()
                .AddConfigs(Configuration)
                .AddDataStores(Configuration)
                .AddResponseCaching()
                .AddResponseCompression();

            // Used by IHttpClientFactory
            services.AddHttpClient<TpsCookieAuthService>();

            // Each singleton is shared by all concurrent requests for the life of the process.
            services.AddSingleton<SupportSnapshotService>();
            services.AddSingleton<NotificationsService>();
            services.AddSingleton<BackupService>();
            services.AddSingleton<MaintenanceService>();
            services.AddSingleton<IUpdateService, UpdateService>();
            services.AddSingleton<ISyncService, SyncService>();
            services.AddSingleton<StatusService>();
            services.AddSingleton<UsersService>();
            services.AddSingleton<DevicesService>();
            services.AddSingleton<RoomFacilitiesService>();
            services.AddSingleton<IConnectionDataService, ConnectionDataService>();
            services.AddSingleton<IApiUserRepository, ApiUserRepository>();
            services.AddSingleton<AnalyticsService>();
            services.AddSingleton<LicenceService>();
            services.AddSingleton<IConnectorFactory, ConnectorFactory>();

            // Started and stopped together with the host.
            services.AddHostedService<AppHostedService>();

            // Clients, API and identity resources are held in memory, so this process both issues
            // tokens and validates them.
            var idSVrBuilder = services.AddIdentityServer()
                .AddInMemoryIdentityResources(IdentityServer.Config.Ids)
                .AddInMemoryApiResources(IdentityServer.Config.Apis)
                .AddInMemoryClients(IdentityServer.Config.Clients)
                .AddProfileService<ProfileService>();

            // Fixed test users are used only when the environment is Development and the flag is
            // also true. Otherwise, password-grant logins are checked by
            // ResourceOwnerPasswordValidator.
            if (Environment.IsDevelopment() && Configuration.GetValue<bool>("webApiConfig:idServerTestUsers"))
            {
                Log.Information("Using test users");
                idSVrBuilder.AddTestUsers(IdentityServer.Config.TestUsers.ToList());
            }
            else
            {
                idSVrBuilder.AddResourceOwnerValidator<Services.ResourceOwnerPasswordValidator>();
            }

            if (Environment.IsDevelopment() || Environment.IsStaging())
            {
                idSVrBuilder.AddDeveloperSigningCredential();
            }
            else
            {
                idSVrBuilder.AddDeveloperSigningCredential();
            }

            // Get<T> returns null when the "tpsAuth" section is missing or empty, so the cookie
            // scheme below is added only when that section has values.
            var tpsAuth = Configuration.GetSection("tpsAuth").Get<TpsAuthConfig>() != null;

            // "Bearer" becomes the default authentication scheme.
            var authBuilder = services.AddAuthentication("Bearer");

            if (tpsAuth)
            {
                // Passing null means the cookie scheme gets no extra option setup here.
                authBuilder.AddScheme<TpsCookieAuthOptions, TpsCookieAuthHandler>("TpsCookie", null);
            }

            // The options delegate runs when the options are first resolved, not at registration,
            // so the URL lookup and its logging happen then.
            authBuilder.AddIdentityServerAuthentication(options =>
            {
                var idServerBaseUrl = GetIdServerBaseUrl();
                Log.Information("ID server base URL: {IdServerBaseUrl}", idServerBaseUrl);

                var proxyAddress = NetUtils.GetDefaultProxy(idServerBaseUrl);
                Log.Information("Introspect client proxy: {Proxy}", proxyAddress != null ? proxyAddress.ToString() : "No proxy");

                options.Authority = idServerBaseUrl;
                options.ApiName = "api";
                options.ApiSecret = Definitions.ApiSecret;
                // Token validation results are cached for 10 minutes, so a token rejected
                // elsewhere can still pass until its entry expires.
                options.EnableCaching = true;
                options.CacheDuration = TimeSpan.FromMinutes(10);

                var urls = GetUrls();
                var hasHttps = urls != null && urls.Any(u => u.StartsWith("https", StringComparison.OrdinalIgnoreCase));

                // Metadata over plain HTTP is allowed when no configured URL is https, or in
                // Development or Staging.
                if (!hasHttps || Environment.IsDevelopment() || Environment.IsStaging())
                {
                    options.RequireHttpsMetadata = false;
                }
            });

            // Session state is stored in this in-process cache, so it is lost on restart and not
            // shared between instances.
            services.AddDistributedMemoryCache();
            services.AddSession(options =>
            {
                options.IdleTimeout = TimeSpan.FromMinutes(10);
            });
            // Every policy accepts the bearer scheme, plus "TpsCookie" when that scheme was
            // registered above.
            services.AddAuthorization(options =>
            {
                var authSchemes = tpsAuth ?
                    new[] { JwtBearerDefaults.AuthenticationScheme, "TpsCookie" } :
                    new[] { JwtBearerDefaults.AuthenticationScheme };

                // Applies to [Authorize] attributes that name no policy.
                options.DefaultPolicy = new AuthorizationPolicyBuilder(authSchemes)
                    .RequireAuthenticatedUser()
                    .Build();

                options.AddPolicy("analytics.read", new AuthorizationPolicyBuilder(authSchemes)
                    .RequireAuthenticatedUser()
                    .RequireClaim("role", "analytics.user")
                    .Build());

                options.AddPolicy("manager.readwrite", new AuthorizationPolicyBuilder(authSchemes)
                    .RequireAuthenticatedUser()
                    .RequireClaim("role", "manager.admin")
                    .Build());

                // RequireClaim with several values passes when the role claim equals any one of
                // them.
                options.AddPolicy("manager.read", new AuthorizationPolicyBuilder(authSchemes)
                    .RequireAuthenticatedUser()
                    .RequireClaim("role", "manager.admin", "manager.user")
                    .Build());

                options.AddPolicy("api.user", new AuthorizationPolicyBuilder(authSchemes)
                    .RequireAuthenticatedUser()
                    .RequireClaim("role", "user")
                    .Build());

                // This policy checks only for a "scope" claim with value "api".
                options.AddPolicy("api", new AuthorizationPolicyBuilder(authSchemes)
                    .RequireClaim("scope", "api")
                    .Build());
            });

            // Register the Swagger generator, defining one or more Swagger documents
            services.AddSwaggerGen(options =>
            {
                // The document names must match the paths given to SwaggerEndpoint in Configure,
                // because the route template puts the document name in the URL.
                options.SwaggerDoc("room-analytics-v1.0", new OpenApiInfo { Title = "Reserva Room Analytics Web API", Description = "Subset of Reserva web API specific to Room Analytics", Version = "1.0" });
                options.SwaggerDoc("connection-manager-v1.0", new OpenApiInfo { Title = "Reserva Connection Manager Web API", Description = "Subset of Reserva web API specific to Connection Manager", Version = "1.0" });

                // The URLs are relative and prefixed with PathBase, so the Swagger UI reaches
                // IdentityServer's discovery and token endpoints when the app is served under a
                // sub-path.
                options.AddSecurityDefinition("oauth2", new OpenApiSecurityScheme
                {
                    Type = SecuritySchemeType.OpenIdConnect,
                    OpenIdConnectUrl = new Uri(PathBase + "/.well-known/openid-configuration", UriKind.Relative),
                    Flows = new OpenApiOAuthFlows
                    {
                        Password = new OpenApiOAuthFlow
                        {
                            TokenUrl = new Uri(PathBase + "/connect/token", UriKind.Relative),
                            Scopes = Belrofen.Reserva.WebAPI.IdentityServer.Definitions.ApiScopeMappings,
                        }
                    }
                });

                // Marks every operation in both documents as needing the oauth2 scheme with the
                // listed scope names.
                options.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {
                        new OpenApiSecurityScheme { Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = "oauth2" } },
                        IdentityServer.Definitions.ApiScopeNames
                    }
                });

                // Set the comments path for the Swagger JSON and UI.
                options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, "Model.xml"));
                options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, "ReservaModel.xml"));
                options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, "Analytics.xml"));
                options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, "WebAPI.xml"));
            });

            services.AddSwaggerGenNewtonsoftSupport();

            // Scans the assembly containing Startup for AutoMapper profiles.
            services.AddAutoMapper(typeof(Startup));

            // NewtonsoftJson to maintain backwards compatibility
            services.AddControllers(options =>
            {
                // Cache profiles are chosen by name on [ResponseCache] attributes. "Default" lets
                // only the client cache for 60 seconds, varied on every query key. VaryByQueryKeys
                // needs the UseResponseCaching middleware, which Configure adds.
                options.CacheProfiles.Add("Default", new CacheProfile
                {
                    Duration = 60,
                    Location = ResponseCacheLocation.Client,
                    VaryByQueryKeys = new string[]{ "*" },
                });

                // Location None with a zero duration sends "no-cache"; "NoStore" below also sends
                // "no-store".
                options.CacheProfiles.Add("NoCache", new CacheProfile
                {
                    Duration = 0,
                    Location = ResponseCacheLocation.None,
                    NoStore = false,
                });

                options.CacheProfiles.Add("NoStore", new CacheProfile
                {
                    Duration = 0,
                    Location = ResponseCacheLocation.None,
                    NoStore = true,
                });
            })
                .AddNewtonsoftJson(options =>
                {
                    // Serializes property names in camelCase and writes indented JSON.
                    options.UseCamelCasing(true);
                    options.SerializerSettings.Formatting = Formatting.Indented;
                });

            services.AddCors(options =>
				{
					options.AddPolicy("AllowLocalhost", (CorsPolicyBuilder builder) =>
					{
						// An origin is accepted only when its host is exactly "localhost", on any
						// scheme or port, and credentials are allowed. The exposed headers let
						// browser scripts read the version header added in Configure and download
						// file names.
						builder
							.SetIsOriginAllowed((string origin) => new Uri(origin).Host == "localhost")
							.AllowAnyHeader()
							.AllowAnyMethod()
							.AllowCredentials()
                            .WithExposedHeaders("x-product-version", "Content-Disposition");
					});
				});

            // Provides the hub mapped at "/updates".
            services.AddSignalR();
            services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(options =>
            {
                // 1024 * 1024 * 1024 = 1,073,741,824 bytes, which is 1 GiB per request body.
                options.Limits.MaxRequestBodySize = 1024 * 1024 * 1024;
            });

            services.Configure<Microsoft.AspNetCore.Http.Features.FormOptions>(x => {
                // Form values, multipart bodies and multipart headers get the same 1 GiB limit as
                // the request body.
                x.ValueLengthLimit = 1024 * 1024 * 1024;
                x.MultipartBodyLengthLimit = 1024 * 1024 * 1024;
                x.MultipartHeadersLengthLimit = 1024 * 1024 * 1024;
            });

		}

		// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
		public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IOptions<WebServiceConfiguration> webServiceConfig)
        {
            // Runs first, so later middleware, including the Swagger server URL, sees the
            // forwarded scheme and client address.
            app.UseForwardedHeaders();

            if (!string.IsNullOrEmpty(PathBase))
            {
                Log.Information("Setting base path - {PathBase}", PathBase);
                // Moves a matching prefix from Path to PathBase. For example, with "/reserva", a
                // request for "/reserva/api/x" is routed as "/api/x". Requests without the prefix
                // pass through unchanged.
                app.UsePathBase(PathBase);
            }

            if (env.IsDevelopment() || env.IsStaging())
            {
                app.UseDeveloperExceptionPage();
                // CORS middleware runs only in Development and Staging; other environments add no
                // CORS headers.
                app.UseCors("AllowLocalhost");
            }
            else
            {
                // Unhandled exceptions are re-executed against the "/error" path.
                app.UseExceptionHandler("/error");
                if (webServiceConfig?.Value != null && webServiceConfig.Value.UseHsts)
                {
                    Log.Information("Using HSTS");
                    app.UseHsts();
                }
            }

            // Placed before static files and endpoints, so their output can be compressed.
            app.UseResponseCompression();

            // Rewrites directory requests to a default file and must precede UseStaticFiles to
            // have any effect.
            app
                .UseDefaultFiles();
            app
                .UseRouting();
            // UseIdentityServer serves the token endpoints and also runs authentication. It sits
            // between UseRouting and UseAuthorization, so the user is known before policies are
            // checked.
            app
                .UseSession()
                .UseIdentityServer();
            app
                .UseAuthorization();
            app
                .UseSwagger(c =>
                {
                    c.RouteTemplate = "api/swagger/{documentName}/swagger.json";
                    c.PreSerializeFilters.Add((swaggerDoc, httpReq) =>
                    {
                        // Each Swagger document names the server from the request's own scheme,
                        // host and path base, so "Try it out" targets the address the caller used.
                        swaggerDoc.Servers = new List<OpenApiServer> { new OpenApiServer { Url = $"{httpReq.Scheme}://{httpReq.Host.Value}{PathBase}" } };
                    });
                })
                .UseSwaggerUI(c =>
                {
                    c.SwaggerEndpoint("connection-manager-v1.0/swagger.json", "Reserva Connection Manager Web API");
                    c.SwaggerEndpoint("room-analytics-v1.0/swagger.json", "Reserva Room Analytics Web API");
                    c.RoutePrefix = "api/swagger";
                    c.OAuthClientId(Definitions.ClientId);
                    c.OAuthClientSecret(Definitions.ClientSecret);
                })
                .UseResponseCaching();

            // Static files are cached for 600 seconds (10 minutes) in Development and 604800
            // seconds (7 days) elsewhere.
            var cachePeriod = env.IsDevelopment() ? "600" : "604800";

            // Static files end the request here, so those responses are not logged by the Serilog
            // middleware and get no version header.
            app.UseStaticFiles(new StaticFileOptions
            {
                OnPrepareResponse = ctx =>
                {
                    ctx.Context.Response.Headers.Append("Cache-Control", $"public, max-age={cachePeriod}");
                }
            });

            app.UseSerilogRequestLogging();

            // Sets the version header on every response that reaches this point. Any path
            // containing "logout" (case-sensitive, anywhere) receives Clear-Site-Data and a
            // redirect to "/". CompleteAsync ends the response without calling next, so no
            // controller runs.
            app.Use((context, next) =>
            {
                // Include product version with all responses to enable client updates
                context.Response.Headers["x-product-version"] = ProductInfo.VersionNumberAndBuild;

                var path = context.Request.Path.Value;
                if (path.Contains("logout"))
                {
                    // Force clients to clear cache/cookies/storage after logout
                    // https://w3c.github.io/webappsec-clear-site-data/#header
                    context.Response.Headers["Clear-Site-Data"] = "\"cache\", \"cookies\", \"storage\"";
                    context.Request.Path = new Microsoft.AspNetCore.Http.PathString("/");
                    context.Response.Redirect("/");
                    return context.Response.CompleteAsync();
                }
                else
                {
                    return next();
                }
            });

            // Controllers are routed by their attributes; UpdateHub serves SignalR connections at
            // "/updates".
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapHub<UpdateHub>("/updates");
            });
        }

        private IList<string> GetUrls()
        {
            return Configuration?.GetValue<string>("urls")?.Split(';');
        }

        // Base URL taken from the first configured URL
        // For localhost, keep the URL as it is
        // For domains that aren't localhost, look up host name, and replace
        // Otherwise use the default base URL
        private string GetIdServerBaseUrl()
        {
            // Only the first successful call computes a value, because the result below is never
            // empty.
            if (string.IsNullOrEmpty(_idServerBaseUrl))
            {
                string result = null;

                var urls = GetUrls();
                if (urls != null && urls.Any())
                {
                    // Use first URL as base URL
                    if (urls[0].Contains("localhost", StringComparison.OrdinalIgnoreCase))
                    {
                        result = urls[0];
                    }
                    else
                    {
                        // Look up hostname and replace to ensure that it ends up matching browser origin
                        var match = UrlRegex.Match(urls[0]);
                        // If the first URL does not match the pattern, result stays null and the
                        // default URL is used.
                        if (match.Success)
                        {
                            var protocol = match.Groups["Protocol"].Value;
                            var port = match.Groups["Port"].Value;

                            //Lookup hostname and use that instead
                            var hostName = Dns.GetHostEntry("LocalHost").HostName?.ToLowerInvariant();
                            if (string.IsNullOrEmpty(hostName))
                            {
                                hostName = "localhost";
                            }

                            // Only include port if specified
                            if (!string.IsNullOrEmpty(port))
                            {
                                result = $"{protocol}://{hostName}:{port}";
                            }
                            else
                            {
                                result = $"{protocol}://{hostName}";
                            }
                        }
                    }
                }

                // Also reached when "urls" is missing or empty.
                if (string.IsNullOrEmpty(result))
                {
                    result = DefaultBaseUrl;
                }

                _idServerBaseUrl = result;
            }

            return _idServerBaseUrl;
        }
		
		private string DefaultBaseUrl
		{
			get {
				// Port 9000 in Development, otherwise port 5000, both on plain HTTP.
				return Environment.IsDevelopment() ? "http://localhost:9000" : "http://localhost:5000";
			}
		}
	}
}
