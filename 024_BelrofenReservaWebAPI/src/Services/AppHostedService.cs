using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

using Serilog;

using Belrofen.Common;

using Belrofen.Reserva.Common;


namespace Belrofen.Reserva.WebAPI.Services
{
    public class AppHostedService : IHostedService
    {
        readonly IServiceProvider _serviceProvider;

        public AppHostedService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            Log.Information("AppHostedService - Starting");

#if !DEBUG
            ProgramBase.RestartAftershutdown = false;
            await AppMutex.Initialise("Reserva_24fcaf54-1332-4fd4-aed4-0a079fd772d0", () =>
            {
                Initialise();
                return Task.CompletedTask;
            });
#else
            Initialise();
#endif
            Log.Information("AppHostedService - Started");
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            Log.Information("AppHostedService - Shutting down");
            Log.Information("AppHostedService - Shutdown");
            return Task.CompletedTask;
        }

        void Initialise()
        {
            _serviceProvider.GetRequiredService<IRoomFacilitiesDataStore>();
            _serviceProvider.GetRequiredService<IConnectionDataStore>();
            _serviceProvider.GetRequiredService<ICredentialsDataStore>();
            _serviceProvider.GetRequiredService<IDeviceDataStore>();
            _serviceProvider.GetRequiredService<IUsersDataStore>();
            _serviceProvider.GetRequiredService<IEventDataStore>();
            _serviceProvider.GetRequiredService<INotificationsDataStore>();
            _serviceProvider.GetRequiredService<IFileStore>();

            _serviceProvider.GetRequiredService<LicenceService>().Initialise();
            _serviceProvider.GetRequiredService<IConnectorFactory>().LoadDescriptors(null);
        }
    }
}
