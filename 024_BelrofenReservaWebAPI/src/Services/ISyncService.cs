/*
 * Declares an asynchronous resource sync for a connection, with an optional force flag, and a read
 * of that connection's sync state as a DTO.
 */
using System.Threading;
using System.Threading.Tasks;
using Belrofen.Reserva.WebAPI.DTOs;

namespace Belrofen.Reserva.WebAPI.Services
{
    public interface ISyncService
    {
        Task SyncResources(string connectionId, bool force = false, CancellationToken cancellationToken = default);

        ConnectionSyncStateDTO GetConnectionSyncState(string connectionId);
    }
}
