/*
 * Configures the ASP.NET Core web application: its services, authentication, API documentation and
 * request pipeline. The host calls ConfigureServices first, then Configure. ConfigureServices
 * registers caching, configuration and data stores, one shared instance per application service,
 * two background hosted services, a basic authentication scheme, Swagger generation, controllers
 * with named cache profiles, SignalR and a CORS policy. Configure then orders the middleware that
 * each request passes through, ending at the controller endpoints and the updates hub. The
 * configured path base is applied both to incoming requests and to the server URL shown in the
 * Swagger document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Belrofen.Common;
using Belrofen.Reserva.MediaAPI.Middleware;
using Belrofen.Reserva.MediaAPI.Services;
using Serilog;
using Swashbuckle.AspNetCore.Newtonsoft;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Belrofen.Reserva.MediaAPI
{
    #pragma warning disable CS1591
    public class Startup
    {
        private IConfiguration Configuration { get; set; }
        private IWebHostEnvironment Environment { get; set; }
        private string PathBase { get; set; }

        public Startup(IWebHostEnvironment environment, IConfiguration configuration)
        {
            Configuration = configuration;
            Environment = environment;
            // A missing key gives an empty string, which Configure treats as no path base;
            // surrounding spaces are trimmed, so " /media " becomes "/media".
            PathBase = Configuration.GetValue<string>("mediaApiConfig:pathBase")?.Trim() ?? string.Empty;
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // Only the client address and scheme headers are honoured, which lets later middleware
            // and the Swagger server URL use the scheme the client originally used.
            services.Configure<ForwardedHeadersOptions>(options => { options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto; });
            // Each service is created once and shared by all requests; the container disposes
            // those it created, such as AnalyticsService, when the application stops.
            services
                .AddLazyCache()
                .AddConfigs(Configuration)
                .AddDataStores(Configuration)
#pragma warning disable ASP5001
                .AddResponseCaching()
#pragma warning restore ASP5001
                .AddResponseCompression()
                .AddSingleton<ConnectionsService>()
                .AddSingleton<EventDataService>()
                .AddSingleton<ThemesService>()
                .AddSingleton<RoomFacilitiesService>()
                .AddSingleton<UsersService>()
                .AddSingleton<LicenceService>()
                .AddSingleton<DevicesService>()
                .AddSingleton<CredentialsService>()
                .AddSingleton<UpdateService>()
                .AddSingleton<AnalyticsService>()
                .AddSingleton<Common.IConnectorFactory, Common.ConnectorFactory>()

                .AddHostedService<AppHostedService>()
                .AddHostedService<UpdatesHostedService>()
            ;
            // The name passed to AddAuthentication makes it the default scheme and must match the
            // name given to AddScheme.
            services
                .AddAuthentication("BasicAuthentication")
                .AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, BasicAuthenticationHandler>("BasicAuthentication", null);
            services.AddSwaggerGen(options =>
            {
                options.OperationFilter<DefaultRequestHeaderFilter>();
                // Setup Swagger docs, including XML comments

                options.SwaggerDoc("mediaApi-v1.0", new Microsoft.OpenApi.Models.OpenApiInfo
                {
                    Title = "Legacy Reserva Media API",
                    Description = "Legacy Reserva Media API",
                    Version = "1.0"
                });
                // The id "http" here is the key the security requirement below refers to; renaming
                // one without the other breaks the link in the Swagger document.
                options.AddSecurityDefinition("http", new Microsoft.OpenApi.Models.OpenApiSecurityScheme()
                {
                    Description = "Basic",
                    Name = "Authorization",
                    In = Microsoft.OpenApi.Models.ParameterLocation.Header,
                    Type = Microsoft.OpenApi.Models.SecuritySchemeType.Http,
                    Scheme = "basic"
                });

                // Applied globally, so every operation in the document is shown as needing basic
                // authentication; the list is empty because basic authentication has no scopes.
                options.AddSecurityRequirement(new Microsoft.OpenApi.Models.OpenApiSecurityRequirement()
                {
                    {
                        new Microsoft.OpenApi.Models.OpenApiSecurityScheme
                        {
                            Reference = new Microsoft.OpenApi.Models.OpenApiReference
                            {
                                Type = Microsoft.OpenApi.Models.ReferenceType.SecurityScheme,
                                Id = "http"
                            },
                            Scheme = "basic",

                            Name = "basic",
                            In = Microsoft.OpenApi.Models.ParameterLocation.Header,
                        },
                        new List<string>()
                    }
                });
                // The file name must match the XML documentation file produced for this assembly
                // next to the binaries.
                options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, "MediaAPI.xml"), false);
            });

            services.AddSwaggerGenNewtonsoftSupport();
            services.AddAutoMapper(typeof(Startup));
            services
                .AddControllers(options => {
                    // "Default" lets clients cache for 60 seconds, with a separate entry per query
                    // string; "NoCache" and "NoStore" differ only in whether no-store is sent.
                    options.CacheProfiles.Add("Default", new Microsoft.AspNetCore.Mvc.CacheProfile() { Duration = 60, Location = Microsoft.AspNetCore.Mvc.ResponseCacheLocation.Client, VaryByQueryKeys = new string[] { "*" } });
                    options.CacheProfiles.Add("NoCache", new Microsoft.AspNetCore.Mvc.CacheProfile() { Duration = 0, Location = Microsoft.AspNetCore.Mvc.ResponseCacheLocation.None, NoStore = false });
                    options.CacheProfiles.Add("NoStore", new Microsoft.AspNetCore.Mvc.CacheProfile() { Duration = 0, Location = Microsoft.AspNetCore.Mvc.ResponseCacheLocation.None, NoStore = true });
                })
                .AddNewtonsoftJson(options =>
                {
                    // Passing false camel-cases property names but leaves dictionary keys as they
                    // are.
                    options.UseCamelCasing(false);
                    options.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.Indented;
                });

            services.AddSignalR();
            services.AddCors(options =>
            {
                options.AddDefaultPolicy(builder =>
                {
                    // The request's origin is accepted whatever it is, which allows credentials,
                    // and preflight answers may be cached by browsers for 300 seconds; the listed
                    // server headers are exposed so browser scripts can read them.
                    builder.SetIsOriginAllowed(_ => true)
                        .SetPreflightMaxAge(TimeSpan.FromSeconds(300))
                        .AllowAnyHeader()
                        .AllowAnyMethod()
                        .AllowCredentials()
                        .WithExposedHeaders(ServerHeaders.AllHeaders);
                });
            });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // Placed first so every later middleware sees the client address and scheme taken from
            // the forwarded headers.
            app.UseForwardedHeaders();
            if (!string.IsNullOrEmpty(PathBase))
            {
                Log.Information("Setting base path - {PathBase}", PathBase);
                // Moves a matching prefix from the request path into PathBase, so routes and the
                // updates hub are matched without it.
                app.UsePathBase(PathBase);
            }

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Outside Development, unhandled exceptions are re-executed against the /error
                // path.
                app.UseExceptionHandler("/error");
            }
            app.UsePlayerDeviceHandler();
            app.UseResponseCompression();
            // Routing must come before CORS, authentication and authorization so they can read the
            // selected endpoint's metadata.
            app.UseRouting();
            app.UseCors();
            app.UseAuthentication();
            app.UseAuthorization();

            app.UseSwagger(c =>
            {
                // With the document name from SwaggerDoc, the JSON is served at
                // api/swagger/mediaApi-v1.0/swagger.json.
                c.RouteTemplate = "api/swagger/{documentName}/swagger.json";
                c.PreSerializeFilters.Add((swaggerDoc, httpReq) =>
                {
                    swaggerDoc.Servers = new List<Microsoft.OpenApi.Models.OpenApiServer> { new Microsoft.OpenApi.Models.OpenApiServer { Url = httpReq.Scheme + "://" + httpReq.Host.Value + PathBase } };
                });
            });

            app.UseSwaggerUI(c =>
            {
                // Relative to the UI at api/swagger, this resolves to the JSON route above; the
                // name must match the SwaggerDoc key.
                c.SwaggerEndpoint("mediaApi-v1.0/swagger.json", "Legacy Reserva Media API");
                c.RoutePrefix = "api/swagger";
            });
#pragma warning disable ASP5001
            app.UseResponseCaching();
#pragma warning restore ASP5001

#pragma warning disable ASP5001
            // Requests answered by the Swagger middleware above end before reaching this point and
            // are not logged here; the others log a completion event carrying the request headers
            // as structured data.
            app.UseSerilogRequestLogging(options =>
            {
                // Attach additional properties to the request completion event
                options.EnrichDiagnosticContext = (diagnosticsContext, httpContext) =>
                {
                    var request = httpContext.Request;
                    diagnosticsContext.Set("RequestHeaders", request.Headers, destructureObjects:true);
                };
            });
#pragma warning restore ASP5001
            app.Use(async (context, next) =>
            {
                // Set extra headers so client knows what features we support and our version number
                context.Response.Headers["x-server-supported-features"] = "capabilities, theme_api, uptime, ffr_query, deviceAuth";
                // Set before calling next so the headers are in place before any later component
                // starts writing the response body.
                context.Response.Headers["x-product-version"] = ProductInfo.VersionNumberAndBuild;

                // Call the next delegate/middleware in the pipeline
                await next();
            });

            // Setup endpoints
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // The hub path sits under the path base when one is configured.
                endpoints.MapHub<UpdateHub>("/updates");
            });
        }
    }
    #pragma warning restore CS1591
}
