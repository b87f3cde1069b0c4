/*
 * A SignalR hub through which clients join and leave named groups, fetch manager notifications and
 * mark them read, and announce raised issues. Each method logs the request and passes the
 * connection's ConnectionAborted token to its awaited sends. Each then replies either to the
 * caller alone or to a group. Group membership is kept by SignalR's group manager rather than in
 * the hub. The issue broadcast goes to the group named in WebSocket configuration.
 */
using Microsoft.AspNetCore.SignalR;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.WebAPI.DTOs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Services
{
    using Microsoft.Extensions.Options;
    using Serilog;
    using static System.FormattableString;

    public class UpdateHub : Hub
    {
        private readonly NotificationsService _notificationsService;
        private readonly WebSocketConfig _groupsConfig;
        private readonly RoomFacilitiesService _roomFacilitiesService;

        public UpdateHub(NotificationsService notificationsService, RoomFacilitiesService roomFacilitiesService, IOptions<WebSocketConfig> webSocketConfig)
        {
            _notificationsService = notificationsService;
            _roomFacilitiesService = roomFacilitiesService;
            // Without options a default WebSocketConfig is used, so ClientsGroup then holds that
            // type's default value.
            if (webSocketConfig != null) _groupsConfig = webSocketConfig.Value;
            else _groupsConfig = new WebSocketConfig();
        }

        public override async Task OnConnectedAsync()
        {
            Log.Information("SignalR - New connection {Id}", Context.ConnectionId);
            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            Log.Information("SignalR - Disconnect connection {Id}", Context.ConnectionId);
            await base.OnDisconnectedAsync(exception);
        }

        public async Task AddToGroup(string groupName)
        {
            Log.Information("SignalR - Received AddToGroup request");

            var cancellationToken = Context.ConnectionAborted;
            // The join notice is sent after adding, so the joining client receives it along with
            // the existing members.
            await Groups.AddToGroupAsync(Context.ConnectionId, groupName, cancellationToken);

            var message = Invariant($"{Context.ConnectionId} has joined the group {groupName}.");
            await Clients.Group(groupName).SendAsync("Send", message, cancellationToken);
        }

        public async Task RemoveFromGroup(string groupName)
        {
            Log.Information("SignalR - Received RemoveFromGroup request");

            var cancellationToken = Context.ConnectionAborted;
            // Removing first means the leaving client does not receive its own leave notice,
            // unlike in the join case.
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, groupName, cancellationToken);

            var message = Invariant($"{Context.ConnectionId} has left the group {groupName}");
            await Clients.Group(groupName).SendAsync("Send", message, cancellationToken);
        }

        public async Task GetUnreadManagerNotifications(string users)
        {
            Log.Information("SignalR - Received GetUnreadManagerNotifications");

            var cancellationToken = Context.ConnectionAborted;
            var notifications = _notificationsService.GetUnreadManagerNotifications(users, cancellationToken);

            // Replies only to the calling connection with a count message and the list itself. The
            // users argument is passed to the notifications service unchanged.
            await Clients.Client(Context.ConnectionId).SendAsync("UnreadManagerNotifications", $"{Context.ConnectionId} has {notifications.Count} notifications", notifications, cancellationToken);
        }

        public async Task SetReadManagerNotification(string user, List<string> notifications)
        {
            Log.Information("SignalR - Received SetReadManagerNotification request");

            var cancellationToken = Context.ConnectionAborted;
            // Marks the given IDs as read for the user, then reads the unread list back so the
            // reply reflects the change.
            _notificationsService.SetReadManagerNotification(user, notifications, cancellationToken);

            var result = _notificationsService.GetUnreadManagerNotifications(user, cancellationToken);

            await Clients.Client(Context.ConnectionId).SendAsync("UnreadManagerNotifications", $"{Context.ConnectionId} has {result.Count} notifications", result, cancellationToken);
        }

        public async Task IssueRaised(string issueId)
        {
            Log.Information("SignalR - Received IssueRaised notification");

            var cancellationToken = Context.ConnectionAborted;
            AssetIssueDTO issue = _roomFacilitiesService.GetIssue(issueId);

            // Broadcasts only to the configured clients group, with whatever GetIssue returns for
            // the ID as the payload.
            await Clients.Group(_groupsConfig.ClientsGroup).SendAsync("IssueRaised", "A new issue has been raised: " + issueId, issue, cancellationToken);
        }
    }
}
