/*
 * Entry point of a worker host: it prints usage and exits on a help flag, and otherwise stores the
 * arguments, initialises shared state through ProgramBase, and builds a generic host with its
 * services. The host then runs either as a service or as a console app. Start is called in a loop,
 * so while ProgramBase.RestartAftershutdown is true after a host finishes, a fresh host is built
 * and run. Any exception escaping start-up is logged as fatal and becomes exit code 1, and the
 * Serilog logger is flushed on every way out.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Belrofen.Common;
using Belrofen.Common.Initialisation;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WorkerService.Services;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService
{
  public class Program : ProgramBase
  {
    public static async Task<int> Main(string[] args)
    {
      // Help is checked before any initialisation, so it needs no configuration and writes
      // straight to the console. Matching ignores case, so --HELP and -H also work.
      if (args != null && args.Any(s => s.Equals("--help", StringComparison.OrdinalIgnoreCase) || s.Equals("-h", StringComparison.OrdinalIgnoreCase)))
      {
        Console.WriteLine(ProductInfo.ProductNameVer);
        Console.WriteLine("Usage:");
        Console.WriteLine("  " + ProductInfo.AssemblyName + " [--appDataPath <path>] [--logPath <path>] [--updateWsUrl <urls>] [--environment <environment>]");
        Console.WriteLine(Environment.NewLine + "Options:");
        Console.WriteLine("  --appDataPath <path>       Base path for application data");
        Console.WriteLine("  --logPath <path>           Base path for logging");
        Console.WriteLine("  --updateWsUrl <urls>       Websocket URLS for updates from other services, separated by semicolon");
        Console.WriteLine("  --environment [Production|Staging|Development]   Environment setting to run under");
        Console.WriteLine();
        Console.WriteLine("Application data path is set from command line option --appDataPath, local environment variable APP_DATA_PATH, or if neither defined the current folder");
        Console.WriteLine("Logging path is set from command line option --logPath, local environment variable LOG_PATH, or if neither defined the current folder");
        Console.WriteLine("Environment is set from command line option --environment, local environment variable DOTNET_ENVIRONMENT, or defaults to Production if neither defined");
        return 0;
      }

      // Stored for Start, which reads ProgramBase.Args when building the host.
      ProgramBase.Args = args;

      try
      {
        do
        {
          // In console mode Start returns null, which the using declaration accepts without
          // disposing anything.
          using var host = await Start();

          if (ProgramBase.RestartAftershutdown)
          {
            Serilog.Log.Information("Application restarting...");
            // Flushes pending log entries before the next pass runs initialisation again.
            Serilog.Log.CloseAndFlush();
          }
        }
        while (ProgramBase.RestartAftershutdown);
        return 0;
      }
      catch (Exception ex)
      {
        Serilog.Log.Fatal(ex, "Application start-up failed");
        return 1;
      }
      finally
      {
        Serilog.Log.CloseAndFlush();
      }
    }

    private static async Task<IHost?> Start()
    {
      // A false result aborts start-up with an exception, which Main logs as fatal and maps to
      // exit code 1.
      var initialised = ProgramBase.Initialise("worker_service", false);
      if (!initialised)
        throw new ApplicationException("Failed to start");

      // ProgramBase.Config is passed so that CreateHostBuilder can add it to the host
      // configuration and read its environment key.
      var hostBuilder = CreateHostBuilder(ProgramBase.Args, ProgramBase.Config);

      if (ProgramBase.IsService)
      {
        Serilog.Log.Information("Running as service");
        return await hostBuilder.RunAsServiceAsync();
      }
      else
      {
        Serilog.Log.Information("Running as console app");
        await hostBuilder.RunConsoleAsync();
        return null;
      }
    }

    /// <summary>
    /// Builds the host but does not run it. The given configuration is added on top of the default
    /// sources and dataStoreConfig is bound to DataStoreConfiguration. The domain services are
    /// registered as singletons shared by the two hosted services, and the content root moves to
    /// the assembly folder outside development.
    /// </summary>
    public static IHostBuilder CreateHostBuilder(string[] args, IConfiguration configuration)
    {
      var hostBuilder = Host.CreateDefaultBuilder(args)
        .UseSerilog()
        .ConfigureAppConfiguration(builder => builder.AddConfiguration(configuration))
        .ConfigureServices((hostContext, services) =>
        {
          // Connect configuration with instance of configuration class
          services.Configure<DataStoreConfiguration>(hostContext.Configuration.GetSection("dataStoreConfig"));

          services.AddLazyCache()
            .AddConfigs(hostContext.Configuration)
            .AddDataStores(hostContext.Configuration)
            .AddSingleton<LicenceService>()
            .AddSingleton<IConnectorFactory, ConnectorFactory>()
            .AddSingleton<AnalyticsService>()
            .AddSingleton<RoomsService>()
            .AddSingleton<ConnectionsService>()
            .AddSingleton<NotificationsService>()
            .AddSingleton<DevicesService>()
            .AddSingleton<SyncService>()
            .AddSingleton<Services.WorkerService>()
            .AddHostedService<WorkerHostedService>()
            .AddHostedService<UpdatesHostedService>()
            ;
        });

      // Shouldn't set content root during development,
      // otherwise application settings files are not copied to the output folder
      var isDevelopment = string.Equals(configuration["environment"], Environments.Development, StringComparison.OrdinalIgnoreCase);
      if (!Debugger.IsAttached && !isDevelopment)
      {
        var assemblyFolderPath = AssemblyUtils.GetAssemblyFolderPath(AssemblyUtils.GetAssembly());
        hostBuilder.UseContentRoot(assemblyFolderPath);
      }

      return hostBuilder;
    }
  }
}
