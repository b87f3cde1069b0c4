/*
 * Manages email notification settings, test and password-reset messages, and the issue
 * notifications shown to managers. The settings keep only an Id reference to the mail-server
 * login, which lives in the credentials store. Each settings change therefore writes or deletes
 * that login first, then saves the settings with the right reference, and then calls the update
 * service so it picks up the change. Sending goes through the update service, while manager
 * notifications are read, marked and cleared in the notifications store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Model.Notifications;
using Belrofen.Reserva.WebAPI.DTOs;
using Serilog;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class NotificationsService
    {
        private readonly INotificationsDataStore _notificationsDataStore;
        private readonly ICredentialsDataStore _credentialsDataStore;
        private readonly IMapper _mapper;
        private readonly IUpdateService _updates;

        public NotificationsService(INotificationsDataStore notificationsDataStore, ICredentialsDataStore credentialsDataStore, IMapper mapper, IUpdateService updateService)
        {
            _notificationsDataStore = notificationsDataStore;
            _credentialsDataStore = credentialsDataStore;
            _mapper = mapper;
            _updates = updateService;
        }

        /// <summary>
        /// Returns an empty DTO when nothing is saved, so callers never get null.
        /// </summary>
        public NotificationSettingsDTO GetSettings()
        {
            var ns = _notificationsDataStore.GetNotificationSettings();

            if (ns == null)
            {
                return new NotificationSettingsDTO();
            }
            
            var result = _mapper.Map<NotificationSettingsDTO>(ns);

            // The mapped settings hold only a reference, so the full login is looked up by Id. If
            // that lookup does not give a UserCredentials, the result keeps whatever the mapper
            // produced.
            var mailCredsId = ns.MailServerCredentials?.Id;
            if (!string.IsNullOrEmpty(mailCredsId))
            {
                if (_credentialsDataStore.GetCredentials(mailCredsId) is UserCredentials credentials)
                {
                    result.MailServerCredentials = _mapper.Map<UserCredentialsDTO>(credentials);
                }
            }

            return result;
        }

        public bool IsEnabled
        {
            get
            {
                var settings = _notificationsDataStore.GetNotificationSettings();
                // Null settings fail this pattern as well, so null counts as disabled. Even with
                // Enabled set, both a mail host and a sender email are required. For example,
                // Enabled true with an empty host returns false.
                if (settings is not { Enabled: true })
                {
                    return false;
                }

                return !string.IsNullOrEmpty(settings.MailServer?.Host) &&
                       !string.IsNullOrEmpty(settings.Sender?.Email);
            }
        }

        public async Task UpsertSettings(NotificationSettingsDTO settings, CancellationToken cancellationToken = default)
        {
            // Cancellation is checked after mapping but before any store is written, so a
            // cancelled call changes nothing.
            var ns = _mapper.Map<NotificationSettings>(settings);

            cancellationToken.ThrowIfCancellationRequested();

            // A null login in the request means "no login", so any stored one is deleted. Both
            // branches also set ns.MailServerCredentials, which is why they must run before ns is
            // saved.
            if (settings.MailServerCredentials != null)
            {
                SetMailServerCredentials(settings, ns);
            }
            else
            {
                DeleteMailServerCredentials(ns);
            }

            // The settings are saved before the update service is told, so it reads the new
            // values.
            _notificationsDataStore.UpdateNotificationSettings(ns);
            await _updates.UpdateNotificationSettings(cancellationToken).ConfigureAwait(false);
        }

        public async Task DeleteSettings(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The settings are replaced with a blank object rather than removed. The stored mail
            // login is deleted first so nothing is left behind.
            var ns = new NotificationSettings();
            DeleteMailServerCredentials(ns);

            _notificationsDataStore.UpdateNotificationSettings(ns);
            await _updates.UpdateNotificationSettings(cancellationToken).ConfigureAwait(false);
        }
        public async Task<SimpleReponseBody> Test(IList<NameEmail> recipients, CancellationToken cancellationToken = default)
        {
            var message = "This is a test notification message";
            // The query is deferred; ToList below runs it once before sending. Each recipient
            // becomes an email contact of the System type, and an empty list is passed through as
            // is.
            var contacts = from r in recipients
                select new Contact
                {
                    ContactType = ContactType.Email, Email = r.Email, Name = r.Name,
                    NotificationTypes = NotificationType.System
                };

            await _updates.SendNotification(message, contacts.ToList(), cancellationToken).ConfigureAwait(false);
            // Success here means only that the message was handed to the update service, not that
            // it was delivered.
            return new SimpleReponseBody { Succeeded = true, Code = 200, Message = $"Test message queued for sending" };
        }

        /// <summary>
        /// Sends a password change notification to the specified user.
        /// </summary>
        /// <param name="user">The user to send the notification to.</param>
        /// <param name="newPassword">The new password to include in the notification.</param>
        /// <param name="cancellationToken">A token to cancel the operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task SendResetPasswordNotification(User user, string newPassword, CancellationToken cancellationToken = default)
        {
            // The user's email and full name become a single System email contact.
            var contact = new Contact
            {
                ContactType = ContactType.Email, 
                Email = user.Email, 
                Name = user.FullName,
                NotificationTypes = NotificationType.System
            };
            await _updates.SendResetPasswordNotification(newPassword, contact, cancellationToken).ConfigureAwait(false);
        }
        
        public List<NotificationIssueDTO> GetManagerNotifications(CancellationToken cancellationToken = default)
        {
            // Cast throws InvalidCastException if the store returns any notification that is not a
            // FacilityIssueNotification.
            var notifications = _notificationsDataStore.GetManagerNotifications().Cast<FacilityIssueNotification>()
                .ToList();
            if (notifications == null)
            {
                return new List<NotificationIssueDTO>();
            }

            return _mapper.Map<List<NotificationIssueDTO>>(notifications);
        }
        
        public List<NotificationIssueDTO> GetUnreadManagerNotifications(string user, CancellationToken cancellationToken = default)
        {
           
            // Only notifications the given user has not yet read are returned. Their count is
            // logged.
            var notifications = _notificationsDataStore.GetUnreadManagerNotifications(user).Cast<FacilityIssueNotification>()
                .ToList();
            Log.Debug($"Unread notifications {user} has {notifications.Count}");
            if (notifications == null)
            {
                return new List<NotificationIssueDTO>();
            }

            return _mapper.Map<List<NotificationIssueDTO>>(notifications);
        }
        
        public void ClearAllManagerNotifications(CancellationToken cancellationToken = default)
        {
            _notificationsDataStore.ClearAllManagerNotifications();
        }
        
        public void SetReadManagerNotification(string user, List<string> notifications, CancellationToken cancellationToken = default)
        {
          // The Ids are marked as notified for this user under the AppManager contact type; this
          // is what later removes them from the unread list.
          _notificationsDataStore.SetNotified(user, ContactType.AppManager, notifications);
        }
        

        public void AddManagerNotification(AssetIssueDTO issue, Reserva.Model.RoomFacilities.RoomFacility facility)
        {
            // An empty issue description falls back to the description of the issue type. The
            // contact list starts empty.
            var notification = new FacilityIssueNotification
            {
                Facility = facility.Type,
                ItemId = issue.Id,
                Issue = issue.Type,
                Description = string.IsNullOrEmpty(issue.Description) ? issue.Type.GetDescription() : issue.Description,
                Comment = issue.Comments,
                NotificationType = NotificationType.Issue,
                RaisedOn = issue.CreationDate,
                ReportedBy = issue.GetReporterNameAndEmail(),
                TimeZone = issue.TimeZone,
                Resource = issue.RoomName,
                Contacts = new List<Contact>()
            };

            // A false return means a notification for this issue already exists. It is logged at
            // debug level and not treated as an error.
            if (!_notificationsDataStore.AddManagerNotification(notification))
            {
                Log.Debug("AddManagerNotification - notification already exists for {IssueId}", issue.Id);
            }
        }

        public void ClearNotificationsForIssue(string issueId)
        {
            _notificationsDataStore.ClearNotificationsForIssue(issueId);
        }

        /// <summary>
        /// The caller ensures settings.MailServerCredentials is not null. The new record gets its
        /// fields from the request.
        /// </summary>
        private void SetMailServerCredentials(NotificationSettingsDTO settings, NotificationSettings updateSettings)
        {
            var cred = new UserCredentials
            {
                Username = settings.MailServerCredentials.Username,
                Email = settings.MailServerCredentials.Email,
                Password = settings.MailServerCredentials.Password,
            };

            // see if credentials have already been stored
            var ns = _notificationsDataStore.GetNotificationSettings();

            // The reference is read from the settings currently saved, not from the incoming ones.
            var mailCredsId = ns?.MailServerCredentials?.Id;
            if (!string.IsNullOrEmpty(mailCredsId))
            {
                // An existing login keeps its Id and is merged with the stored record before the
                // update, and the new settings point to that same Id.
                if (_credentialsDataStore.GetCredentials(mailCredsId) is UserCredentials stored)
                {
                    cred.Id = stored.Id;
                    cred.MergeSecrets(stored);
                    
                    _credentialsDataStore.UpdateCredentials(cred);
                    updateSettings.MailServerCredentials = new CredentialsRef<UserCredentials>{ Id = stored.Id };
                }
            }
            else
            {
                // add
                var id = _credentialsDataStore.AddCredentials(cred);
                // With no saved reference, a new record is added, and the Id the store returns
                // becomes the reference.
                updateSettings.MailServerCredentials = new CredentialsRef<UserCredentials>{ Id = id };
            }
        }

        private void DeleteMailServerCredentials(NotificationSettings updateSettings)
        {
            var ns = _notificationsDataStore.GetNotificationSettings();

            // Nothing happens unless the saved settings reference a login. When one is deleted,
            // the reference on the new settings is cleared too, so the saved settings never point
            // to a removed record.
            if (!string.IsNullOrEmpty(ns?.MailServerCredentials?.Id))
            {
                _credentialsDataStore.DeleteCredentials(ns?.MailServerCredentials?.Id);
                updateSettings.MailServerCredentials = null;
            }
        }
    }
}
