using System.Collections.Generic;

using Belrofen.Common;
using Belrofen.Model.Configuration;
using Belrofen.Model.Notifications;

using Serilog;

namespace Belrofen.Reserva.Notifications.Data
{
    /// <summary>
    /// Facade over one INotificationsDataStore picked by the factory; every call is forwarded
    /// unchanged, and the only added behaviour is debug logging on writes and dequeues.
    /// </summary>
    public class NotificationsData : INotificationsDataStore
    {
        private readonly INotificationsDataStore _notificationsDataStore;

        /// <summary>
        /// With the default LiteDb type, a null or empty name makes the file-backed store throw
        /// ArgumentNullException, so callers must supply a file name unless they choose
        /// LiteDbMemory.
        /// </summary>
        public NotificationsData(DataStoreType dataStoreType = DataStoreType.LiteDb, string name = null)
        {
            _notificationsDataStore = NotificationsDataStoreFactory.Create(dataStoreType,name);
        }

        /// <summary>
        /// dataStoreConfig must not be null; its DataStoreName is passed through as the file name
        /// for LiteDb stores.
        /// </summary>
        public NotificationsData(DataStore dataStoreConfig)
        {
            _notificationsDataStore = NotificationsDataStoreFactory.Create(dataStoreConfig.DataStoreType,dataStoreConfig.DataStoreName);
        }

        public int QueueCount => _notificationsDataStore.QueueCount;

        /// <summary>
        /// Returns the first notification from the head of queue, as per the notificationType
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        public NotificationBase Dequeue(NotificationType notificationType)
        {
            Log.Debug("Dequeuing notification - {NotificationType}", notificationType);
            return _notificationsDataStore.Dequeue(notificationType);
        }

        /// <summary>
        /// Adds the notification to the queue
        /// </summary>
        /// <param name="notification"></param>
        public void Enqueue(NotificationBase notification)
        {
            // Reads notification.NotificationType before forwarding, so a null notification throws
            // here rather than inside the store.
            Log.Debug("Enqueuing notification - {NotificationType}", notification.NotificationType);
            _notificationsDataStore.Enqueue(notification);

        }

        /// <summary>
        /// Gets the existing global notification settings
        /// </summary>
        /// <returns></returns>
        public NotificationSettings GetNotificationSettings() =>
            _notificationsDataStore.GetNotificationSettings();

        /// <summary>
        /// True once SetNotified has recorded this contact, contact type and item; the contact
        /// match ignores case.
        /// </summary>
        public bool HaveNotified(string contact, ContactType contactType, string itemId) =>
            _notificationsDataStore.HaveNotified(contact, contactType, itemId);

        /// <summary>
        /// Gets the notification at the head of the queue (doesnt remove it from the queue)
        /// </summary>
        /// <returns></returns>
        public NotificationBase Peek(NotificationType notificationType)
            => _notificationsDataStore.Peek(notificationType);

        /// <summary>
        /// Returns false, and stores nothing, when a manager notification with the same ItemId is
        /// already saved.
        /// </summary>
        public bool AddManagerNotification(NotificationBase notification) =>
            _notificationsDataStore.AddManagerNotification(notification);

        /// <summary>
        /// Gets any saved manager notifications
        /// </summary>
        /// <returns></returns>
        public List<NotificationBase> GetManagerNotifications() =>
            _notificationsDataStore.GetManagerNotifications();

        /// <summary>
        /// Gets any manager notifications that this user hasn't been sent
        /// </summary>
        /// <returns></returns>
        public List<NotificationBase> GetUnreadManagerNotifications(string user) =>
            _notificationsDataStore.GetUnreadManagerNotifications(user);

        /// <summary>
        /// Clears all the saved manager notifications
        /// </summary>
        public void ClearAllManagerNotifications() => _notificationsDataStore.ClearAllManagerNotifications();

        /// <summary>
        /// Removes saved manager notifications whose ItemId equals issueId; the queue and the
        /// notified records are left alone.
        /// </summary>
        public void ClearNotificationsForIssue(string issueId) =>
            _notificationsDataStore.ClearNotificationsForIssue(issueId);

        public void SetNotified(string contact, ContactType contactType, string itemId)
        {
            Log.Debug("Set item notified - {Contact} - {ContactType} - {ItemId}", contact, contactType, itemId);
            _notificationsDataStore.SetNotified(contact, contactType, itemId);
        }

        public void SetNotified(string contact, ContactType contactType, IList<string> itemIds)
        {
            // itemIds is logged as a whole collection, so a long list gives a long log entry.
            Log.Debug("Set item notified - {Contact} - {ContactType} - {ItemIds}", contact, contactType, itemIds);
            _notificationsDataStore.SetNotified(contact, contactType, itemIds);
        }
        /// <summary>
        /// Always drops notified records and manager notifications older than seven days; with
        /// resolvedIssues it also removes manager notifications for those items.
        /// </summary>
        public void Tidy(IList<string> resolvedIssues = null)
        {
            Log.Debug("Tidy notifications");
            _notificationsDataStore.Tidy(resolvedIssues);
        }

        /// <summary>
        /// Updates the global notifications settings in the database
        /// </summary>
        /// <param name="settings"></param>
        public void UpdateNotificationSettings(NotificationSettings settings)
        {
            Log.Debug("Add or update notification settings");
            _notificationsDataStore.UpdateNotificationSettings(settings);
        }
    }
}
