namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Section webSocketConfig: SignalR group names of the services and of the clients.
    /// </summary>
    public class WebSocketConfig
    {
        public string ServerGroup { get; set; } = "servers";

        public string ClientsGroup { get; set; } = "clients";
    }
}
