using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Belrofen.Common.Initialisation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Serilog;
using Serilog.Events;
using Serilog.Filters;

namespace Belrofen.Common
{
    /// <summary>
    /// Web engine the web programs run on. Kestrel is the default; HTTP.sys is Windows only.
    /// </summary>
    public enum WebEngine
    {
        Default = 0,
        Kestrel = Default,
        HttpSys = 1,
    }

    /// <summary>
    /// Shared start-up of the programs: command line, configuration, logging and how the host runs.
    /// Initialise is called again on every restart pass.
    /// </summary>
    public class ProgramBase
    {
        private static volatile bool _restartAftershutdown;

        /// <summary>
        /// The command-line arguments; Initialise rewrites flags as "--flag=true".
        /// </summary>
        public static string[] Args { get; set; }

        public static IConfiguration Config { get; private set; }

        public static bool IsService { get; private set; }

        public static WebEngine UseWebEngine { get; private set; }

        /// <summary>
        /// Set when the host is stopped for a restart; Main starts a new host while it is set.
        /// </summary>
        public static bool RestartAftershutdown
        {
            get => _restartAftershutdown;
            set => _restartAftershutdown = value;
        }

        /// <summary>
        /// Reads the command line, environment and settings files, sets up Serilog and the
        /// configuration (appDataPath, logPath and environment are always set).
        /// </summary>
        /// <param name="appId">Program id, used to name the log files</param>
        /// <param name="isWebApi">Web programs read ASPNETCORE_ENVIRONMENT and choose a web engine</param>
        /// <returns>false when start-up cannot go on</returns>
        public static bool Initialise(string appId, bool isWebApi)
        {
            try
            {
                RestartAftershutdown = false;

                var options = new CommandLineOptions(Args, new[] { "useKestrel", "httpLog" });
                Args = options.Args;

                var environment = options["environment"]
                    ?? System.Environment.GetEnvironmentVariable(isWebApi ? "ASPNETCORE_ENVIRONMENT" : "DOTNET_ENVIRONMENT")
                    ?? Environments.Production;

                var appDataPath = Path.GetFullPath(options["appDataPath"]
                    ?? System.Environment.GetEnvironmentVariable("APP_DATA_PATH")
                    ?? Directory.GetCurrentDirectory());
                Directory.CreateDirectory(appDataPath);

                var logPath = Path.GetFullPath(options["logPath"]
                    ?? System.Environment.GetEnvironmentVariable("LOG_PATH")
                    ?? Directory.GetCurrentDirectory());
                Directory.CreateDirectory(logPath);

                var settings = new Dictionary<string, string>
                {
                    ["appDataPath"] = appDataPath,
                    ["logPath"] = logPath,
                    ["environment"] = environment,
                };

                var basePath = AssemblyUtils.GetAssemblyFolderPath(AssemblyUtils.GetAssembly());
                Config = new ConfigurationBuilder()
                    .SetBasePath(basePath)
                    .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false)
                    .AddJsonFile($"appsettings.{environment}.json", optional: true, reloadOnChange: false)
                    .AddJsonFile(Path.Combine(appDataPath, "config", "config.json"), optional: true, reloadOnChange: false)
                    .AddEnvironmentVariables()
                    .AddCommandLine(Args)
                    .AddInMemoryCollection(settings)
                    .Build();

                var httpLog = options.IsSet("httpLog");
                var loggerConfiguration = new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
                    .MinimumLevel.Override("System", LogEventLevel.Warning)
                    .ReadFrom.Configuration(Config)
                    .Enrich.FromLogContext()
                    .WriteTo.Console()
                    .WriteTo.File(Path.Combine(logPath, appId + "-.log"), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 14, shared: true);
                if (httpLog)
                {
                    // The request log of UseSerilogRequestLogging (media API, web API), also in its own file.
                    const string requestSource = "Serilog.AspNetCore.RequestLoggingMiddleware";
                    loggerConfiguration
                        .WriteTo.Logger(lc => lc
                            .Filter.ByIncludingOnly(Matching.FromSource(requestSource))
                            .WriteTo.File(Path.Combine(logPath, appId + "_http-.log"), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 14, shared: true));
                }
                Log.Logger = loggerConfiguration.CreateLogger();

                IsService = OperatingSystem.IsWindows() && WindowsServiceHelpers.IsWindowsService();
                UseWebEngine = (!isWebApi || options.IsSet("useKestrel") || !SystemInfo.IsWindows()) ? WebEngine.Kestrel : WebEngine.HttpSys;

                Log.Information("{Product} starting ({Environment}), app data: {AppDataPath}, logs: {LogPath}",
                    ProductInfo.ProductNameVer, environment, appDataPath, logPath);
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Initialise failed: " + ex);
                Log.Fatal(ex, "Initialise failed");
                return false;
            }
        }
    }

    public static class HostBuilderExtensions
    {
        /// <summary>
        /// Runs the host as a Windows service with CustomWindowsServiceLifetime (which exits with
        /// the restart code when RestartAftershutdown is set) and returns the stopped host.
        /// </summary>
        public static async Task<IHost> RunAsServiceAsync(this IHostBuilder hostBuilder, CancellationToken cancellationToken = default)
        {
            var host = hostBuilder
                .UseWindowsService()
                .ConfigureServices(services => services.AddSingleton<IHostLifetime, CustomWindowsServiceLifetime>())
                .Build();

            await host.StartAsync(cancellationToken).ConfigureAwait(false);
            await host.WaitForShutdownAsync(cancellationToken).ConfigureAwait(false);
            return host;
        }
    }
}
