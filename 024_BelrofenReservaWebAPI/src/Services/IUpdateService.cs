/*
 * Declares asynchronous operations named for connection and licence events. It also covers
 * notification settings, sending notifications and password resets to contacts, restarting
 * services and syncing a connection's resources. Every method returns a Task and accepts an
 * optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.WebAPI.DTOs;
using System.Threading;

namespace Belrofen.Reserva.WebAPI.Services
{
    public interface IUpdateService
    {
        Task CreatedConnection(string id, CancellationToken cancellationToken = default);

        Task UpdateConnection(string id, CancellationToken cancellationToken = default);

        Task DeletedConnection(string id, CancellationToken cancellationToken = default);

        Task UpdateNotificationSettings(CancellationToken cancellationToken = default);

        Task SendNotification(string description, IList<Contact> contacts, CancellationToken cancellationToken = default);

        Task SendResetPasswordNotification(string newPassword, Contact contact, CancellationToken cancellationToken = default);
        
        Task IssueRaised(string id, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Licences are identified by int ids, while connections and issues use string ids.
        /// </summary>
        Task AddedLicence(int id, CancellationToken cancellationToken = default);
        
        Task DeletedLicence(int id, CancellationToken cancellationToken = default);
        
        Task RestartServices(CancellationToken cancellationToken = default);

        Task SyncConnectionResources(string id, CancellationToken cancellationToken = default);
    }
}
