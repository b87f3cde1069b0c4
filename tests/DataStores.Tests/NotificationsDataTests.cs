/*
 * Tests of the notifications store: a queue that dequeues by type in order of arrival, manager
 * alerts kept once per item and marked read per user, and a record of who was notified about which
 * item as which contact type.
 */
using Belrofen.Model.Configuration;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Notifications.Data;

namespace DataStores.Tests
{
    public class NotificationsDataTests
    {
        [Fact]
        public void NotificationsQueueByTypeAndManagerAlertsBecomeRead()
        {
            using var tmp = new TempDb();
            var store = new NotificationsData(DataStoreType.LiteDb, tmp.File("notifications.db"));

            store.Enqueue(new NotificationBase { ItemId = "i1", NotificationType = NotificationType.Issue });
            store.Enqueue(new NotificationBase { ItemId = "f1", NotificationType = NotificationType.Facility });
            store.Enqueue(new NotificationBase { ItemId = "i2", NotificationType = NotificationType.Issue });
            // QueueCount counts the queued notifications of every type.
            Assert.Equal(3, store.QueueCount);
            // Dequeue by type takes the oldest of that type, passing over the Facility entry.
            Assert.Equal("i1", store.Dequeue(NotificationType.Issue).ItemId);
            Assert.Equal("i2", store.Dequeue(NotificationType.Issue).ItemId);
            // Null when none of that type is left; the Facility entry still counts.
            Assert.Null(store.Dequeue(NotificationType.Issue));
            Assert.Equal(1, store.QueueCount);

            var alert = new NotificationBase { ItemId = "issue1", NotificationType = NotificationType.Issue };
            Assert.True(store.AddManagerNotification(alert));
            // A second alert for the same ItemId is refused, even though this one sets no type.
            Assert.False(store.AddManagerNotification(new NotificationBase { ItemId = "issue1" }));
            Assert.Single(store.GetUnreadManagerNotifications("admin"));

            // The web API marks alerts read as AppManager.
            store.SetNotified("admin", ContactType.AppManager, new[] { alert.Id });
            Assert.Empty(store.GetUnreadManagerNotifications("admin"));
            Assert.Single(store.GetUnreadManagerNotifications("other"));

            store.SetNotified("desk@example.com", ContactType.ServiceDesk, "issue1");
            // HaveNotified matches on the address, the contact type and the item together.
            Assert.True(store.HaveNotified("desk@example.com", ContactType.ServiceDesk, "issue1"));
            Assert.False(store.HaveNotified("desk@example.com", ContactType.Organiser, "issue1"));
        }
    }
}
