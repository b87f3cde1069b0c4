/*
 * Broadcasts issue and event notifications carrying an id to every client connected to UpdateHub.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class UpdateService
    {
        private readonly IHubContext<UpdateHub> _updateHub;

        public UpdateService(IHubContext<UpdateHub> updateHub)
        {
            _updateHub = updateHub;
        }

        /// <summary>
        /// Each method sends its own event name with the id as the only argument; a null hub
        /// context makes it a no-op.
        /// </summary>
        public async Task IssueRaised(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                await _updateHub.Clients.All.SendAsync("IssueRaised", id, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task NewEvent(string id, CancellationToken cancellationToken = default)
        {
            if (_updateHub != null)
            {
                await _updateHub.Clients.All.SendAsync("NewEvent", id, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
