/*
 * Keeps the worker connected to each SignalR hub listed in the "updateWsUrl" setting and routes
 * the hubs' messages to the connections, rooms, notifications, licence and analytics services.
 * StartAsync creates one connection per URL, each of which is recorded in a shared list, wired
 * with close, reconnect and message handlers, and then driven by StartSignalR until it is started
 * and has joined the configured server group. A connection that closes while marked running is
 * restarted after a short random delay, and an automatic reconnect joins the group again.
 * StopAsync cancels any retry loop, then stops and disposes every recorded connection. An issue
 * received on one hub is relayed to the other hubs.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Belrofen.Model.Notifications;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Runs as a hosted service, so the host calls StartAsync at startup and StopAsync at shutdown.
    /// </summary>
    internal class UpdatesHostedService : IHostedService
    {
        private readonly ConnectionsService _connectionsService;
        private readonly RoomsService _roomsService;
        private readonly NotificationsService _notificationsService;
        private readonly LicenceService _licenceService;
        private readonly AnalyticsService _analyticsService;
        private readonly IHostApplicationLifetime _hostApplicationLifetime;
        /// <summary>
        /// Decides whether the SignalR client writes its own logs to the console.
        /// </summary>
        private readonly bool _isDevelopmentEnv;
        /// <summary>
        /// Null when the setting is absent, which StartAsync treats the same as an empty list.
        /// </summary>
        private readonly IList<string> _updateWsUrls;
        /// <summary>
        /// Supplies ServerGroup, the group name that is joined after every start and reconnect.
        /// </summary>
        private readonly WebSocketConfig _webSocketConfig;
        /// <summary>
        /// Shared by the creation tasks, the close handlers, the issue relay and StopAsync;
        /// additions are made under a lock because connections are created concurrently.
        /// </summary>
        private readonly IList<UpdatesConnection> _updatesConnections = new List<UpdatesConnection>();

        /// <summary>
        /// Holds the state for one hub URL, which the start loop, the close handler and StopAsync
        /// all read and write.
        /// </summary>
        private class UpdatesConnection
        {
            public HubConnection HubConnection { get; set; }
            public string Url { get; set; }
            /// <summary>
            /// True only once the connection has started and joined the group. StartSignalR loops
            /// until it is true, and the Closed handler restarts the connection only while it is
            /// true.
            /// </summary>
            public bool Running { get; set; }
            /// <summary>
            /// Cancelling this token ends the start or restart loop that is currently retrying for
            /// this connection.
            /// </summary>
            public CancellationTokenSource StopReconnect { get; set; }
        }

        public UpdatesHostedService(ConnectionsService connectionsService, RoomsService roomsService, NotificationsService notificationsService, LicenceService licenceService, AnalyticsService analyticsService, IConfiguration config, IOptions<WebSocketConfig> webSocketConfig, IHostApplicationLifetime hostApplicationLifetime)
        {
            _connectionsService = connectionsService;
            _roomsService = roomsService;
            _notificationsService = notificationsService;
            _licenceService = licenceService;
            _analyticsService = analyticsService;
            _hostApplicationLifetime = hostApplicationLifetime;
            _updateWsUrls = config["updateWsUrl"]?.SplitAndTrim(';')?.ToList();
            // A missing options value falls back to a default configuration, so _webSocketConfig
            // is never null.
            _webSocketConfig = webSocketConfig?.Value ?? new WebSocketConfig();

            var environment = config["environment"];
            // The match is case-insensitive, so "development" and "Development" both count.
            _isDevelopmentEnv = string.Equals(environment, Microsoft.Extensions.Hosting.Environments.Development, StringComparison.OrdinalIgnoreCase);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            if (_updateWsUrls is null || _updateWsUrls.Count == 0)
            {
                Log.Information("No websockets configured.");
                return Task.CompletedTask;
            }

			// Each URL is connected in parallel, and StartAsync returns without waiting for any
			// connection, so an unreachable hub does not hold up host startup.
			Parallel.ForEach(_updateWsUrls, async url => { await CreateHubConnection(url, cancellationToken); });

            return Task.CompletedTask;
        }

        private async Task CreateHubConnection(string updateWsUrl, CancellationToken cancellationToken)
        {
            Log.Information("Connection to Websocket {WSURL}", updateWsUrl);

            var hubConnection = new HubConnectionBuilder()
                .WithUrl(updateWsUrl, options =>
                {
                    // Every request to the hub carries the header "x-updates: WorkerServices".
                    options.Headers.Add("x-updates", "WorkerServices");
                })
                .ConfigureLogging(logging =>
                {
                    // Outside development no logging providers are added here, so the client's own
                    // log output goes nowhere.
                    if (_isDevelopmentEnv)
                    {
                        logging.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Information);
                        logging.AddFilter("Microsoft.AspNetCore.SignalR", Microsoft.Extensions.Logging.LogLevel.Information);
                        logging.AddFilter("Microsoft.AspNetCore.Http.Connections", Microsoft.Extensions.Logging.LogLevel.Information);
                        // The HTTP connection category is limited to Critical, which hides its
                        // lower-level messages even in development.
                        logging.AddFilter("Microsoft.AspNetCore.Http.Connections.Client.HttpConnection", Microsoft.Extensions.Logging.LogLevel.Critical);
                        logging.AddConsole();
                    }
                })
                .WithAutomaticReconnect()
                .Build();

            // The token is linked to the startup token, so cancelling startup also ends the first
            // start loop.
            var updatesConnection = new UpdatesConnection { HubConnection = hubConnection, Url = updateWsUrl, StopReconnect = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken) };
            lock (_updatesConnections)
            {
                _updatesConnections.Add(updatesConnection);
            }

            // Fires when the connection closes for good, including after automatic reconnect gives
            // up. StopAsync clears Running before stopping, so a deliberate stop is not restarted.
            hubConnection.Closed += async (error) =>
            {
                if (updatesConnection.Running)
                {
                    // Replaces the token with one that is not linked to startup; StopAsync cancels
                    // whichever token is current.
                    updatesConnection.StopReconnect = new CancellationTokenSource();
                    Log.Warning(error, "SignalR connection closed on {Url} - {Message} - restarting", updateWsUrl, error?.Message);
                    // Next(0, 5) yields 0 to 4, so the restart waits 0, 1, 2, 3 or 4 seconds.
                    await Task.Delay(new Random().Next(0, 5) * 1000);
                    // Running must be false, otherwise StartSignalR would skip its loop and never
                    // restart the connection.
                    updatesConnection.Running = false;
                    await StartSignalR(updatesConnection, updatesConnection.StopReconnect.Token);
                }
            };

            // Automatic reconnect gives a new server connection, so the group is joined again.
            hubConnection.Reconnected += async (connectionId) =>
            {
                // Failures are logged here and not rethrown, so a failed rejoin leaves the
                // connection up but outside the group.
                try
                {
                    await hubConnection.SendAsync("AddToGroup", _webSocketConfig.ServerGroup);
                    Log.Information("SignalR joined group {ServerGroup} for {Url}", _webSocketConfig.ServerGroup, updateWsUrl);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Failed to join group {ServerGroup} on {Url} - {Message}", _webSocketConfig.ServerGroup, updateWsUrl, ex.Message);
                }
            };

            // Each server method name is bound to a handler; the handlers run with the default
            // cancellation token.
            hubConnection.On<string>("CreatedConnection", async id => await HandleConnectionCreated(id));
            hubConnection.On<string>("UpdatedConnection", async id => await HandleConnectionUpdated(id));
            hubConnection.On<string>("DeletedConnection", async id => await HandleConnectionDeleted(id));
            hubConnection.On<string>("SyncConnectionResources", async id => await HandleSyncConnectionResources(id));
            // The receiving connection is passed along so the relay can skip the hub the issue
            // came from.
            hubConnection.On<string>("IssueRaised", async id => await HandleIssueRaised(id, hubConnection));
            hubConnection.On<string>("NewEvent", async id => await HandleNewEvent(id));
            // Licence messages carry an int id, while the other id messages carry a string.
            hubConnection.On<int>("AddedLicence", async id => await HandleAddedLicence(id));
            hubConnection.On<int>("DeletedLicence", async id => await HandleDeletedLicence(id));
            hubConnection.On<string, IList<Contact>>("SendNotification", async (description, contacts) => await HandleGeneralNotification(description, contacts));
            hubConnection.On<string, Contact>("SendResetPasswordNotification", async (newPassword, contact) => await HandleResetPasswordNotification(newPassword, contact));
            hubConnection.On("NotificationSettingsChange", HandleNotificationsSettingsChange);
            hubConnection.On("Restart", HandleRestart);
            hubConnection.On<string>("Send", message => HandleSendMessage(message));

            // Waits until the first start and group join succeed or the token is cancelled.
            await StartSignalR(updatesConnection, updatesConnection.StopReconnect.Token);
        }

        /// <summary>
        /// Retries until the connection is running. For example, a failed start logs a warning,
        /// waits 5 seconds and tries again. If the start succeeds but AddToGroup fails, the next
        /// pass finds the state not Disconnected and retries only the join.
        /// </summary>
        private async Task StartSignalR(UpdatesConnection updatesConnection, CancellationToken cancellationToken)
        {
            while (!updatesConnection.Running)
            {
                try
                {
                    // Only a Disconnected connection is started; in any other state the loop goes
                    // straight to the group join.
                    if (updatesConnection.HubConnection.State == HubConnectionState.Disconnected)
                    {
                        await updatesConnection.HubConnection.StartAsync(cancellationToken);
                        Log.Information("SignalR connected to {Url}", updatesConnection.Url);
                    }

                    await updatesConnection.HubConnection.SendAsync("AddToGroup", _webSocketConfig.ServerGroup, cancellationToken);
                    // Set after joining the group, so a failure in AddToGroup retries the join on
                    // its next pass without a further StartAsync while the connection is up.
                    updatesConnection.Running = true;
                    Log.Information("SignalR joined group {ServerGroup} for {Url}", _webSocketConfig.ServerGroup, updatesConnection.Url);
                }
                catch when (cancellationToken.IsCancellationRequested)
                {
                    Log.Information("SignalR startup to {Url} cancelled", updatesConnection.Url);
                    break;
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Failed to connect to SignalR {Url} - {Message}", updatesConnection.Url, ex.Message);
                    try
                    {
                        // The 5-second pause is cancellable, so shutdown does not wait out the
                        // delay.
                        await Task.Delay(5000, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        Log.Information("SignalR startup to {Url} cancelled", updatesConnection.Url);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Connections are stopped one after another, each awaited before the next.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Every connection, including one still retrying, is stopped and disposed; all entries
            // are then dropped from the list.
            foreach (var updatesConnection in _updatesConnections)
            {
                // Cleared before stopping, so the Closed event that the stop raises does not start
                // a restart.
                updatesConnection.Running = false;

                // Ends any start or restart loop still retrying for this connection.
                updatesConnection.StopReconnect?.Cancel();

                if (updatesConnection.HubConnection != null)
                {
                    await updatesConnection.HubConnection.StopAsync(cancellationToken);
                }

                await updatesConnection.HubConnection.DisposeAsync();
                // The reference is dropped once the connection is disposed.
                updatesConnection.HubConnection = null;

                Log.Information("SignalR disconnected from {Url}", updatesConnection.Url);
            }

            // The list is emptied after every connection has been handled.
            _updatesConnections.Clear();
        }

        /// <summary>
        /// Each connection handler logs the id and passes it to the connections service with the
        /// default token.
        /// </summary>
        private async Task HandleConnectionCreated(string id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received connection {Id} created", id);

            await _connectionsService.Created(id, cancellationToken);
        }

        private async Task HandleConnectionUpdated(string id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received connection {Id} updated", id);

            await _connectionsService.Updated(id, cancellationToken);
        }

        private async Task HandleConnectionDeleted(string id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received connection {Id} deleted", id);

            await _connectionsService.Deleted(id, cancellationToken);
            // After a deletion the rooms service checks its event data again, and that call is not
            // awaited.
            _roomsService.CheckEventData();
        }

        private async Task HandleSyncConnectionResources(string id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received connection {Id} sync resources request", id);

            await _connectionsService.SyncConnectionResources(id, cancellationToken);
        }

        /// <summary>
        /// Each notification handler first hands the data to the notifications service and then
        /// calls ScheduleTaskNow.
        /// </summary>
        private async Task HandleGeneralNotification(string description, IList<Contact> contacts, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received general notification");

            await _notificationsService.HandleGeneralNotification(description, contacts, cancellationToken);
            await _notificationsService.ScheduleTaskNow(cancellationToken);
        }

        private async Task HandleResetPasswordNotification(string newPassword, Contact contact, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received reset password notification");

            await _notificationsService.HandleResetPasswordNotification(newPassword, contact, cancellationToken);
            await _notificationsService.ScheduleTaskNow(cancellationToken);
        }

        /// <summary>
        /// Besides recording the issue, sends it to every other connected hub. For example, with
        /// hubs A, B and C, an issue received on A is sent as "IssueRaised" to B and C.
        /// </summary>
        private async Task HandleIssueRaised(string id, HubConnection hub, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received issue {Id} raised", id);

            await _notificationsService.HandleIssueRaised(id, cancellationToken);
            await _notificationsService.ScheduleTaskNow(cancellationToken);

            foreach (var conn in _updatesConnections)
            {
                // The comparison is made against the hub that delivered the message, which is how
                // that hub is left out.
                if (!conn.HubConnection.Equals(hub))
                {
                    Log.Information("SignalR - Sending issue {Id} raised", id);
                    await conn.HubConnection.SendAsync("IssueRaised", id, cancellationToken);
                }
            }
        }

        private async Task HandleNewEvent(string id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received new event {Id}", id);

            await _notificationsService.HandleNewEvent(id, cancellationToken);
            await _notificationsService.ScheduleTaskNow(cancellationToken);
        }

        /// <summary>
        /// Registered with no arguments; it only asks the notifications service to check its
        /// settings again.
        /// </summary>
        private async Task HandleNotificationsSettingsChange()
        {
            Log.Information("SignalR - Received notification settings changed");

            await _notificationsService.CheckNotificationsSettings();
        }

        private async Task HandleAddedLicence(int id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received licence added. Id: {Id}", id);

            // The licence service is updated synchronously before the connections and analytics
            // services react to the change.
            _licenceService.HandleAddedLicence(id);
            await _connectionsService.HandleLicenceChange(cancellationToken);
            await _analyticsService.HandleLicenceChange(cancellationToken);
        }

        private async Task HandleDeletedLicence(int id, CancellationToken cancellationToken = default)
        {
            Log.Information("SignalR - Received licence deleted. Id: {Id}", id);

            _licenceService.HandleDeletedLicence(id);
            await _connectionsService.HandleLicenceChange(cancellationToken);
            await _analyticsService.HandleLicenceChange(cancellationToken);
        }

        /// <summary>
        /// Sets the restart flag before asking the host to stop, and the host's shutdown then calls
        /// StopAsync on this service.
        /// </summary>
        private void HandleRestart()
        {
            Log.Information("SignalR - Received restart service request");

            ProgramBase.RestartAftershutdown = true;
            _hostApplicationLifetime.StopApplication();
        }

        /// <summary>
        /// The message is only logged.
        /// </summary>
        private static void HandleSendMessage(string message)
        {
            Log.Information("SignalR - Received message: {message}", message);
        }
    }
}
