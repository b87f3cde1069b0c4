using Microsoft.AspNetCore.SignalR;

namespace Belrofen.Reserva.MediaAPI.Services
{
    /// <summary>
    /// SignalR hub. The content is not important, we only need the type.
    /// </summary>
    public class UpdateHub : Hub
    {
    }
}
