/*
 * Keeps notification data in LiteDB: one global settings document, a queue read per
 * NotificationType, manager notifications, and notified rows that link a contact and contact type
 * to an item id. Each public member takes the Lock object for its database, opens a new
 * LiteDatabase, does its work and disposes it, and rethrows any LiteException as
 * NotificationsDataException. File-backed instances share lock objects through static fields keyed
 * by file path, so instances on the same path serialize their calls, while an in-memory instance
 * locks on its own MemoryStream. The file constructor runs InitDatabase before any other call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using LiteDB;

using Belrofen.Common;
using Belrofen.Model.Notifications;

namespace Belrofen.Reserva.Notifications.Data
{
    internal class NotificationsDataStoreLiteDb : INotificationsDataStore
    {
        #region Private Fields

        /// <summary>
        /// Shared by every instance in the process, it maps a file path to that path's lock object.
        /// Lock adds entries under _lock, and nothing removes them.
        /// </summary>
        private static readonly Dictionary<string, object> _locks = new Dictionary<string, object>();
        private static readonly object _lock = new object();
        /// <summary>
        /// Paths that InitDatabase treats as already set up; a path found here makes it return
        /// before it opens the database.
        /// </summary>
        private static readonly HashSet<string> _initialised = new HashSet<string>();
        /// <summary>
        /// Schema level written to the database's UserVersion. A stored value below this makes
        /// InitDatabase create the notified indexes.
        /// </summary>
        private const int DatabaseVersion = 1;
        private readonly string _connectionString;

        private const string NotificationSettingsCollection = "notification_settings";
        private const string NotificationQueueCollection = "notification_queue";
        private const string NotificationManagerCollection = "notification_manager";
        private const string NotifiedCollection = "notified";
        /// <summary>
        /// The constructor used sets exactly one of _dbFile and _dbMem, and the code tests _dbMem
        /// for null to choose memory or file mode.
        /// </summary>
        private readonly string _dbFile;
        private readonly MemoryStream _dbMem;

        #endregion

        #region Constructors

        public NotificationsDataStoreLiteDb(string dbFile)
        {
            if (string.IsNullOrEmpty(dbFile))
            {
                throw new ArgumentNullException(nameof(dbFile));
            }
            _dbFile = dbFile;

            // Shared connection mode lets several LiteDatabase objects open this file, since every
            // call here opens and disposes its own.
            _connectionString = $"filename={dbFile};Connection=shared";

            // Index setup runs at construction, so the first query already finds the Contact and
            // ItemId indexes on the notified collection.
            InitDatabase();
        }

        public NotificationsDataStoreLiteDb()
        {
            // The in-memory store only creates its stream, and every GetDatabase call opens a new
            // LiteDatabase over this same stream.
            _dbMem = new MemoryStream();
        }

        #endregion

        #region Additional Functions

        /// <summary>
        /// Holds the per-database lock while it checks _initialised and the stored UserVersion, so
        /// two instances on one path do not build the indexes at the same time.
        /// </summary>
        internal void InitDatabase()
        {
            lock (Lock)
            {
                // A null path maps to the empty key, the same key Lock uses for it.
                var key = _dbFile ?? "";
                if (_initialised.Contains(key))
                {
                    return;
                }

                using var db = GetDatabase();
                // A new file reads UserVersion 0, so with DatabaseVersion 1 the indexes are
                // created and version 1 is saved, while a file already at 1 is left alone.
                if (db.UserVersion < DatabaseVersion)
                {
                    var notified = db.GetCollection<Notified>(NotifiedCollection);
                    EnsureIndexes(notified);

                    db.UserVersion = DatabaseVersion;
                }
            }
        }

        private static void EnsureIndexes(ILiteCollection<Notified> collection)
        {
            // Non-unique indexes fit here because one contact has many notified rows and one item
            // is notified to many contacts; SetNotified and HaveNotified filter on these fields.
            collection.EnsureIndex(d => d.Contact, false);
            collection.EnsureIndex(d => d.ItemId, false);
        }

        /// <summary>
        /// Memory mode returns its own stream, so each memory instance has its own lock. File mode
        /// returns one object per exact path string, so "a.db" and "./a.db" get different locks.
        /// </summary>
        protected object Lock
        {
            get
            {
                if (_dbMem != null)
                {
                    return _dbMem;
                }

                var key = _dbFile ?? "";
                // Creating and reading entries in the static dictionary happens under the
                // process-wide _lock, because instances on different paths can reach it at once.
                lock (_lock)
                {
                    if (!_locks.TryGetValue(key, out var dbLock))
                    {
                        dbLock = new object();
                        _locks.Add(key, dbLock);
                    }

                    return dbLock;
                }
            }
        }

        private LiteDatabase GetDatabase()
        {
            if (_dbMem != null)
            {
                // UtcDate makes LiteDB return stored DateTime values as UTC rather than local
                // time, which matches the DateTime.UtcNow values this class writes and compares in
                // Tidy.
                return new LiteDatabase(_dbMem)
                {
                    UtcDate = true
                };
            }
            return new LiteDatabase(_connectionString)
            {
                UtcDate = true
            };
        }
        #endregion

        #region Notification Settings
        /// <summary>
        /// Gets the existing global notification settings
        /// </summary>
        /// <returns></returns>
        public NotificationSettings GetNotificationSettings()
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationSettings = db.GetCollection<NotificationSettings>(NotificationSettingsCollection);
                    // Settings are kept as one document. FindOne with Query.All returns it, or
                    // null before UpdateNotificationSettings has stored any.
                    return notificationSettings.FindOne(Query.All());
                }
            }
            catch (LiteException e)
            {
                // Only LiteException is wrapped here, keeping its message and the original as the
                // inner exception, so other exceptions pass through unchanged.
                throw new NotificationsDataException("Failed to get notification settings in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Updates the global notifications settings in the database
        /// </summary>
        /// <param name="settings"></param>
        public void UpdateNotificationSettings(NotificationSettings settings)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationSettings = db.GetCollection<NotificationSettings>(NotificationSettingsCollection);

                    var existingSettings = notificationSettings.FindOne(Query.All());

                    // With no stored settings, the caller's Id is kept if present, otherwise a new
                    // ObjectId string is made, and both dates get the same time.
                    if (existingSettings == null)
                    {
                        if (string.IsNullOrEmpty(settings.Id))
                        {
                            settings.Id = ObjectId.NewObjectId().ToString();
                        }
                        settings.CreationDate = settings.ModifiedDate = DateTime.UtcNow;
                    }
                    else
                    {
                        // Copying the stored Id makes Upsert replace the existing document instead
                        // of adding a second one, and CreationDate keeps its first value.
                        settings.Id = existingSettings.Id;
                        settings.CreationDate = existingSettings.CreationDate;
                        settings.ModifiedDate = DateTime.UtcNow;
                    }

                    // Upsert inserts when the Id is new and replaces otherwise. The caller's
                    // object keeps the Id and dates set above.
                    notificationSettings.Upsert(settings);
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to update notification settings in database: " + e.Message, e);
            }
        }
        #endregion

        #region Manager Notifications
        /// <summary>
        /// Adds a notification to the queue manager collection
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        public bool AddManagerNotification(NotificationBase notification)
        {
            // ItemId is the duplicate key, so an empty one is refused before the database is
            // opened.
            if (string.IsNullOrEmpty(notification.ItemId))
            {
                throw new ArgumentNullException(nameof(notification.ItemId));
            }

            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationManagerCollection);

                    // At most one manager notification is kept per ItemId: if one exists the call
                    // stores nothing and returns false, otherwise it assigns a new Id, inserts and
                    // returns true.
                    var existing = (notificationCollection.Query().Where(i => i.ItemId == notification.ItemId)).ToList();

                    var exists = existing.Any();
                    if (!exists)
                    {
                        // The incoming Id is replaced, so callers must read the stored Id from the
                        // object after the call.
                        notification.Id = ObjectId.NewObjectId().ToString();
                        notificationCollection.Insert(notification);
                    }
                    return !exists;
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to queue notification in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Clears all the saved manager notifications
        /// </summary>
        public void ClearAllManagerNotifications()
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationManagerCollection);
                    notificationCollection.DeleteAll();

                    var notifiedCollection = db.GetCollection<Notified>(NotifiedCollection);
                    // Manager notified rows are removed along with the notifications they refer
                    // to, while rows for other contact types stay.
                    notifiedCollection.DeleteMany(n => n.ContactType == ContactType.Manager);

                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to clear manager notifications in database: " + e.Message, e);
            }
        }

        public void ClearNotificationsForIssue(string issueId)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationManagerCollection);
                    // Matches on ItemId, not Id, so every manager notification for the issue is
                    // removed. Notified rows stay until Tidy ages them out.
                    notificationCollection.DeleteMany(n => n.ItemId == issueId);
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to clear notification in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Gets an unread notificationfrom the manager queue collection
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public List<NotificationBase> GetUnreadManagerNotifications(string user)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();

                    var notifiedCollection = db.GetCollection<Notified>(NotifiedCollection);
                    // The user match ignores case. The ItemId values collected here are compared
                    // below with each notification's Id, so a manager notification counts as read
                    // only when SetNotified was given its Id.
                    var alreadyNotified = (notifiedCollection.Query().Where(n => n.Contact.Equals(user, StringComparison.InvariantCultureIgnoreCase) && n.ContactType == ContactType.Manager)
                        ).Select(n => n.ItemId).ToList();

                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationManagerCollection);

                    // Returns unread notifications oldest CreationDate first, or an empty list
                    // when the user has read them all.
                    return (notificationCollection.Query()
                        .Where(n => !alreadyNotified.Contains(n.Id))
                        .OrderBy(k => k.CreationDate, Query.Ascending)).ToList();

                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to get manager notification in database: " + e.Message, e);
            }
        }
        public void SetNotified(string contact, ContactType contactType, string itemId)
        {
            // Wraps the one id in an array so the batch overload does the checks and the insert.
            SetNotified(contact, contactType, new[] { itemId });
        }

        public void SetNotified(string contact, ContactType contactType, IList<string> itemIds)
        {
            if (string.IsNullOrEmpty(contact))
            {
                throw new ArgumentNullException(nameof(contact));
            }

            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();

                    var notifiedCollection = db.GetCollection<Notified>(NotifiedCollection);
                    // Loads the rows already stored for this contact, contact type and any of the
                    // ids, matching the contact without regard to case.
                    var notified = (notifiedCollection.Query().Where(n => n.Contact.Equals(contact, StringComparison.InvariantCultureIgnoreCase) && n.ContactType == contactType && itemIds.Contains(n.ItemId))).ToList();
                    // Fewer rows than ids means some are missing. With ids a, b and c and a stored
                    // row for a, rows for b and c are inserted. Repeated ids count twice, so ids
                    // a, a with nothing stored insert two rows for a.
                    if (notified.Count < itemIds.Count)
                    {
                        var missing = itemIds.Where(id => !notified.Any(n => n.ItemId == id)).Select(id => new Notified
                        {
                            Contact = contact,
                            ContactType = contactType,
                            ItemId = id
                        });

                        // Insert takes the whole sequence in one call. The Any check skips an
                        // empty insert, which happens when only repeated ids made the count fall
                        // short.
                        if (missing.Any())
                        {
                            notifiedCollection.Insert(missing);
                        }
                    }
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to add to notified collection in database: " + e.Message, e);
            }
        }

        public bool HaveNotified(string contact, ContactType contactType, string itemId)
        {
            if (string.IsNullOrEmpty(contact))
            {
                throw new ArgumentNullException(nameof(contact));
            }

            if (string.IsNullOrEmpty(itemId))
            {
                throw new ArgumentNullException(nameof(itemId));
            }

            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();

                    var notifiedCollection = db.GetCollection<Notified>(NotifiedCollection);

                    // True when a row matches the contact without regard to case, plus the exact
                    // contact type and the exact item id.
                    return notifiedCollection.Exists(n =>
                        n.Contact.Equals(contact, StringComparison.InvariantCultureIgnoreCase) &&
                        n.ContactType == contactType && n.ItemId == itemId);

                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to query notified collection in database: " + e.Message, e);
            }
        }

        public void Tidy(IList<string> resolvedIssues = null)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();

                    var notifiedCollection = db.GetCollection<Notified>(NotifiedCollection);
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationManagerCollection);
                    var utcNow = DateTime.UtcNow;

                    // Manager notifications and notified rows older than seven days are removed,
                    // so a run at noon on day 10 keeps only records created at or after noon on
                    // day 3. The queue and the settings are not touched.
                    notifiedCollection.DeleteMany(n => n.CreationDate < utcNow.AddDays(-7));
                    notificationCollection.DeleteMany(n => n.CreationDate < utcNow.AddDays(-7));

                    // clear any issuesnotifications that have been resolved
                    if (resolvedIssues != null)
                    {
                        // Resolved issues are matched on ItemId, which removes every manager
                        // notification for each listed issue.
                        notificationCollection.DeleteMany(n => resolvedIssues.Contains(n.ItemId));
                    }
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to run tidy on database: " + e.Message, e);
            }
        }
        #endregion

        #region Notification Queu
        /// <summary>
        /// Returns the first notification from the head of queue, as per the notificationType
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        public NotificationBase Dequeue(NotificationType notificationType)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();

                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationQueueCollection);

                    // The head of the queue is the lowest Id of the requested type. Enqueue sets
                    // Ids from ObjectId, whose string starts with its creation time, so the order
                    // roughly follows enqueue time. Finding and deleting under one lock keeps two
                    // callers in this process from taking the same item.
                    var notification = (notificationCollection.Query().Where(i => i.NotificationType == notificationType).OrderBy(k => k.Id, Query.Ascending)).FirstOrDefault();
                    if (notification != null)
                    {
                        notificationCollection.Delete(notification.Id);
                    }
                    // Returns null when no notification of this type is queued.
                    return notification;
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to deque notification in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Gets the notification at the head of the notification queue
        /// </summary>
        /// <returns></returns>
        public NotificationBase Peek(NotificationType notificationType)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationQueueCollection);

                    // Runs the same query as Dequeue but removes nothing, so the next Dequeue of
                    // this type returns this notification unless another caller takes it first.
                    return (notificationCollection.Query().Where(i => i.NotificationType == notificationType).OrderBy(k => k.Id, Query.Ascending)).FirstOrDefault();
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to peek notification queue in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Gets the notification queue count
        /// </summary>
        public int QueueCount
        {
            get
            {
                try
                {
                    lock (Lock)
                    {
                        using var db = GetDatabase();
                        var notificationCollection = db.GetCollection<NotificationBase>(NotificationQueueCollection);
                        // Counts notifications of every type, unlike Peek and Dequeue, which
                        // filter by type.
                        return notificationCollection.Count();
                    }
                }
                catch (LiteException e)
                {
                    throw new NotificationsDataException("Failed to get notification queue count in database: " + e.Message, e);
                }
            }
        }

        /// <summary>
        /// Adds the notification to the queue
        /// </summary>
        /// <param name="notification"></param>
        public void Enqueue(NotificationBase notification)
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationQueueCollection);

                    // Any Id the caller set is replaced, and the new ObjectId fixes the item's
                    // place in the queue order.
                    notification.Id = ObjectId.NewObjectId().ToString();
                    notificationCollection.Insert(notification);
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to queue notification in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Gets any manager notifications
        /// </summary>
        /// <returns></returns>
        public List<NotificationBase> GetManagerNotifications()
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    var notificationCollection = db.GetCollection<NotificationBase>(NotificationManagerCollection);

                    // Returns every manager notification oldest first with no per-user read
                    // filter, unlike GetUnreadManagerNotifications.
                    return (notificationCollection.Query().OrderBy(k => k.CreationDate, Query.Ascending)).ToList();
                }
            }
            catch (LiteException e)
            {
                throw new NotificationsDataException("Failed to get manager notification queue in database: " + e.Message, e);
            }
        }
        #endregion
    }
}
