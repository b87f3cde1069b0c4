using System.Collections.Generic;
using Belrofen.Model.Notifications;

namespace Belrofen.Common
{
    /// <summary>
    /// Data store for notifications
    /// </summary>
    public interface INotificationsDataStore
    {
        /// <summary>
        /// Get the Notification settings
        /// </summary>
        /// <returns></returns>
        NotificationSettings GetNotificationSettings();
        /// <summary>
        /// Update the Notification settings
        /// </summary>
        /// <returns></returns>
        void UpdateNotificationSettings(NotificationSettings settings);
        /// <summary>
        /// Enqueue a notification
        /// </summary>
        /// <param name="notification"></param>
        void Enqueue(NotificationBase notification);
        /// <summary>
        /// Peek the first notification
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        NotificationBase Peek(NotificationType notificationType);
        /// <summary>
        /// Dequeue the first notification
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        NotificationBase Dequeue(NotificationType notificationType);
        /// <summary>
        /// Number of queued notifications
        /// </summary>
        int QueueCount { get; }

        /// <summary>
        /// Add a notification for the ManagerConsole
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        bool AddManagerNotification(NotificationBase notification);
        /// <summary>
        /// Get manager notifications 
        /// </summary>
        /// <returns></returns>
        List<NotificationBase> GetManagerNotifications();
        /// <summary>
        /// Get unread manager notifications 
        /// </summary>
        /// <returns></returns>
        List<NotificationBase> GetUnreadManagerNotifications(string user);

        /// <summary>
        /// Clear all manager notifications
        /// </summary>
        void ClearAllManagerNotifications();

        /// <summary>
        /// Clear notifications for an issue
        /// </summary>
        /// <param name="issueId"></param>
        void ClearNotificationsForIssue(string issueId);

        /// <summary>
        /// Record that the contact have been notified
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="contactType"></param>
        /// <param name="itemId"></param>
        void SetNotified(string contact, ContactType contactType, string itemId);
        /// <summary>
        /// Record that the contacts have been notified
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="contactType"></param>
        /// <param name="itemIds"></param>
        void SetNotified(string contact, ContactType contactType, IList<string> itemIds);
        /// <summary>
        /// Have we notifiedthis contact
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="contactType"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        bool HaveNotified(string contact, ContactType contactType, string itemId);

        /// <summary>
        /// Tidy up old stuff
        /// </summary>
        /// <param name="resolvedIssues">Set of issueIds that have now be resolved</param>
        void Tidy(IList<string> resolvedIssues = null);
    }
}
