/*
 * Starts the application when the host starts: it logs, sets ProgramBase.RestartAftershutdown to
 * false, and passes a fixed name and a callback that runs Initialise to AppMutex.Initialise.
 * Initialise resolves the data stores from the service provider, then brings up the licence,
 * connector, credentials and themes services in that order. Stopping does nothing but log two
 * lines.
 */
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Serilog;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class AppHostedService : IHostedService
    {
        private readonly IServiceProvider _serviceProvider;

        public AppHostedService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            Log.Information("AppHostedService - Starting");

            // This flag is set before the AppMutex call, so it has its value by the time the
            // initialisation callback can run.
            ProgramBase.RestartAftershutdown = false;

            // Initialise is synchronous, so the callback wraps it and returns an already completed
            // task.
            await AppMutex.Initialise("Reserva_24fcaf54-1332-4fd4-aed4-0a079fd772d0",
                () =>
                {
                    Initialise();
                    return Task.CompletedTask;
                });

            Log.Information("AppHostedService - Started");
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            Log.Information("AppHostedService - Shutting down");

            Log.Information("AppHostedService - Shutdown");

            return Task.CompletedTask;
        }

        private void Initialise()
        {
            // These stores are resolved but not used here. GetRequiredService throws if a store is
            // not registered, so a missing registration fails at startup.
            var roomFacilitiesDataStore = _serviceProvider.GetRequiredService<IRoomFacilitiesDataStore>();
            var connectionDataStore = _serviceProvider.GetRequiredService<IConnectionDataStore>();
            var credentialsDataStore = _serviceProvider.GetRequiredService<ICredentialsDataStore>();
            var deviceDataStore = _serviceProvider.GetRequiredService<IDeviceDataStore>();
            var userDataStore = _serviceProvider.GetRequiredService<IUsersDataStore>();
            var eventDataStore = _serviceProvider.GetRequiredService<IEventDataStore>();
            var fileStore = _serviceProvider.GetRequiredService<IFileStore>();

            // Initialisation order: licence first, then connector descriptors, then credentials,
            // then themes.
            var licenceService = _serviceProvider.GetRequiredService<LicenceService>();
            licenceService.Initialise();

            var connectorFactory = _serviceProvider.GetRequiredService<IConnectorFactory>();
            connectorFactory.LoadDescriptors(null);

            var credentialsService = _serviceProvider.GetRequiredService<CredentialsService>();
            credentialsService.Initialise();

            var themesService = _serviceProvider.GetRequiredService<ThemesService>();
            themesService.Initialise();
        }
    }
}
