/*
 * Queues and sends email notifications of three kinds: general messages, password resets, and
 * facility-issue notices. Issue notices go to service-desk contacts and to organisers of upcoming
 * events in the affected room. The public handlers check their input and add notification items to
 * the notifications data store. ProcessQueue later takes items out of the store, fills in HTML
 * templates read from the file store, sends them through SendMail, and puts failed items back up
 * to MaxRetries times. CheckNotificationsSettings must run first to set EmailNotificationsEnabled
 * and schedule the recurring worker task; until then most entry points return early. A static
 * semaphore stops queue runs from overlapping, and the constructor subscribes to new-event
 * notifications, which Dispose removes.
 */
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Common.Mail;
using Belrofen.Model;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.Notifications;
using Belrofen.Reserva.Model.RoomFacilities;
using LazyCache;
using MailKit.Net.Smtp;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Serilog;
using SerilogTimings;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Belrofen.Reserva.WorkerService.Tasks;

namespace Belrofen.Reserva.WorkerService.Services
{
    public class NotificationsService : IDisposable
    {
        /// <summary>
        /// Optional scheduler. When it is null, no background or immediate task is ever scheduled,
        /// and queue processing only happens when ProcessQueue is called directly.
        /// </summary>
        private readonly WorkerService _workerService;
        private readonly IRoomFacilitiesDataStore _roomData;
        private readonly INotificationsDataStore _notificationsData;
        private readonly IEventDataStore _eventData;
        private readonly ICredentialsDataStore _credentialsData;
        private readonly IFileStore _fileStore;
        /// <summary>
        /// Template names. GetTemplate maps each one to "$/templates/&lt;name&gt;" in the file
        /// store and seeds the store from the Templates folder under the application base directory
        /// when the entry is missing.
        /// </summary>
        private const string GeneralTemplate = "notify_general.xhtml";
        private const string ResetPasswordTemplate = "notify_reset_password.xhtml";
        private const string RoomIssueServiceDeskTemplate = "notify_issue_service_desk.xhtml";
        private const string RoomIssueOrganiserTemplate = "notify_issue_organiser.xhtml";
        /// <summary>
        /// Captures the text between title tags in the rendered HTML so it can become the mail
        /// subject. Without Singleline, the dot does not match a newline, so the title must sit on
        /// one line to be found.
        /// </summary>
        private static readonly Regex HtmlTitleRegex = new (@"<title>(.+)</title>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Copied from the settings only when notifications are enabled, and used only when the
        /// recurring task is first scheduled.
        /// </summary>
        private TimeSpan _pollInterval;
        /// <summary>
        /// Id of the recurring queue task. While it is non-empty, StartBackgroundQueueProcessing
        /// refuses to schedule another one, so a changed poll interval takes effect only after a
        /// stop and a new start.
        /// </summary>
        private string _pollTaskId;
        /// <summary>
        /// Static, so it is shared by every instance of this service in the process. ProcessQueue
        /// waits on it with a zero timeout, so a second caller skips its run instead of blocking.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new (1, 1);

        /// <summary>
        /// Max retries for notifications
        /// </summary>
        public int MaxRetries { get; set; } = 5;

        /// <summary>
        /// Given to every SendMail object that ProcessQueue builds.
        /// </summary>
        public ISmtpClient MailClient { get; set; }

        /// <summary>
        /// Are email notifications enabled?
        /// </summary>
        public bool EmailNotificationsEnabled { get; set; }

        /// <summary>
        /// Set from the settings only on the enabled path. When notifications are disabled it keeps
        /// its last value, but every use is also gated by EmailNotificationsEnabled.
        /// </summary>
        public bool SendNotificationsOnRoomIssues { get; set; }
        
        /// <summary>
        /// Subscribes to new-event notifications straight away. The handler ignores events until
        /// CheckNotificationsSettings has enabled email and room-issue notifications.
        /// </summary>
        public NotificationsService(
            IRoomFacilitiesDataStore roomData, 
            INotificationsDataStore notificationsData,
            IEventDataStore eventData,
            ICredentialsDataStore credentialsData,
            IFileStore fileStore,
            WorkerService workerService = null)
        {
            _workerService = workerService;
            _roomData = roomData;
            _notificationsData = notificationsData;
            _eventData = eventData;
            _credentialsData = credentialsData;
            _fileStore = fileStore;
            
            SubscribeNewEvents();
        }

        /// <summary>
        /// Check notification settings from the notification data provider.
        /// Determines whether email notifications are turned on, and whether a polling queue task should be started.
        /// </summary>
        public async Task CheckNotificationsSettings(CancellationToken cancellationToken = default)
        {
            // Reset first so that any failed check below leaves notifications disabled, and the
            // background task is then stopped.
            EmailNotificationsEnabled = false;
            var settings = _notificationsData.GetNotificationSettings();
            if (settings == null || !settings.Enabled)
            {
                Log.Debug("Notification settings not configured or enabled");
            }
            else
            {
                if (settings.Sender == null)
                {
                    Log.Warning("No sender defined in notification settings, cannot enable notifications");
                }
                else
                {
                    // Notifications need both a sender and a mail server host. A missing sender
                    // email is checked again later in ProcessQueue.
                    if (string.IsNullOrEmpty(settings.MailServer?.Host))
                    {
                        Log.Warning(
                            "No mail server defined in notification settings, cannot enable notifications");
                    }
                    else
                    {
                        EmailNotificationsEnabled = true;
                        _pollInterval = settings.BackgroundQueuePollInterval;
                        SendNotificationsOnRoomIssues = settings.SendNotificationsOnRoomIssues;
                    }
                }
            }

            // Settings and the scheduled task are kept in step: enabled settings start the
            // recurring task if it is not already running, and disabled settings remove it.
            if (EmailNotificationsEnabled)
            {
                await StartBackgroundQueueProcessing(cancellationToken);
            }
            else
            {
                await StopBackgroundQueueProcessing(cancellationToken);
            }
        }

        /// <summary>
        /// Schedule task to process notifications queue in background
        /// </summary>
        private async Task StartBackgroundQueueProcessing(CancellationToken cancellationToken = default)
        {
            // Returns when notifications are off, a task id is already recorded, or there is no
            // worker service. This makes repeated CheckNotificationsSettings calls idempotent.
            if (!EmailNotificationsEnabled || 
                !string.IsNullOrEmpty(_pollTaskId) || 
                _workerService == null)
            {
                Log.Debug("Notifications not enabled, already running queue task, or no worker service. Not starting queue task");
                return;
            }
            
            Log.Information("Schedule background notifications queue task, at {Interval} minute intervals", _pollInterval.TotalMinutes);
            // Builds the recurring NotificationsTask around this service with the configured chain
            // of work.
            var taskItem = new NotificationsTask(this)
                .ProcessQueue()
                .CheckIssues()
                .WithTidy();
            await _workerService.AddTask(taskItem, _pollInterval, true, cancellationToken);
            // The id is recorded only after AddTask completes, so StopBackgroundQueueProcessing
            // can find and remove this exact task later.
            _pollTaskId = taskItem.Id;
        }

        public async Task StopBackgroundQueueProcessing(CancellationToken cancellationToken = default)
        {
            // Does nothing when no task was recorded. The id is cleared after removal so a later
            // start can schedule a fresh task.
            if (!string.IsNullOrEmpty(_pollTaskId) && _workerService != null)
            {
                Log.Information("Stop background notifications queue task");
                await _workerService.RemoveTask(_pollTaskId, cancellationToken);
                _pollTaskId = null;
            }
        }

        /// <summary>
        /// Allows the service to schedule a task to be run immediately.
        /// Use, for example, when adding a notification to the queue, so it is processed immediately.
        /// </summary>
        public async Task ScheduleTaskNow(CancellationToken cancellationToken = default)
        {
            if (!EmailNotificationsEnabled || _workerService == null)
            {
                return;
            }

            Log.Debug("Schedule notification queue task to run now");
            // Schedules a one-off processing task with no interval. Its id is not kept in
            // _pollTaskId, so StopBackgroundQueueProcessing does not remove it.
            await _workerService.AddTask(new NotificationsTask(this).ProcessQueue(), null, true, cancellationToken);
        }
        
        /// <summary>
        /// Callback to handle a request for general notification
        /// </summary>
        public async Task HandleGeneralNotification(string description, IEnumerable<Contact> contacts, CancellationToken token = default)
        {
            if (!EmailNotificationsEnabled)
            {
                return;
            }
            token.ThrowIfCancellationRequested();
            if (string.IsNullOrEmpty(description))
            {
                Log.Warning("General notification triggered, but no description provided");
                return;
            }

            // Needs at least one contact with an email address. NotifyGeneral filters further by
            // notification type, so a request that passes here can still be dropped there.
            if (contacts == null || !contacts.Any(c => !string.IsNullOrEmpty(c.Email)))
            {
                Log.Warning("General notification triggered, but no contacts with email provided");
                return;
            }
            await NotifyGeneral(description, contacts, token);
        }

        /// <summary>
        /// Callback to handle a request for reset password notification
        /// </summary>
        public async Task HandleResetPasswordNotification(string newPassword, Contact contact, CancellationToken token = default)
        {
            if (!EmailNotificationsEnabled)
            {
                return;
            }
            token.ThrowIfCancellationRequested();
            if (string.IsNullOrEmpty(newPassword))
            {
                Log.Warning("Reset password notification triggered, but no password provided");
                return;
            }

            // The null-conditional access makes a null contact fail this check as well as a
            // contact without an email address.
            if (string.IsNullOrEmpty(contact?.Email))
            {
                Log.Warning("Reset password notification triggered, but no email provided for contact");
                return;
            }
            await NotifyResetPassword(newPassword, contact, token);
        }
        
        /// <summary>
        /// Handle event notification. Should be called when a facility issue is raised.
        /// Will check notification settings and add notifications, as appropriate, if enabled.
        /// </summary>
        public async Task HandleIssueRaised(string issueId, CancellationToken token = default)
        {
            // Unlike the other handlers, this one does not check EmailNotificationsEnabled.
            // NotifyOnIssue still records the manager notification when email is off.
            token.ThrowIfCancellationRequested();
            var issue = _roomData.FindIssue(issueId);
            if (issue == null)
            {
                Log.Warning("Issue raised, but could not find issue {Id}", issueId);
                return;
            }
            await NotifyOnIssue(issue, null, token);
        }

        /// <summary>
        /// Callback to handle new event notification
        /// </summary>
        public async Task HandleNewEvent(string id, CancellationToken token = default)
        {
            if (!EmailNotificationsEnabled ||
                !SendNotificationsOnRoomIssues)
            {
                return;
            }

            token.ThrowIfCancellationRequested();
            Log.Debug("Notifications - Handle new event");
            var eventDetail = _eventData.Get(id);
            if (eventDetail == null)
            {
                Log.Warning("Cannot find event {Id}", id);
                return;
            }

            // An event whose room cannot be found is ignored silently. Otherwise every open issue
            // in that room is checked against this single event.
            var room = _roomData.FindRoom(eventDetail.RoomId);
            if (room != null)
            {
                await NotifyOrganisersForRoomIssues(room, new []{eventDetail}, token);
            }
        }

        /// <summary>
        /// Handle multiple events added
        /// </summary>
        private async Task HandleNewEvents(IEnumerable<EventDetail> events, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Log.Debug("Notifications - Handle new events");
            // Settings are read once for the whole batch and supply the look-ahead window in days.
            var settings = _notificationsData.GetNotificationSettings();
            // Each distinct room is looked up once, and the batch is then filtered per room.
            var roomIds = events.Select(e => e.RoomId).Distinct();

            foreach (var roomId in roomIds)
            {
                var room = _roomData.FindRoom(roomId);
                if (room != null)
                {
                    var now = DateTime.UtcNow;
                    // Window example: with OrganiserNotificationInterval 7, an event is kept when
                    // it ends after now and starts within the next seven days. Events with a
                    // missing start or end time are excluded.
                    var end = now.AddDays(settings.OrganiserNotificationInterval);
                    // The query is deferred, so it runs again when Any is called and again for
                    // each issue inside NotifyOrganisersForRoomIssues.
                    var relevantEvents = events.Where(e => e.RoomId == room.Id &&
                                                           e.EndTime.HasValue && 
                                                           e.EndTime.Value.ToUniversalTime() > now &&
                                                           e.StartTime.HasValue &&
                                                           e.StartTime.Value.ToUniversalTime() < end);
                    if (relevantEvents.Any())
                    {
                        await NotifyOrganisersForRoomIssues(room, relevantEvents, token);
                    }
                }
            }
        }

        /// <summary>
        /// Look for any unresolved issues - send notifications if enabled
        /// </summary>
        public async Task CheckIssues(CancellationToken token = default)
        {
            if (!EmailNotificationsEnabled ||
                !SendNotificationsOnRoomIssues)
            {
                return;
            }
            
            token.ThrowIfCancellationRequested();
            // Passes a date seven days before today's local midnight, taken from DateTime.Today.
            // The list is rebuilt on every poll.
            var issuesList = _roomData.GetIssues(null, null, DateTime.Today.AddDays(-7f), false);
            if (!issuesList.Any())
            {
                return;
            }

            var settings = _notificationsData.GetNotificationSettings();

            foreach (var issue in issuesList)
            {
                // Settings are fetched once and shared by every issue. The notified markers in the
                // store stop repeated polls from sending the same email again.
                await NotifyOnIssue(issue, settings, token);
            }
        }

        /// <summary>
        /// Clear stale notifications.
        /// </summary>
        public void Tidy(bool noLog = false)
        {
            if (!noLog)
            {
                Log.Information($"Clearing stale notifications");
            }
            // Collects the ids of resolved issues so the store's Tidy can act on notifications
            // linked to them.
            var resolvedIssues = _roomData.GetIssues(null, null, null, true).Where(i => i.Resolved)
                .Select(i => i.Id).ToList();
            _notificationsData.Tidy(resolvedIssues);
        }

        /// <summary>
        /// Process the notifications queue
        /// </summary>
        public async Task ProcessQueue(CancellationToken token = default)
        {
            if (!EmailNotificationsEnabled)
            {
                return;
            }
            token.ThrowIfCancellationRequested();
            // A zero timeout returns false at once when another run holds the semaphore, so
            // overlapping triggers from the poll and ScheduleTaskNow skip instead of queueing up.
            var lockTaken = await _semaphore.WaitAsync(0, token);
            if (lockTaken)
            {
                try
                {
                    // Read once, only to decide whether there is work and for the log message.
                    // Items added during the run are still drained by the loops below.
                    var count = _notificationsData.QueueCount;
                    if (count == 0)
                    {
                        Log.Debug("No notifications");
                        // Returning inside the try still reaches the finally block, so the
                        // semaphore is released on every exit path.
                        return;
                    }

                    var settings = _notificationsData.GetNotificationSettings();
                    if (settings == null)
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(settings.Sender?.Email))
                    {
                        Log.Warning("Processing notification queue - Notifications enabled but no sender set");
                        return;
                    }

                    Log.Information("Processing {Count} queued notifications", count);
                    var mailer = new SendMail
                    {
                        MailServer = settings.MailServer,
                        MailClient = MailClient
                    };
                    // Credentials are attached only when the referenced stored credential is a
                    // UserCredentials. Any other kind, or none, leaves the mailer without
                    // credentials.
                    if (!string.IsNullOrEmpty(settings.MailServerCredentials?.Id))
                    {
                        if (_credentialsData.GetCredentials(
                            settings.MailServerCredentials.Id) is UserCredentials credentials)
                        {
                            mailer.Credentials = new NetworkCredential(credentials.Username, credentials.Password);
                        }
                    }

                    // When room-issue notifications are off in the settings, Facility items are
                    // not taken out of the queue and stay there.
                    if (settings.SendNotificationsOnRoomIssues)
                    {
                        await ProcessRoomFacilityIssueItems(settings.Sender, mailer, token);
                    }

                    // General items, including password resets, are processed on every run.
                    await ProcessGeneralNotifications(settings.Sender, mailer, token);
                }
                finally
                {
                    _semaphore.Release();
                }
                
            }
            else
            {
                Log.Debug("Already processing notification queue, skipping");
            }
        }

        /// <summary>
        /// Send notification for room facility issue, if enabled for this facility type
        /// </summary>
        private async Task NotifyOnIssue(AssetIssue issue, NotificationSettings settings = null, CancellationToken token = default)
        {
            // A missing facility or room stops everything, including the manager notification.
            var facility = _roomData.FindFacility(issue.FacilityId);
            if (facility == null)
            {
                return;
            }

            var room = _roomData.FindRoom(facility.RoomId);
            if (room == null)
            {
                return;
            }

            // Added before the enabled check, so manager notifications are recorded even when
            // email sending is off. The store's duplicate check keeps repeated polls from adding
            // them twice.
            AddManagerNotification(issue, facility, room);

            if (!EmailNotificationsEnabled || !SendNotificationsOnRoomIssues)
            {
                return;
            }
            
            // Reuses the settings passed in by CheckIssues, and fetches them only for single-issue
            // calls such as HandleIssueRaised.
            settings ??= _notificationsData.GetNotificationSettings();

            if (facility.NotifyServiceDesk)
            {
                await NotifyServiceDesk(issue, facility, room, settings.Contacts, token);
            }

            if (facility.NotifyOrganiser)
            {
                var now = DateTime.UtcNow;
                // Organisers are considered for events from now until
                // OrganiserNotificationInterval days ahead, measured in UTC.
                var events = _eventData.GetEvents(room.Id, now, now.AddDays(settings.OrganiserNotificationInterval));
                await NotifyOrganisers(issue, facility, room, events, token);
            }
        }

        /// <summary>
        /// For the newly added events, find any existing issues, and notify organisers as appropriate
        /// </summary>
        private async Task NotifyOrganisersForRoomIssues(Room room, IEnumerable<EventDetail> eventsInRoom, CancellationToken token = default)
        {
            // Only issues from this room are considered. Of those, only facilities that request
            // organiser notices trigger mail, and the service desk is not contacted from here.
            var issues = _roomData.GetIssues(room.Id, null, null, false);
            foreach (var issue in issues)
            {
                var facility = _roomData.FindFacility(issue.FacilityId);
                // The property pattern checks for a non-null facility and NotifyOrganiser set to
                // true in a single test.
                if (facility is {NotifyOrganiser: true})
                {
                    await NotifyOrganisers(issue, facility, room, eventsInRoom, token);
                }
            }
        }
        
        /// <summary>
        /// Add manager notification
        /// </summary>
        private void AddManagerNotification(AssetIssue issue, RoomFacility facility, Room room)
        {
            // Has no contacts. An empty or missing issue description falls back to the description
            // of the issue type.
            var managerNotification = new FacilityIssueNotification
            {
                Facility = facility.Type,
                ItemId = issue.Id,
                Issue = issue.Type,
                Description = string.IsNullOrEmpty(issue.Description) 
                    ? issue.Type.GetDescription()
                    : issue.Description,
                Comment = issue.Comments,
                NotificationType = NotificationType.Facility,
                RaisedOn = issue.CreationDate,
                ReportedBy = issue.GetReporterNameAndEmail(),
                TimeZone = issue.TimeZone,
                Resource = room.DisplayName,
                Contacts = new List<Contact>()
            };
                
            // The store returns false when a notification for this issue already exists, which is
            // expected on repeated polls.
            if (!_notificationsData.AddManagerNotification(managerNotification))
            {
                Log.Debug("AddManagerNotification - notification already exists for {IssueId}", issue.Id);
            }
        }

        /// <summary>
        /// Send notification for general notification
        /// </summary>
        private async Task NotifyGeneral(string description, IEnumerable<Contact> contacts, CancellationToken token = default)
        {
            // Leave it to Task.Run to do everything in a background thread
            await Task.Run(() =>
            {
                Log.Debug("Checking notification settings");
                if (contacts != null)
                {
                    // A contact must have an e-mail address and be subscribed to General
                    // notifications, or be a System contact (as the web API's test mail sends),
                    // to be kept.
                    contacts = contacts.Where(c => !string.IsNullOrEmpty(c.Email) && 
                                                   (c.NotificationTypes.HasFlag(NotificationType.General) ||
                                                    c.NotificationTypes.HasFlag(NotificationType.System)));
                }

                // The filtered query is evaluated here and again by ToList below. Nothing is
                // queued when no contact qualifies.
                if (contacts == null || !contacts.Any())
                {
                    Log.Warning("No suitable contacts to send notification to");
                    return;
                }
                
                Log.Information("Adding notifications");
                var notification = new NotificationBase
                {
                    Description = description,
                    NotificationType = NotificationType.General,
                    Contacts = contacts.ToList()
                };
                _notificationsData.Enqueue(notification);

            }, token);
        }

        private async Task NotifyResetPassword(string newPassword, Contact contact, CancellationToken token = default)
        {
            // Leave it to Task.Run to do everything in a background thread
            await Task.Run(() =>
            {
                Log.Debug("Checking notification settings");
                if (contact == null)
                {
                    Log.Warning("No suitable contacts to send notification to");
                    return;
                }
                
                Log.Information("Adding notifications");
                
                // Uses the General type, so ProcessGeneralNotifications takes it from the queue
                // and picks the reset-password template by its runtime type. ExpireDays keeps
                // whatever value the class gives it.
                var notification = new ResetPasswordNotification
                {
                    Description = "Reset password notification",
                    NewPassword = newPassword,
                    NotificationType = NotificationType.General,
                    Contacts = new []{ contact }
                };
                _notificationsData.Enqueue(notification);

            }, token);
        }
        
        /// <summary>
        /// Send notification to service desk
        /// </summary>
        private async Task NotifyServiceDesk(AssetIssue issue, RoomFacility facility, Room room, IEnumerable<Contact> contacts, CancellationToken token = default)
        {
            // Resolved issues are never sent to the service desk, even when they are still in the
            // issue list.
            if (issue.Resolved)
            {
                return;
            }
            
            // Leave it to Task.Run to do everything in a background thread
            await Task.Run(() =>
            {
                if (contacts == null || !contacts.Any())
                {
                    return;
                }

                // The deferred query calls HaveNotified each time it is enumerated: by Any, by
                // ToList and by the loop below. Each contact is tested before its own SetNotified
                // call, so all of them stay in the set.
                contacts = contacts.Where(c => !string.IsNullOrEmpty(c.Email) &&
                                               c.NotificationTypes.HasFlag(NotificationType.Facility) &&
                                               c.ContactType == ContactType.ServiceDesk &&
                                               !_notificationsData.HaveNotified(c.Email, ContactType.ServiceDesk, issue.Id));
                
                if (contacts.Any())
                {
                    Log.Information("Add service desk notification for issue {Id}", issue.Id);
                    var notification = new FacilityIssueNotification
                    {
                        Facility = facility.Type,
                        ItemId = issue.Id,
                        Issue = issue.Type,
                        Description = issue.Description,
                        Comment = issue.Comments,
                        NotificationType = NotificationType.Facility,
                        RaisedOn = issue.CreationDate,
                        ReportedBy = issue.GetReporterNameAndEmail(),
                        TimeZone = issue.TimeZone,
                        Resource = room.DisplayName,
                        Contacts = contacts.ToList()
                    };
                    _notificationsData.Enqueue(notification);

                    foreach (var contact in contacts)
                    {
                        // Marks each email and issue id pair so later polls skip this contact for
                        // the same issue.
                        _notificationsData.SetNotified(contact.Email, ContactType.ServiceDesk, issue.Id);
                    }

                }

            }, token);
        }

        /// <summary>
        /// Send notification to organisers
        /// </summary>
        private async Task NotifyOrganisers(AssetIssue issue, RoomFacility facility, Room room, IEnumerable<EventDetail> events, CancellationToken token = default)
        {
            if (issue.Resolved)
            {
                return;
            }
            
            // Leave it to Task.Run to do everything in a background thread
            await Task.Run(() =>
            {
                // Group by organiser
                var grouped = events.Where(e => !string.IsNullOrEmpty(e.Organiser?.Email)).GroupBy(e => e.Organiser);

                foreach (var group in grouped)
                {
                    var organiser = group.Key;
                    // The key is a hash of the issue id and the event Uid. An organiser therefore
                    // hears once per issue per event, and a new booking for the same issue
                    // produces a new key and a new notice.
                    var notYetNotified = group
                        .Select(e => new
                    {
                        e, 
                        hash = Crypto.Hash256(issue.Id, e.Uid)})
                        .Where(c => !_notificationsData.HaveNotified(organiser.Email, ContactType.Organiser, c.hash));
                    
                    // Events are listed by start time. This query is still deferred and is
                    // evaluated by Any, by RelatedEvents and by the hash list; SetNotified runs
                    // after all of them, so all three see the same events.
                    var notifyEventDetails = notYetNotified
                        .OrderBy(c => c.e.StartTime)
                        .Select(c => new
                    {
                        c.hash,
                        eventInfo = new EventInfo
                        {
                            Id = c.e.Uid,
                            EventSubject = c.e.Subject,
                            EventStart = c.e.StartTime,
                            TimeZone = c.e.TimeZone
                        }
                    });

                    if (notifyEventDetails.Any())
                    {
                        Log.Information(
                            "Add organiser notification for issue {Id} and organiser {Organiser}",
                            issue.Id,
                            organiser.Email);
                        var notification = new FacilityIssueNotification
                        {
                            Facility = facility.Type,
                            ItemId = issue.Id,
                            Issue = issue.Type,
                            Description = issue.Description,
                            Comment = issue.Comments,
                            NotificationType = NotificationType.Facility,
                            RaisedOn = issue.CreationDate,
                            ReportedBy = issue.GetReporterNameAndEmail(),
                            TimeZone = issue.TimeZone,
                            Resource = room.DisplayName,
                            Contacts = new[]
                            {
                                new Contact(organiser, ContactType.Organiser, NotificationType.Facility)
                            },
                            RelatedEvents = notifyEventDetails.Select(e => e.eventInfo).ToList()
                        };
                        _notificationsData.Enqueue(notification);

                        // Every hash included in this notice is marked together, so none of these
                        // events are reported again for this issue.
                        _notificationsData.SetNotified(organiser.Email, ContactType.Organiser,
                            notifyEventDetails.Select(e => e.hash).ToList());
                    }
                }
                
            }, token);
        }

        private async Task ProcessRoomFacilityIssueItems(NameEmail sender, SendMail mailer,CancellationToken token)
        {
            // Failed items are held here and re-enqueued only in finally, which stops the while
            // loop from taking the same item out again in this run and looping forever.
            var retryList = new List<NotificationBase>();
            // Both templates are loaded once per run and reused for every item.
            var serviceDeskTemplate = await GetTemplate(RoomIssueServiceDeskTemplate, token);
            var organiserTemplate = await GetTemplate(RoomIssueOrganiserTemplate, token);
            try
            {
                while (true)
                {
                    // The loop ends when Dequeue returns anything that is not a
                    // FacilityIssueNotification, including null when the queue is empty.
                    var notification = _notificationsData.Dequeue(NotificationType.Facility);
                    
                    if (!(notification is FacilityIssueNotification facilityNotification))
                    {
                        break;
                    }

                    // Starts as true so an item with no matching contacts counts as sent and is
                    // not retried.
                    var sent = true;
                    var serviceDeskContacts =
                        facilityNotification.Contacts.Where(c => c.ContactType == ContactType.ServiceDesk);
                    if (serviceDeskContacts != null && serviceDeskContacts.Any())
                    {
                        sent = await SendMailFromTemplate(mailer, serviceDeskTemplate, sender, 
                            facilityNotification, serviceDeskContacts, token);
                    }

                    var organiserContacts =
                        facilityNotification.Contacts.Where(c => c.ContactType == ContactType.Organiser);
                    
                    if (organiserContacts != null && organiserContacts.Any())
                    {
                        // Example: the service-desk send fails (false) and the organiser send
                        // succeeds (true); false combined with true gives false, so the whole
                        // item, with every contact, goes to the retry list.
                        sent &= await SendMailFromTemplate(mailer, organiserTemplate, sender, 
                            facilityNotification, organiserContacts, token);
                    }

                    // Retried once however many of its sends failed.
                    if (!sent)
                    {
                        RetryNotification(facilityNotification, retryList);
                    }
                }
            }
            catch (Notifications.Data.NotificationsDataException e)
            {
                Log.Error(e, "Notifications data error");
            }
            finally
            {
                // Push back into queue any items that need to be retried
                foreach (var notification in retryList)
                {
                    _notificationsData.Enqueue(notification);
                }
            }
        }
        
        private async Task ProcessGeneralNotifications(NameEmail sender, SendMail mailer, CancellationToken token)
        {
            var retryList = new List<NotificationBase>();
            var generalTemplate = await GetTemplate(GeneralTemplate, token);
            var resetPasswordTemplate = await GetTemplate(ResetPasswordTemplate, token);
            try
            {
                while (true)
                {
                    
                    var notification = _notificationsData.Dequeue(NotificationType.General);

                    // A null result means the General queue is empty.
                    if (notification == null)
                    {
                        break;
                    }

                    // Items with no contacts are removed from the queue without being sent or
                    // retried.
                    if (notification.Contacts != null && notification.Contacts.Any())
                    {
                        // Chosen by runtime type, because password resets share the General queue
                        // with ordinary messages.
                        var template = notification is ResetPasswordNotification ? resetPasswordTemplate : generalTemplate;
                        var result = await SendMailFromTemplate(mailer, template, sender, 
                            notification, notification.Contacts, token);
                        if (!result)
                        {
                            RetryNotification(notification, retryList);
                        }
                    }

                }
            }
            catch (Notifications.Data.NotificationsDataException e)
            {
                Log.Error(e, "Notifications data error");
            }
            finally
            {
                // Push back into queue any items that need to be retried.
                foreach (var notification in retryList)
                {
                    _notificationsData.Enqueue(notification);
                }
            }
        }
        
        /// <summary>
        /// Send notification email rendered from a template
        /// </summary>
        private static async Task<bool> SendMailFromTemplate(SendMail mailer, string template, NameEmail sender, NotificationBase notification,
            IEnumerable<Contact> contacts, CancellationToken token)
        {
            string renderedHtml;
            // Facility notices fill in the issue placeholders; all other notifications fill in the
            // general ones.
            if (notification is FacilityIssueNotification facilityNotification)
            {
                renderedHtml = ProcessIssueTemplate(template, facilityNotification);
            }
            else
            {
                renderedHtml = ProcessGeneralTemplate(template, notification);
            }

            string subject = null;

            // Strip out title from template - use that as the subject. We use this because MimeKit seems to mangle
            // the subject text if it contains certain characters (quotes, etc), and HTML encoding doesn't work.
            // It is then included in the HTML body - which works! Yay!
            var titleMatch = HtmlTitleRegex.Match(renderedHtml);
            // A failed match still has two groups, with an empty group 1, which falls through to
            // the default subject below.
            if(titleMatch != null && titleMatch.Groups != null && titleMatch.Groups.Count == 2)
            {
                // Placeholders were HTML-encoded during rendering, so the title is decoded back to
                // plain text; for example "&amp;" becomes "&".
                subject = HttpUtility.HtmlDecode(titleMatch.Groups[1].Value);
            }
            
            if (string.IsNullOrWhiteSpace(subject))
            {
                // Used when the template has no title or an empty or whitespace-only one.
                subject = $"Notification from {ProductInfo.ProductName}";
            }

            // Send throws on failure; that is reported as false so the caller retries the item.
            try
            {
                // A null result from Send also counts as a failure.
                var result = await mailer.Send(contacts, sender, subject, renderedHtml, null, token);
                return result != null;
            }
            catch (Exception e) when (!token.IsCancellationRequested)
            {
                Log.Warning(e, "Failed to send notification {Id} - {Message}", notification.Id, e.Message);
                return false;
            }
        }

        private static string ProcessGeneralTemplate(string template, NotificationBase notification)
        {
            // Each Replace changes every occurrence of its placeholder, and values are
            // HTML-encoded before insertion.
            var renderedHtml = template.Replace("{PRODUCT_LONG_NAME}", HttpUtility.HtmlEncode(ProductInfo.ProductName));
            renderedHtml = renderedHtml.Replace("{PRODUCT_SHORT_NAME}", HttpUtility.HtmlEncode(ProductInfo.ProductShortName));
            renderedHtml = renderedHtml.Replace("{DESCRIPTION}", HttpUtility.HtmlEncode(notification.Description));
            if (notification is ResetPasswordNotification resetPasswordNotification)
            {
                renderedHtml = renderedHtml.Replace("{NEW_PASSWORD}", HttpUtility.HtmlEncode(resetPasswordNotification.NewPassword));
                // The reset email shown in the message is the first contact's email address.
                renderedHtml = renderedHtml.Replace("{EMAIL}", HttpUtility.HtmlEncode(resetPasswordNotification.Contacts.FirstOrDefault()?.Email));
                // Numeric, so it is inserted without encoding.
                renderedHtml = renderedHtml.Replace("{EXPIRE_DAYS}", resetPasswordNotification.ExpireDays.ToString());

            }

            return renderedHtml;
        }
        
        private static string ProcessIssueTemplate(string template, FacilityIssueNotification notification)
        {
            var renderedHtml = template.Replace("{PRODUCT_LONG_NAME}", HttpUtility.HtmlEncode(ProductInfo.ProductName));
            renderedHtml = renderedHtml.Replace("{PRODUCT_SHORT_NAME}", HttpUtility.HtmlEncode(ProductInfo.ProductShortName));
            renderedHtml = renderedHtml.Replace("{ROOM_NAME}", HttpUtility.HtmlEncode(notification.Resource));
            // Inserts the enum name of the facility type.
            renderedHtml = renderedHtml.Replace("{RESOURCE_NAME}", HttpUtility.HtmlEncode(notification.Facility.ToString()));
            renderedHtml = renderedHtml.Replace("{ISSUE_DETAIL}", HttpUtility.HtmlEncode(notification.Description));
            renderedHtml = renderedHtml.Replace("{ISSUE_COMMENTS}", HttpUtility.HtmlEncode(notification.Comment));
            renderedHtml = renderedHtml.Replace("{ISSUE_REPORTED_BY}", HttpUtility.HtmlEncode(notification.ReportedBy));
            
            DateTime date;
            string tzText;
            if(!string.IsNullOrEmpty(notification.TimeZone) && 
               DateUtils.GetTimeZoneInfoFromId(notification.TimeZone) is { } tz)
            {
                // The raised time is normalised to UTC and then shown in the issue's own zone.
                // Example: 12:00 UTC in a zone one hour ahead in standard time renders as 13:00
                // followed by that zone's standard name in brackets.
                date = TimeZoneInfo.ConvertTimeFromUtc(notification.RaisedOn.ToUniversalTime(), tz);
                tzText = " (" + GetTimeZoneString(date, tz) + ")";
            }
            else
            {
                // When the issue has no zone, or the zone id cannot be resolved, the server's
                // local zone is used.
                date = notification.RaisedOn.ToLocalTime();
                tzText = " (" + GetTimeZoneString(date, TimeZoneInfo.Local) + ")";
            }
            
            renderedHtml = renderedHtml.Replace("{ISSUE_RAISED_TIME}", $"{date:yyyy-MM-dd HH:mm}{tzText}");
            
            if (notification.RelatedEvents != null && notification.RelatedEvents.Any())
            {
                var sb = new StringBuilder();
                sb.AppendLine("<ul>");
                foreach (var item in notification.RelatedEvents)
                {
                    var subject = HttpUtility.HtmlEncode(item.EventSubject);
                    string start = null;
                    // Events without a start time are listed by subject only.
                    if (item.EventStart.HasValue)
                    {
                        if(!string.IsNullOrEmpty(item.TimeZone) && 
                           DateUtils.GetTimeZoneInfoFromId(item.TimeZone) is { } eventTz)
                        {
                            // Reuses the date and tzText variables. Here tzText has no brackets,
                            // and they are added in the line text below.
                            date = TimeZoneInfo.ConvertTimeFromUtc(item.EventStart.Value.ToUniversalTime(), eventTz);
                            tzText = GetTimeZoneString(date, eventTz);
                        }
                        else
                        {
                            date = item.EventStart.Value.ToLocalTime();
                            tzText = GetTimeZoneString(date, TimeZoneInfo.Local);
                        }
                        
                        
                        start = $", {date:yyyy-MM-dd HH:mm} ({tzText})";
                    }

                    sb.AppendLine($"<li>{subject}{start}</li>");
                }
                sb.AppendLine("</ul>");
                renderedHtml = renderedHtml.Replace("{EVENT_LIST}", sb.ToString());
            }

            return renderedHtml;
        }

        private static string GetTimeZoneString(DateTime dateTime, TimeZoneInfo tz)
        {
            // The name follows the converted time, so summer and winter times in the same zone get
            // different labels.
            return tz.IsDaylightSavingTime(dateTime) 
                ? tz.DaylightName 
                : tz.StandardName;
        }

        private void RetryNotification(NotificationBase notification, IList<NotificationBase> retryList)
        {
            // Example with MaxRetries 5: counts 0 to 4 pass and become 1 to 5; an item already at
            // 5 is dropped with a log message.
            if (notification.RetryCount < MaxRetries)
            {
                notification.RetryCount++;
                Log.Information("Notification {Id} will be retried later. Retry count: {Count}", notification.Id,
                    notification.RetryCount);
                retryList.Add(notification);
            }
            else
            {
                Log.Information("Notification {Id} has expired retry count and will be abandoned", notification.Id);
            }
        }

        /// <summary>
        /// Try to get template from file store. If not registered, will register first.
        /// </summary>
        private async Task<string> GetTemplate(string templateName, CancellationToken token)
        {
            // Store path built from the template name. The read below rebuilds the same path.
            var path = $"$/templates/{templateName}";
            if (!_fileStore.Exists(path))
            {
                // Not registered - register it now from file
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", templateName);
                // When the file on disk is also missing, nothing is registered, but the read below
                // is still made against the store.
                if (File.Exists(file))
                {
                    using var stream = File.OpenRead(file);
                    await _fileStore.AddFile(path, stream, token);
                }
            }

            return await _fileStore.GetFileAsString($"$/templates/{templateName}", token);
        }
        
        private void SubscribeNewEvents()
        {
            // Only event stores that implement IEventNotification raise new-event notifications.
            // Other stores leave organiser notices to HandleNewEvent and the polls.
            if (_eventData is IEventNotification eventNotification)
            {
                Log.Information("NotificationService - Subcribe to new events notifications");
                eventNotification.NewEvents += EventData_NewEvents;
            }
        }

        /// <summary>
        /// This is an async void event handler, so an exception escaping it could not be awaited by
        /// the event source. Errors are caught and logged here instead.
        /// </summary>
        private async void EventData_NewEvents(object sender, EventDetailsArgs e)
        {
            if (!EmailNotificationsEnabled ||
                !SendNotificationsOnRoomIssues)
            {
                return;
            }
            if (e?.Events != null)
            {
                try
                {
                    // New events are turned into queued organiser notices first. A processing run
                    // is then scheduled so they go out without waiting for the next poll.
                    await HandleNewEvents(e.Events);
                    await ScheduleTaskNow();
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "NotificationsService - Error handling NewEvents: {Message}", exception.Message);
                }
            }
        }
        
        private void UnsubscribeNewEvents()
        {
            if (_eventData is IEventNotification eventNotification)
            {
                Log.Information("NotificationService - Unsubcribe to new events notifications");
                eventNotification.NewEvents -= EventData_NewEvents;
            }
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing. The event subscription is removed
            // only on an explicit dispose.
            if (!disposedValue)
            {
                if (disposing)
                {
                    UnsubscribeNewEvents();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to run a finaliser, as the standard dispose pattern
            // requires.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
