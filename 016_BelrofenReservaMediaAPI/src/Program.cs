/*
 * Starts the media web API, optionally printing usage and exiting, then runs it in a loop so the
 * host can be rebuilt and restarted. Main stores the command-line arguments and calls Start. Start
 * runs the shared initialisation from ProgramBase, builds the generic host via
 * CreateWebHostBuilder, and runs it as a service or a console app until shutdown. The loop repeats
 * while RestartAftershutdown is set once a host has ended. Any exception during start-up or run
 * ends the process with exit code 1.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Serilog;

namespace Belrofen.Reserva.MediaAPI
{
    public class Program : ProgramBase
    {
        /// <summary>
        /// Application start-up
        /// </summary>
        /// <param name="args">Program parameters from command line</param>
        /// <returns></returns>
        public static async Task<int> Main(string[] args)
        {
            // Parse command line  
            if (args != null && args.Any(s => s.Equals("--help", StringComparison.OrdinalIgnoreCase) || s.Equals("-h", StringComparison.OrdinalIgnoreCase)))
            {
                // Help output returns before Args is stored or any initialisation runs; the
                // switches are matched case-insensitively, so "--HELP" or "-H" also print it.
                Console.WriteLine(ProductInfo.ProductNameVer);
                Console.WriteLine("Usage:");
                Console.WriteLine("  " + ProductInfo.AssemblyName + " [--appDataPath <path>] [--logPath <path>] [--urls <urls>] [--updateWsUrl <urls>] [--environment <environment>] [--useKestrel] [--httpLog]");
                Console.WriteLine(Environment.NewLine + "Options:");
                Console.WriteLine("  --urls <urls>              One or more URLs to listen on");
                Console.WriteLine("  --appDataPath <path>       Base path for application data");
                Console.WriteLine("  --logPath <path>           Base path for logging");
                Console.WriteLine("  --updateWsUrl <urls>       Websocket URLS for updates from other services, separated by semicolon");
                Console.WriteLine("  --environment [Production|Staging|Development]   Environment setting to run under");
                Console.WriteLine("  --useKestrel               Use Kestrel web engine (if not specified, default on Windows is HTTP.sys, otherwise Kestrel on other platforms)");
                Console.WriteLine("  --httpLog                  Enable HTTP logging to file)");
                Console.WriteLine();
                Console.WriteLine("Application data path is set from command line option --appDataPath, local environment variable APP_DATA_PATH, or if neither defined the current folder");
                Console.WriteLine("Logging path is set from command line option --logPath, local environment variable LOG_PATH, or if neither defined the current folder");
                Console.WriteLine("Environment is set from command line option --environment, local environment variable ASPNETCORE_ENVIRONMENT, or defaults to Production if neither defined");
                return 0;
            }

            // Stored for Start, which passes it to the host builder on every pass of the restart
            // loop.
            Args = args;

            try
            {
                // Loop to allow for shutdown and restart of application
                do
                {
                    // Start returns null on the console path; a using block accepts null and skips
                    // Dispose, so only the service path's returned host is disposed here.
                    using (var host = await Start())
                    {
                        // Logs and flushes before the next pass so pending events are written
                        // before Start initialises again.
                        if (RestartAftershutdown)
                        {
                            Serilog.Log.Information("Application restarting...");
                            Serilog.Log.CloseAndFlush();
                        }
                    }
                } while (RestartAftershutdown);

                // Reached only once a host has ended with RestartAftershutdown false.
                return 0;
            }
            catch (Exception ex)
            {
                // Catches failures from Start, including the ApplicationException for a failed
                // Initialise and the NotSupportedException from the HTTP.sys branch, which
                // surfaces when the host is built and run.
                Serilog.Log.Fatal(ex, "Application start-up failed");
                return 1;
            }
            finally
            {
                // Runs on success, failure and help-free exit alike, so buffered log events are
                // written before the process ends.
                Serilog.Log.CloseAndFlush();
            }
        }


        private static async Task<IHost> Start()
        {
            // A false result is turned into an exception so Main's catch logs it as fatal and
            // returns 1.
            if (!Initialise("media_api", true))
            {
                throw new ApplicationException("Failed to start");
            }

            // Create host
            var host = CreateWebHostBuilder(Args, Config, UseWebEngine);

            // Start
            if (IsService)
            {
                Serilog.Log.Information("Running as service");
                return await host.RunAsServiceAsync();
            }
            Serilog.Log.Information("Running as console app");
            // Awaits until the console host shuts down, after which null is returned to Main.
            await host.RunConsoleAsync();
            return null;
        }

        /// <summary>
        /// Configure web host builder
        /// </summary>
        /// <param name="args"></param>
        /// <param name="configuration"></param>
        private static IHostBuilder CreateWebHostBuilder(string[] args, IConfiguration configuration, WebEngine webEngine)
        {
            string urls = null;

            // The supplied configuration is added after the default sources, so its values win
            // over them for the same keys.
            IHostBuilder builder = Host.CreateDefaultBuilder(args)
                .UseSerilog()
                .ConfigureAppConfiguration(builder => { builder.AddConfiguration(configuration); })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Setup urls if specified
                    if (!string.IsNullOrEmpty(urls))
                    {
                        webBuilder.UseUrls(urls);
                    }

                    // Select web engine
                    switch (webEngine)
                    {
                        // A WebEngine value other than these two cases matches neither, and no
                        // engine call is made for it.
                        case WebEngine.Default:
                            Serilog.Log.Information("Using Kestrel web engine");
                            webBuilder.UseKestrel();
                            break;
                        case WebEngine.HttpSys:
                            // Checked inside the builder delegate, so the exception is raised when
                            // the host is built, not when this method returns.
                            if (!SystemInfo.IsWindows())
                            {
                                throw new NotSupportedException("HTTP.sys is only available on Windows");
                            }
                            Serilog.Log.Information("Using HTTP.sys web engine");
                            webBuilder.UseHttpSys();
                            break;
                    }

                    // Setup startup class
                    webBuilder.UseStartup<Startup>();
                })
            ;

            // Set content root if not running in development environment
            var enableDevMode = string.Equals(configuration["environment"], Environments.Development, StringComparison.OrdinalIgnoreCase);
            // Content root becomes the assembly's folder unless a debugger is attached or the
            // configured environment is Development; e.g. environment "development" matches too,
            // since the comparison ignores case.
            if (!System.Diagnostics.Debugger.IsAttached && !enableDevMode)
            {
                var contentRoot = AssemblyUtils.GetAssemblyFolderPath(AssemblyUtils.GetAssembly());
                builder.UseContentRoot(contentRoot);
            }

            return builder;
        }
    }
}
