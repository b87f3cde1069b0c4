/*
 * Pushes change notifications to SignalR clients through an injected hub context. Each public
 * method logs the event with Serilog and then sends one named hub message with its arguments. Most
 * messages go to every connected client. The reset-password message goes only to the group named
 * by ServerGroup, and the issue message only to the group named by ClientsGroup. Group names are
 * read once in the constructor, so methods may be called in any order, and with a null hub context
 * every method returns without logging or sending.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Options;
using Belrofen.Model.Configuration;
using Belrofen.Model.Notifications;
using Serilog;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class UpdateService : IUpdateService
    {
        /// <summary>
        /// Shared by every method; when null, each method skips both its log line and its send.
        /// </summary>
        private readonly IHubContext<UpdateHub> _updateHub;
        /// <summary>
        /// Set in the constructor whether or not options were supplied, so the Group calls below
        /// always have a config object to read.
        /// </summary>
        private readonly WebSocketConfig _groupsConfig;

        public UpdateService(IHubContext<UpdateHub> updateHub, IOptions<WebSocketConfig> webSocketConfig)
        {
            _updateHub = updateHub;
            // Without an options wrapper, group names fall back to whatever a new WebSocketConfig
            // holds by default.
            if (webSocketConfig != null) _groupsConfig = webSocketConfig.Value;
            else _groupsConfig = new WebSocketConfig();
        }

        public async Task CreatedConnection(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending CreatedConnection");
                // The first string is the method name clients must register a handler for;
                // renaming it silently stops delivery to existing clients. ConfigureAwait(false)
                // avoids resuming on a captured context.
                await _updateHub.Clients.All.SendAsync("CreatedConnection", id, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task UpdateConnection(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending UpdatedConnection");
                // The event name is UpdatedConnection, not the method's own name, so clients
                // listen for that.
                await _updateHub.Clients.All.SendAsync("UpdatedConnection", id, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task DeletedConnection(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending DeletedConnection");
                await _updateHub.Clients.All.SendAsync("DeletedConnection", id, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task UpdateNotificationSettings(CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending NotificationSettingsChange");
                // Sends no payload, so clients only learn that the settings changed and must fetch
                // them themselves.
                await _updateHub.Clients.All.SendAsync("NotificationSettingsChange", cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task SendNotification(string description, IList<Contact> contacts, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending SendNotification");
                // description and contacts arrive at clients as two arguments in this order.
                await _updateHub.Clients.All.SendAsync("SendNotification", description, contacts, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task SendResetPasswordNotification(string newPassword, Contact contact, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending SendResetPasswordNotification");
                // Only connections in the ServerGroup receive the new password and contact.
                await _updateHub.Clients.Group(_groupsConfig.ServerGroup).SendAsync("SendResetPasswordNotification", newPassword, contact, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task IssueRaised(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending IssueRaised");
                // Limited to the ClientsGroup, unlike the broadcasts elsewhere.
                await _updateHub.Clients.Group(_groupsConfig.ClientsGroup).SendAsync("IssueRaised", id, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task AddedLicence(int id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending AddedLicence");
                // The licence id is an int, while connection ids are strings.
                await _updateHub.Clients.All.SendAsync("AddedLicence", id, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task DeletedLicence(int id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending DeletedLicence");
                await _updateHub.Clients.All.SendAsync("DeletedLicence", id, cancellationToken).ConfigureAwait(false);
            }
        }
        public async Task RestartServices(CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending Restart");
                // The client event is named Restart and carries no arguments.
                await _updateHub.Clients.All.SendAsync("Restart", cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task SyncConnectionResources(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                Log.Information("SignalR - Sending SyncConnectionResources");
                // Broadcast to all clients with the connection id as its only argument.
                await _updateHub.Clients.All.SendAsync("SyncConnectionResources", id, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
