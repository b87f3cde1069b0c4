/*
 * Starts and stops the worker's services as a .NET hosted service, resolving each one from the
 * injected service provider at the point it is needed. On start it clears a restart flag and hands
 * AppMutex.Initialise a callback. That callback loads the datastores, licence and connector
 * descriptors, runs and schedules the maintenance task, and starts the analytics monitor. After
 * that it loads connections and checks notification settings. On stop it shuts down the worker,
 * the notification queue and the analytics monitor, then removes the scheduled maintenance task by
 * the id saved when it was added.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WorkerService.Tasks;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Keeps only the provider and one task id as state; every other dependency is looked up on
    /// each call rather than held in fields.
    /// </summary>
    public class WorkerHostedService : IHostedService
    {
        /// <summary>
        /// Gap between scheduled maintenance runs; the schedule log prints it as TotalMinutes, so
        /// one day shows as 1440.
        /// </summary>
        private static readonly TimeSpan MaintenancePollInterval = TimeSpan.FromDays(1);

        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Set by StartMaintenanceTask once AddTask returns, and cleared by StopMaintenanceTask;
        /// null or empty means there is nothing scheduled to remove.
        /// </summary>
        private string _maintenancePollTaskId;

        public WorkerHostedService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // *ALWAYS* log startup - useful for determining when the Workerservice service started
            Log.Information("WorkerHostedService - Starting");

            // Cleared at the start of each StartAsync, before any other service is touched.
            ProgramBase.RestartAftershutdown = false;

            // The callback holds the initialisation, maintenance and analytics start-up; the
            // connections and notifications steps below run only after this await completes.
            await AppMutex.Initialise("Reserva_24fcaf54-1332-4fd4-aed4-0a079fd772d0", async () =>
            {
                // Runs first inside the callback, so stores, licence and descriptors are prepared
                // before the maintenance task and analytics monitor start.
                Initialise();

                await StartMaintenanceTask(cancellationToken);

                AnalyticsService analyticsService = _serviceProvider.GetRequiredService<AnalyticsService>();
                await analyticsService.StartMonitorTask(cancellationToken);

            });


            // Once all services are running, load and check settings
            ConnectionsService connectionsService = _serviceProvider.GetRequiredService<ConnectionsService>();
            await connectionsService.LoadData(cancellationToken);

            NotificationsService notificationsService = _serviceProvider.GetRequiredService<NotificationsService>();
            await notificationsService.CheckNotificationsSettings(cancellationToken);

            Log.Information("WorkerHostedService - Started");
        }

        private void Initialise()
        {
            // Touch the datastores that callers expect to be present, to force them to load and process their data
            _ = _serviceProvider.GetRequiredService<IRoomFacilitiesDataStore>();
            _ = _serviceProvider.GetRequiredService<IConnectionDataStore>();
            _ = _serviceProvider.GetRequiredService<ICredentialsDataStore>();
            _ = _serviceProvider.GetRequiredService<IDeviceDataStore>();
            _ = _serviceProvider.GetRequiredService<IEventDataStore>();
            _ = _serviceProvider.GetRequiredService<INotificationsDataStore>();
            _ = _serviceProvider.GetRequiredService<IFileStore>();

            LicenceService licenceService = _serviceProvider.GetRequiredService<LicenceService>();
            licenceService.Initialise();

            IConnectorFactory connectorFactory = _serviceProvider.GetRequiredService<IConnectorFactory>();
            connectorFactory.LoadDescriptors(null);
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // *ALWAYS* log shutdown - useful for determining when the Workerservice service stopped
            Log.Information("WorkerHostedService - Shutting down");

            // Stop (de)registering subscriptions
            WorkerService workerService = _serviceProvider.GetRequiredService<WorkerService>();
            await workerService.Shutdown(cancellationToken);

            // Stop processing any notifications from the queue
            NotificationsService notificationsService = _serviceProvider.GetRequiredService<NotificationsService>();
            await notificationsService.StopBackgroundQueueProcessing(cancellationToken);

            AnalyticsService analyticsService = _serviceProvider.GetRequiredService<AnalyticsService>();
            await analyticsService.StopMonitorTask(cancellationToken);

            // Removed last, after the worker, notification queue and analytics monitor have each
            // been awaited.
            await StopMaintenanceTask(cancellationToken);

            Log.Information("WorkerHostedService - Shutdown");
        }

        public async Task StartMaintenanceTask(CancellationToken cancellationToken = default)
        {
            RoomsService roomService = _serviceProvider.GetRequiredService<RoomsService>();
            DevicesService devicesService = _serviceProvider.GetRequiredService<DevicesService>();
            ConnectionsService connectionService = _serviceProvider.GetRequiredService<ConnectionsService>();
            WorkerService workerService = _serviceProvider.GetRequiredService<WorkerService>();
            NotificationsService notificationsService = _serviceProvider.GetRequiredService<NotificationsService>();

            // One task object serves both the immediate run and the repeating schedule, so its Id
            // is the one later passed to RemoveTask.
            var taskItem = new MaintenanceTask(roomService, devicesService, connectionService, notificationsService);

            // Run once immediately
            Log.Information("Run initial maintenance task");
            using ManagedTask t = await WorkerService.RunTaskNow(taskItem, cancellationToken);
            Log.Information("Maintenance task complete: {Status}", t.LastStatus);

            // Add a polling task that repeats regularly
            Log.Information("Schedule maintenance task, at {Interval} minute intervals", MaintenancePollInterval.TotalMinutes);
            // Scheduled only after the immediate run has finished and its status has been logged.
            await workerService.AddTask(taskItem, MaintenancePollInterval, false, cancellationToken);
            _maintenancePollTaskId = taskItem.Id;
        }

        public async Task StopMaintenanceTask(CancellationToken cancellationToken = default)
        {
            WorkerService workerService = _serviceProvider.GetRequiredService<WorkerService>();
            // Skips removal if StartMaintenanceTask never stored an id, and clearing the id
            // afterwards turns a second stop into a no-op.
            if (!string.IsNullOrEmpty(_maintenancePollTaskId))
            {
                Log.Information("Stop maintenance task");
                await workerService.RemoveTask(_maintenancePollTaskId, cancellationToken);
                _maintenancePollTaskId = null;
            }
        }
    }
}
