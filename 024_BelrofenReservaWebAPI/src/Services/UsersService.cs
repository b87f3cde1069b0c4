/*
 * Manages users and their login credentials, which live in two stores: the users store holds User
 * entities, and the credentials store holds hashed-password records that a User points to through
 * a credentials reference. Reads map each entity to a UserDTO, then MapCredentials fills in roles
 * and credential details from the credentials store. Add and update validate the DTO, ensure the
 * base user role, and write the credential record before saving the user, so the user is saved
 * with its credential ID already set. Delete, password reset and password change work on the
 * credential record, while import and export stream users as text through UsersImportExport.
 */
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Reserva.Common.ImportExport;
using Belrofen.Reserva.WebAPI.DTOs;
using Belrofen.Reserva.WebAPI.IdentityServer;

using AutoMapper;

using Belrofen.Model;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class UsersService
    {
        private readonly IUsersDataStore _usersData;
        private readonly ICredentialsDataStore _credentialsDataStore;
        private readonly IMapper _mapper;
        private readonly NotificationsService _notificationsService;
        /// <summary>
        /// Lifetime of a temporary password issued by ResetPassword, counted from the moment of the
        /// reset.
        /// </summary>
        private readonly TimeSpan PasswordExpiry = TimeSpan.FromDays(2);

        public UsersService(IUsersDataStore usersDataStore,
            ICredentialsDataStore credentialsDataStore,
            IMapper mapper,
            NotificationsService notificationsService)
        {
            _usersData = usersDataStore;
            _credentialsDataStore = credentialsDataStore;
            _mapper = mapper;
            _notificationsService = notificationsService;
        }

        /// <summary>
        /// Each user costs one credentials-store lookup inside MapCredentials, so N users mean N
        /// extra reads.
        /// </summary>
        public IEnumerable<UserDTO> GetUsers(bool onlyWithTags = false)
        {
            var users = _usersData.GetUsers(onlyWithTags);

            var mapped = new List<UserDTO>();
            foreach (var user in users)
            {
                var userDTO = _mapper.Map<UserDTO>(user);
                MapCredentials(user, userDTO);
                mapped.Add(userDTO);
            }
            return mapped;
        }

        public UserDTO GetUser(string id)
        {
            var user = _usersData.GetUser(id);
            if (user == null)
                return null;

            var userDTO = _mapper.Map<UserDTO>(user);
            MapCredentials(user, userDTO);
            return userDTO;
        }

        public UserDTO FindByUsername(string username)
        {
            var user = _usersData.FindByUsername(username);
            if (user == null)
                return null;

            var userDTO = _mapper.Map<UserDTO>(user);
            MapCredentials(user, userDTO);
            return userDTO;
        }

        public UserDTO FindByEmail(string email)
        {
            var user = _usersData.FindByEmail(email);
            if (user == null)
                return null;

            var userDTO = _mapper.Map<UserDTO>(user);
            MapCredentials(user, userDTO);
            return userDTO;
        }

        /// <summary>
        /// Returns the new user's ID, or null when the store returns no entity. Throws
        /// ItemExistsException on a SourceId/email clash.
        /// </summary>
        public string AddUser(UserDTO userDTO)
        {
            var user = _mapper.Map<Belrofen.Model.User>(userDTO);
            // A user without a SourceId gets one built from the username, e.g. username "ops1"
            // gives "web-api-ops1"; this is done before the duplicate lookup so the lookup uses
            // that key.
            if (string.IsNullOrEmpty(user.SourceId) && !string.IsNullOrEmpty(user.Username))
                user.SourceId = "web-api-" + user.Username;

            var existing = _usersData.FindUser(user.SourceId, user.Email);
            if (existing != null)
                throw new ItemExistsException($"User already exists 'SourceId: {user.SourceId}, Email: {user.Email}, Username: {user.Username}'");

            // Ensure "user" scope is added so that login works
            if (Definitions.Roles.IsRcmLoginUser(userDTO.Roles) && !userDTO.Roles.Contains(Definitions.Roles.User))
                userDTO.Roles.Add(Definitions.Roles.User);

            _usersData.ValidateTags(user);

            // Only users holding a login role get a credential record. Users with just
            // endpoint.user, or no roles, are saved without a new one.
            if (Definitions.Roles.IsRcmLoginUser(userDTO.Roles))
            {
                // This validation must run before SetLoginUserCredentials, because it may fill
                // Credentials.Username and Credentials.Email from the top-level DTO fields that
                // the credential record is built from.
                ValidateLoginUser(userDTO, add: true);
                SetLoginUserCredentials(userDTO, user);
            }

            var added = _usersData.AddUser(user);

            return added?.Id;
        }

        /// <summary>
        /// Throws ItemNotFoundException for an unknown ID and ItemExistsException when the new
        /// SourceId/email pair belongs to a different user.
        /// </summary>
        public void UpdateUser(UserDTO userDTO)
        {
            var user = _mapper.Map<User>(userDTO);

            var existing = _usersData.GetUser(user.Id);
            if (existing == null)
                throw new ItemNotFoundException("User not found");

            if (string.IsNullOrEmpty(user.SourceId) && !string.IsNullOrEmpty(user.Username))
                user.SourceId = "web-api-" + user.Username;

            // only check non-null if changed
            if (user.SourceId != existing.SourceId || user.Email != existing.Email)
            {
                var existingNewIdEmail = _usersData.FindUser(user.SourceId, user.Email);
                if (existingNewIdEmail != null && existingNewIdEmail.Id != user.Id)
                    throw new ItemExistsException($"User already exists 'SourceId: {user.SourceId}, Email: {user.Email}, Username: {user.Username}'");
            }

            // Ensure "user" scope is added so that login works
            if (Definitions.Roles.IsRcmLoginUser(userDTO.Roles) && !userDTO.Roles.Contains(Definitions.Roles.User))
                userDTO.Roles.Add(Definitions.Roles.User);

            _usersData.ValidateTags(user);

            if (Definitions.Roles.IsRcmLoginUser(userDTO.Roles))
            {
                ValidateLoginUser(userDTO);
                // The credential reference is rebuilt from the stored user so that
                // SetLoginUserCredentials updates the existing record rather than adding one. If
                // the stored user had no credentials, the ID is null and a new record is added.
                user.Credentials = new CredentialsRef<UserHashCredentials> { Id = existing.Credentials?.Id };
                SetLoginUserCredentials(userDTO, user);
            }

            _usersData.UpdateUser(user);
        }

        /// <summary>
        /// Deletes the credential record first, then the user. When the referenced record cannot be
        /// found, it throws before anything is deleted.
        /// </summary>
        public void DeleteUser(string id)
        {
            var user = _usersData.GetUser(id);
            if (user == null)
                throw new ItemNotFoundException("User not found");

            if (null != user.Credentials)
            {
                var credential = _credentialsDataStore.GetCredentials(user.Credentials);
                if (credential == null)
                    throw new ItemNotFoundException("Could not find credentials ID " + user.Credentials.Id);

                if (Definitions.Roles.IsRcmLoginUser(credential.Roles))
                {
                    // Do not delete last remote or analytics user
                    var existing = _credentialsDataStore.GetAllCredentials("web-api");
                    if (credential.Roles.Contains(Definitions.Roles.ManagerAdmin))
                    {
                        if (existing.Count(c => c.Roles.Contains(Definitions.Roles.ManagerAdmin)) == 1)
                            throw new ArgumentException("Cannot delete last user with manager.admin role");
                    }
                    // Admins are excluded from the analytics check, so only the last
                    // analytics.user who is not also manager.admin is protected.
                    if (credential.Roles.Contains(Definitions.Roles.AnalyticsUser) && !credential.Roles.Contains(Definitions.Roles.ManagerAdmin))
                    {
                        if (existing.Count(c => c.Roles.Contains(Definitions.Roles.AnalyticsUser) && !c.Roles.Contains(Definitions.Roles.ManagerAdmin)) == 1)
                            throw new ArgumentException("Cannot delete last non-admin user with analytics.user role");
                    }
                }
                _credentialsDataStore.DeleteCredentials(credential.Id);
            }
            _usersData.DeleteUser(id);
        }

        /// <summary>
        /// Removes users that exist only as endpoint sources and returns how many were removed.
        /// Only users with tags are examined, and only those whose credential holds exactly one
        /// role, endpoint.user.
        /// </summary>
        public int DeleteEndpointUsers()
        {
            var users = _usersData.GetUsers(true).ToList();
            var artificialUsers = new List<User>();
            foreach (var user in users)
            {
                var credential = user.Credentials == null ? null : _credentialsDataStore.GetCredentials(user.Credentials.Id);
                // A credential with [endpoint.user, user] is kept, and so is a tagged user with no
                // credential. Each matching credential is deleted inside the loop, and the users
                // are deleted afterwards in one call.
                if (credential?.Roles != null && credential.Roles.Count == 1 && Definitions.Roles.IsRoomSignUser(credential.Roles))
                {
                    artificialUsers.Add(user);
                    _credentialsDataStore.DeleteCredentials(credential.Id);
                }
            }
            _usersData.DeleteUsers(artificialUsers);
            return artificialUsers.Count;
        }

        /// <summary>
        /// Disposing the reader also closes the caller's stream, so the stream cannot be reused
        /// after the import.
        /// </summary>
        public async Task<SyncResult> Import(Stream stream, CancellationToken token = default)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            using var reader = new StreamReader(stream);

            return await UsersImportExport.ImportUsers(reader, _usersData, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Disposing the writer flushes it and closes the caller's stream once the export finishes.
        /// </summary>
        public async Task Export(Stream stream, CancellationToken token = default)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            using var writer = new StreamWriter(stream);

            await UsersImportExport.ExportUsers(writer, _usersData, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the export file name from the current time in the given zone, or in the local
        /// zone when none is given.
        /// </summary>
        public string GetFilename(TimeZoneInfo timeZone)
        {
            var today = TimeZoneInfo.ConvertTime(DateTime.Now, timeZone ?? TimeZoneInfo.Local);
            // K writes an offset only when the converted value is local or UTC. Colons are
            // replaced with dots, so an offset of +10:00 appears as +10.00.
            var todayStr = today.ToString("yyyy-MM-dd_HH.mmK").Replace(":", ".");
            return $"users-export-{todayStr}.csv";
        }

        /// <summary>
        /// Returns null when no matching user with an email and a login-role hash credential is
        /// found. Otherwise it returns the temporary password and whether email notification is on.
        /// </summary>
        public async Task<PasswordResetStatusDTO> ResetPassword(ResetPasswordDTO resetPassword)
        {
            // Throws only when both username and email are empty; a null DTO counts as both empty.
            if (string.IsNullOrEmpty(resetPassword?.Username))
            {
                if (string.IsNullOrEmpty(resetPassword?.Email))
                    throw new ArgumentNullException("Username and Email");
            }

            User user = null;
            if (!string.IsNullOrEmpty(resetPassword?.Username))
                user = _usersData.FindByUsername(resetPassword.Username);

            // When both fields are given, the email lookup runs second and replaces the username
            // match.
            if (!string.IsNullOrEmpty(resetPassword?.Email))
                user = _usersData.FindByEmail(resetPassword.Email);

            if (user?.Credentials != null && !string.IsNullOrEmpty(user.Email))
            {
                var credential = _credentialsDataStore.GetCredentials(user.Credentials);
                // Requiring a login role means users whose credential holds only endpoint.user get
                // no new password.
                if (credential is UserHashCredentials hashCredentials && Definitions.Roles.IsRcmLoginUser(hashCredentials.Roles))
                {
                    // always change password (so to limit password reset for RoomSign artificial users)
                    var newPassword = KeyGenerator.GetUniqueKey(10);
                    // The new 10-character key is stored only as a hash and flagged one-time,
                    // must-change and expiring two days from now in UTC. The plain value is kept
                    // only in the returned DTO and the notification.
                    hashCredentials.PasswordHash = CredentialsHelper.HashPassword(newPassword);
                    hashCredentials.RequirePasswordChange = true;
                    hashCredentials.OneTimePassword = true;
                    hashCredentials.ExpiresOn = DateTime.UtcNow.Add(PasswordExpiry);
                    _credentialsDataStore.UpdateCredentials(hashCredentials);
                    var resetStatus = new PasswordResetStatusDTO
                    {
                        EmailServerActive = _notificationsService.IsEnabled,
                        TempPassword = newPassword
                    };
                    // The temporary password is returned whether or not the email is sent, so a
                    // caller can pass it on when notifications are off.
                    if (_notificationsService.IsEnabled)
                        await _notificationsService.SendResetPasswordNotification(user, newPassword, default).ConfigureAwait(false);
                    return resetStatus;
                }
            }

            return null;
        }

        /// <summary>
        /// Rejects an empty or whitespace-containing current or new password before any lookup. A
        /// credential that is missing, or is not a hash credential, ends in ItemNotFoundException.
        /// </summary>
        public void ChangePassword(string credentialId, ChangePasswordDTO changePassword)
        {
            if (string.IsNullOrEmpty(credentialId))
                throw new ArgumentNullException("credentialId");

            if (changePassword == null)
                throw new ArgumentNullException("changePassword");

            if (string.IsNullOrEmpty(changePassword.CurrentPassword) || changePassword.CurrentPassword.Any(char.IsWhiteSpace))
                throw new ArgumentException("Current password invalid");

            if (string.IsNullOrEmpty(changePassword.NewPassword) || changePassword.NewPassword.Any(char.IsWhiteSpace))
                throw new ArgumentException("News password invalid");

            if (_credentialsDataStore.GetCredentials(credentialId) is UserHashCredentials credential)
            {
                if (!CredentialsHelper.VerifyHashedPassword(credential.PasswordHash, changePassword.CurrentPassword))
                    throw new ArgumentException("Current password invalid");

                // A successful change clears the one-time and must-change flags set by
                // ResetPassword. A null ExpiresOn removes any expiry, and a given one is stored in
                // UTC.
                credential.OneTimePassword = false;
                credential.RequirePasswordChange = false;
                credential.ExpiresOn = changePassword.ExpiresOn?.ToUniversalTime();
                credential.PasswordHash = CredentialsHelper.HashPassword(changePassword.NewPassword);

                _credentialsDataStore.UpdateCredentials(credential);
            }
            else
            {
                throw new ItemNotFoundException("User credential not found");
            }
        }

        // Populate DTO fields that are not stored on User entity
        private void MapCredentials(User user, UserDTO userDTO)
        {
            // Roles are rebuilt from scratch, so anything the mapper put in Roles is discarded;
            // roles come only from the credential record plus the tag rule below.
            userDTO.Roles = new List<string>();
            if (user.Credentials != null)
            {
                if (_credentialsDataStore.GetCredentials(user.Credentials) is UserHashCredentials userHashCredentials)
                {
                    userDTO.Credentials = _mapper.Map<UserHashCredentialsDTO>(userHashCredentials);
                    if (userHashCredentials.Roles != null)
                        userDTO.Roles.AddRange(userHashCredentials.Roles);
                }
            }

            // Work out if user is able to login to web API and is not just a source for RoomSign endpoints
            // Check for presence of tags to determine that the user is only a RoomSign user
            if (user.AuthTags != null && user.AuthTags.Count > 0)
            {
                // For example, credential roles [user] plus two auth tags give [user,
                // endpoint.user]; the Any check keeps endpoint.user from appearing twice.
                if (!userDTO.Roles.Any(r => r == Definitions.Roles.EndpointUser))
                    userDTO.Roles.Add(Definitions.Roles.EndpointUser);
            }
        }

        private void SetLoginUserCredentials(UserDTO userDTO, User user)
        {
            // Builds a complete replacement record from the DTO in the "web-api" context, the same
            // context DeleteUser counts in. An empty password leaves PasswordHash null, and
            // RequirePasswordChange defaults to false.
            var credentials = new UserHashCredentials
            {
                Username = userDTO.Credentials.Username,
                Email = userDTO.Credentials.Email,
                PasswordHash = string.IsNullOrEmpty(userDTO.Credentials.Password) ? null : CredentialsHelper.HashPassword(userDTO.Credentials.Password),
                RequirePasswordChange = userDTO.Credentials.RequirePasswordChange ?? false,
                ExpiresOn = userDTO.Credentials.ExpiresOn,
                Roles = userDTO.Roles,
                Context = "web-api"
            };

            if (!string.IsNullOrEmpty(user.Credentials?.Id))
            {
                // With an ID set but no hash credential stored under it, nothing is written, and
                // the user keeps its reference and SourceId unchanged.
                if (_credentialsDataStore.GetCredentials(user.Credentials.Id) is UserHashCredentials existing)
                {
                    credentials.Id = existing.Id;
                    // The new record takes the stored ID, and MergeSecrets receives the stored
                    // record, before the update replaces it.
                    credentials.MergeSecrets(existing);
                    _credentialsDataStore.UpdateCredentials(credentials);
                    user.Credentials = new CredentialsRef<UserHashCredentials> { Id = existing.Id };
                    // Both write paths reset SourceId to "web-api-" plus the DTO username,
                    // overriding any SourceId supplied by the caller.
                    user.SourceId = "web-api-" + userDTO.Username;
                    return;
                } 
            }
            else
            {
                var credId = _credentialsDataStore.AddCredentials(credentials);
                user.Credentials = new CredentialsRef<UserHashCredentials> { Id = credId };
                user.SourceId = "web-api-" + userDTO.Username;
            }
        }

        /// <summary>
        /// Checks credentials, username and roles in order and throws on the first failure. It also
        /// writes defaults back into the DTO, which the caller relies on afterwards.
        /// </summary>
        private static void ValidateLoginUser(UserDTO userDTO, bool add = false)
        {
            if (userDTO.Credentials == null)
            {
                throw new ArgumentNullException("Login user must have Credentials property");
            }

            if (string.IsNullOrEmpty(userDTO.Username) || userDTO.Username.Any(char.IsWhiteSpace))
            {
                throw new ArgumentException("Login user must have valid Username property");
            }

            if (userDTO.Roles == null || !userDTO.Roles.Any())
            {
                throw new ArgumentException("Login user must have Roles");
            }

            // An empty Credentials.Username is filled from Username, so only a conflicting
            // non-empty value fails. For example, "ops1" with an empty credential username passes,
            // while "ops1" with "ops2" throws.
            if (string.IsNullOrEmpty(userDTO.Credentials.Username))
            {
                userDTO.Credentials.Username = userDTO.Username;
            }

            if (userDTO.Username != userDTO.Credentials.Username)
            {
                throw new ArgumentException("Username does not match Credentials.Username");
            }

            // Email follows the same rule. If both emails are empty or null after the fill, they
            // compare equal and pass.
            if (string.IsNullOrEmpty(userDTO.Credentials.Email))
            {
                userDTO.Credentials.Email = userDTO.Email;
            }

            if (userDTO.Email != userDTO.Credentials.Email)
            {
                throw new ArgumentException("Email does not match Credentials.Email");
            }
        }
    }
}
