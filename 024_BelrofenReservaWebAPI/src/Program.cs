/*
 * Starts the web API host, first answering --help or -h with a usage text and exit code 0 without
 * starting anything. Otherwise Main stores the arguments in the shared Args. Start then runs the
 * base-class Initialise, builds the host through CreateWebHostBuilder from the shared Config and
 * UseWebEngine, and runs it as a service or as a console app until it stops. Main repeats this
 * while RestartAftershutdown is set after a run, and turns any exception into a fatal log entry
 * and exit code 1.
 */
using Belrofen.Common;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI
{
    public class Program : ProgramBase
    {
        public static async Task<int> Main(string[] args)
        {
            // Show version and usage
            if (args != null && args.Any(s => s.Equals("--help", StringComparison.OrdinalIgnoreCase) || s.Equals("-h", StringComparison.OrdinalIgnoreCase)))
            {
                Console.WriteLine($"{ProductInfo.ProductNameVer}");
                Console.WriteLine($"Usage:");
                Console.WriteLine($"  {ProductInfo.AssemblyName} [--appDataPath <path>] [--logPath <path>] [--urls <urls>] [--environment <environment>] [--useKestrel] [--httpLog]");
                Console.WriteLine($"{Environment.NewLine}Options:");
                Console.WriteLine($"  --urls <urls>              One or more URLs to listen on");
                Console.WriteLine($"  --appDataPath <path>       Base path for application data");
                Console.WriteLine($"  --logPath <path>           Base path for logging");
                Console.WriteLine($"  --environment [Production|Staging|Development]   Environment setting to run under");
                Console.WriteLine($"  --useKestrel               Use Kestrel web engine (if not specified, default on Windows is HTTP.sys, otherwise Kestrel on other platforms)");
                Console.WriteLine($"  --httpLog                  Enable HTTP logging to file)");
                Console.WriteLine();
                Console.WriteLine("Application data path is set from command line option --appDataPath, local environment variable APP_DATA_PATH, or if neither defined the current folder");
                Console.WriteLine("Logging path is set from command line option --logPath, local environment variable LOG_PATH, or if neither defined the current folder");
                Console.WriteLine("Environment is set from command line option --environment, local environment variable ASPNETCORE_ENVIRONMENT, or defaults to Production if neither defined");

                return 0;
            }

            // Start passes Args to the host builder, so it has to be stored before the loop
            // begins.
            Args = args;
            try
            {
                do
                {
                    // In console mode Start returns null, and a using block skips Dispose on a
                    // null reference, so only the service host gets disposed here.
                    using (var host = await Start())
                    {
                        // The flag is read after the host has stopped; flushing here writes this
                        // run's log before Initialise runs again on the next pass.
                        if (RestartAftershutdown)
                        {
                            Log.Information("Application restarting...");
                            Log.CloseAndFlush();
                        }
                    }
                } while (RestartAftershutdown);

                return 0;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Application start-up failed");
                return 1;
            }
            finally
            {
                // Runs after both the normal and the failure exit, so buffered log events are
                // written before the exit code is returned.
                Log.CloseAndFlush();
            }
        }


        private static async Task<IHost> Start()
        {
            // A false result becomes an ApplicationException, which Main's catch logs as fatal and
            // turns into exit code 1.
            if (!Initialise("web_api", true))
            {
                throw new ApplicationException("Failed to start");
            }

            var host = CreateWebHostBuilder(Args, Config, UseWebEngine);
            if (IsService)
            {
                Log.Information("Running as service");
                // The service path returns the host for Main to dispose; the console path awaits
                // until shutdown and then returns null.
                return await host.RunAsServiceAsync();
            }
            else
            {
                Log.Information("Running as console app");
                await host.RunConsoleAsync();
                return null;
            }
        }

        private static IHostBuilder CreateWebHostBuilder(string[] args, IConfiguration configuration, WebEngine webEngine)
        {
            string urls = null;
            var builder = Host.CreateDefaultBuilder(args)
                .UseSerilog();

            // The shared configuration is added after the default sources, so its keys override
            // the same keys from appsettings, environment variables and the command line.
            builder.ConfigureAppConfiguration(builder => builder.AddConfiguration(configuration))
            .ConfigureWebHostDefaults(webBuilder =>
            {
                if (!String.IsNullOrEmpty(urls))
                {
                    webBuilder.UseUrls(urls);
                }

                // Any WebEngine value other than these two adds no engine call, leaving the server
                // that ConfigureWebHostDefaults sets up.
                switch (webEngine)
                {
                    case WebEngine.Kestrel:
                        Log.Information("Using Kestrel web engine");
                        webBuilder.UseKestrel();
                        break;
                    case WebEngine.HttpSys:
                        // Thrown while the host is built inside Start, so it reaches Main's catch
                        // and the process exits with 1.
                        if (!SystemInfo.IsWindows()) { throw new NotSupportedException("HTTP.sys is only available on Windows"); }
                        Log.Information("Using HTTP.sys web engine");
                        webBuilder.UseHttpSys();
                        break;
                }

                webBuilder.UseStartup<Startup>();
            });

            // With no debugger and environment "Production", the content root becomes the assembly
            // folder; with a debugger attached or environment "development", it stays at the
            // CreateDefaultBuilder default, the current directory.
            bool useContentRoot = (!System.Diagnostics.Debugger.IsAttached) && (!String.Equals(configuration["environment"], Microsoft.Extensions.Hosting.Environments.Development, StringComparison.OrdinalIgnoreCase));
            if (useContentRoot)
            {
                var assemblyFolder = AssemblyUtils.GetAssemblyFolderPath(AssemblyUtils.GetAssembly());
                builder.UseContentRoot(assemblyFolder);
            }

            return builder;
        }
    }
}
