/*
 * Keeps this service connected as a SignalR client to each configured update hub and reacts to the
 * messages received there. StartAsync starts one connection per URL; each joins the configured
 * server group, and its handlers pass licence additions and deletions to LicenceService, stop the
 * host for a restart, or log a message. A per-connection Running flag separates an expected
 * shutdown from a dropped link: the Closed handler restarts the connection only while Running is
 * set, and StopAsync clears it before stopping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Belrofen.Reserva.MediaAPI.Services
{
    
    internal class UpdatesHostedService : IHostedService
    {
        private readonly LicenceService _licenceService;
        private readonly IHostApplicationLifetime _hostApplicationLifetime;
        private readonly bool _isDevelopmentEnv;

        /// <summary>
        /// One entry per URL, added as each connection is built and emptied by StopAsync.
        /// </summary>
        private readonly IList<UpdatesConnection> _updatesConnections = new List<UpdatesConnection>();

        private readonly IList<string> _updateWsUrls;
        private readonly WebSocketConfig _webSocketConfig;

        public UpdatesHostedService(LicenceService licenceService, IConfiguration config, IHostApplicationLifetime hostApplicationLifetime, IOptions<WebSocketConfig> webSocketConfig)
        {
            _licenceService = licenceService;
            _hostApplicationLifetime = hostApplicationLifetime;
            // Semicolon-separated URLs from the "updateWsUrl" setting; a missing setting leaves
            // this null and StartAsync then connects nowhere.
            _updateWsUrls = config["updateWsUrl"]?.SplitAndTrim(';')?.ToList();
            _webSocketConfig = webSocketConfig?.Value ?? new WebSocketConfig();

            // environment name or null/empty for production
            string env = config["environment"];
            // Only the Development environment, compared ignoring case, turns on console logging
            // for the SignalR client.
            _isDevelopmentEnv = string.Equals(env, Environments.Development, StringComparison.OrdinalIgnoreCase);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            if (_updateWsUrls == null || _updateWsUrls.Count == 0)
            {
                Log.Information("No websockets configured.");
                return Task.CompletedTask;
            }
            
            // The lambda is async, so each URL's connection attempt carries on in the background
            // and StartAsync returns without waiting for any of them to connect.
            Parallel.ForEach(_updateWsUrls, async url =>
            {
                await CreateHubConnection(url, cancellationToken);
            });
            
            return Task.CompletedTask;
        }

        private async Task CreateHubConnection(string updateWsUrl, CancellationToken cancellationToken)
        {
            Log.Information("Connection to Websocket {WSURL}", updateWsUrl);
            
            // Trick: the LB is used to route update messages only to MediaAPI. This header is used to track the group 
            var hubConnection = new HubConnectionBuilder()
                .WithUrl(updateWsUrl, options =>
                {
                    options.Headers.Add("x-updates", "MediaAPI");
                })
                .ConfigureLogging(logging =>
                {
                    if (_isDevelopmentEnv)
                    {
                        logging.SetMinimumLevel(LogLevel.Information);
                        logging.AddFilter("Microsoft.AspNetCore.SignalR", LogLevel.Information);
                        logging.AddFilter("Microsoft.AspNetCore.Http.Connections", LogLevel.Information);
                        logging.AddFilter("Microsoft.AspNetCore.Http.Connections.Client.HttpConnection", LogLevel.Critical);
                        logging.AddConsole();
                    }
                })
                .WithAutomaticReconnect()
                .Build();

            var updatesConnection = new UpdatesConnection
            {
                HubConnection = hubConnection,
                Url = updateWsUrl
            };
            // Registered before the first start so StopAsync can reach the connection once it is
            // running.
            _updatesConnections.Add(updatesConnection);

            hubConnection.Closed += async (error) =>
            {
                // Trick: Discard 'manual' closed connection
                if (!updatesConnection.Running)
                    return;

                // A fresh token source per close lets StopAsync cancel this reconnect loop.
                updatesConnection.StopReconnect = new CancellationTokenSource();
                
                Log.Warning(error, "SignalR connection closed on {Url} - {Message} - restarting", updateWsUrl, error?.Message);
                // Waits 0 to 4 whole seconds, since Next excludes its upper bound of 5.
                await Task.Delay(new Random().Next(0, 5) * 1000); // random back off if broker up and restart served MediaAPI, avoid to see logs from disconnect-reconnect-disconnect
                // Running must be cleared here, or StartSignalR's loop would not run at all.
                updatesConnection.Running = false;
                await StartSignalR(updatesConnection, updatesConnection.StopReconnect.Token);
            };

            // setup our handlers
            hubConnection.On<int>("AddedLicence", (id) => HandleAddedLicence(id));
            hubConnection.On<int>("DeletedLicence", (id) => HandleDeletedLicence(id));
            hubConnection.On("Restart", () => HandleRestart());
            hubConnection.On<string>("Send", (message) => HandleSendMessage(message));

            await StartSignalR(updatesConnection, cancellationToken);
        }

        /// <summary>
        /// Retries every 5 seconds until a start succeeds or the token is cancelled; Running is set
        /// once connected, then the connection asks to join the server group from WebSocketConfig.
        /// </summary>
        private async Task StartSignalR(UpdatesConnection updatesConnection, CancellationToken cancellationToken)
        {
            while (!updatesConnection.Running)
            {
                try
                {
                    await updatesConnection.HubConnection.StartAsync(cancellationToken);
                    Log.Information("SignalR connected to {Url}", updatesConnection.Url);
                    updatesConnection.Running = true;

                    await updatesConnection.HubConnection.SendAsync("AddToGroup", _webSocketConfig.ServerGroup, cancellationToken);
                    Log.Information("SignalR joined group {ServerGroup} for {Url}", _webSocketConfig.ServerGroup, updatesConnection.Url);
                }
                catch when (cancellationToken.IsCancellationRequested)
                {
                    Log.Information("SignalR startup to {Url} cancelled", updatesConnection.Url);
                    break;
                }
                catch(Exception e)
                {
                    Log.Warning(e, "Failed to connect to SignalR {Url} - {Message}", updatesConnection.Url, e.Message);
                    await Task.Delay(5000, cancellationToken); // cool down
                }
            }
        }

        /// <summary>
        /// Clearing Running first makes the Closed event raised by StopAsync count as expected, so
        /// no restart follows, and cancelling StopReconnect ends any pending reconnect loop. Only
        /// connections marked Running are stopped and disposed; the list is then emptied.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            foreach (var updatesConnection in _updatesConnections.Where(u => u.Running))
            {
                // Trick: Signals we are disconnecting normally
                updatesConnection.Running = false;

                // stop any failed retries
                updatesConnection.StopReconnect?.Cancel();

                if (updatesConnection.HubConnection != null)
                    await updatesConnection.HubConnection.StopAsync(cancellationToken);

                await updatesConnection.HubConnection.DisposeAsync();
                updatesConnection.HubConnection = null;
                Log.Information("SignalR disconnected from {Url}", updatesConnection.Url);
            }

            _updatesConnections.Clear();
        }

        private void HandleAddedLicence(int id)
        {
            Log.Information("SignalR - Received licence added. Id: {Id}", id);
            _licenceService.HandleAddedLicence(id);
        }

        private void HandleDeletedLicence(int id)
        {
            Log.Information("SignalR - Received licence deleted. Id: {Id}", id);
            _licenceService.HandleDeletedLicence(id);
        }

        private void HandleRestart()
        {
            Log.Information("SignalR - Received restart service request");
            // The flag is set before StopApplication so it is already in place when the host shuts
            // down.
            ProgramBase.RestartAftershutdown = true;
            _hostApplicationLifetime.StopApplication();
        }

        private static void HandleSendMessage(string message)
        {
            Log.Information("SignalR - Received message: {message}", message);
        }

        /// <summary>
        /// Per-URL state shared by the start loop, the Closed handler and StopAsync.
        /// </summary>
        class UpdatesConnection
        {
            public HubConnection HubConnection { get; set; }
            public string Url { get; set; }
            public bool Running { get; set; }
            public CancellationTokenSource StopReconnect { get; set; }
        }
    }
}
