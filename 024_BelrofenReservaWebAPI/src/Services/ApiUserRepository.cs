/*
 * Looks up and checks web-API logins held in the credentials store under the "web-api" context,
 * and links them to user profiles in the users store. Construction seeds two accounts when none
 * fit: an administrator holding manager.admin and an analytics-only account, each with a hashed
 * default password, a forced password change and a matching user record. ValidateCredentials
 * builds on FindByUsername, then applies one-time-password and expiry rules, writing changes back
 * to the store before returning the credentials.
 */
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.Services
{
    internal class ApiUserRepository : IApiUserRepository
    {
        private readonly ICredentialsDataStore _credentialsStore;
        private readonly IUsersDataStore _usersDataStore;

        /// <summary>
        /// Every credential created or searched here is stored under this context; FindBySubjectId
        /// is the one lookup that does not filter by it.
        /// </summary>
        public const string ContextWebApi = "web-api";

        public ApiUserRepository(ICredentialsDataStore credentialsDataStore, IUsersDataStore usersDataStore)
        {
            _credentialsStore = credentialsDataStore;
            _usersDataStore = usersDataStore;
            CheckDefaultUsers();
        }

        private void CheckDefaultUsers()
        {
            // Fetched once; both role checks below search this snapshot, so accounts added during
            // this call are not in it.
            var credentials = _credentialsStore.GetAllCredentials(ContextWebApi);
            // The as cast yields null for credentials of other types, which counts as no admin and
            // triggers seeding.
            var item = credentials.FirstOrDefault(u => u.Roles != null && u.Roles.Contains("manager.admin")) as UserHashCredentials;
            if (item is null)
            {
                item = new UserHashCredentials()
                {
                    Username = "remote",
                    PasswordHash = CredentialsHelper.HashPassword("9999"),
                    Context = ContextWebApi,
                    Roles = new List<string>() { "user", "manager.admin", "analytics.user" },
                    RequirePasswordChange = true
                };
                // The ID returned by the store is kept so the user record below can reference
                // these credentials.
                item.Id = _credentialsStore.AddCredentials(item);
            }
            // The profile is looked up by the credential's username, whether found or just
            // created, so a missing profile is restored even for existing credentials.
            var user = _usersDataStore.FindByUsername(item.Username);
            if (user is null)
            {
                _usersDataStore.AddUser(new User()
                {
                    SourceId = "web-api-" + item.Username,
                    Username = item.Username,
                    Credentials = new CredentialsRef<UserHashCredentials>() { Id = item.Id },
                    FullName = "Administrator"
                });
            }
            // Excluding manager.admin means the seeded admin, which also holds analytics.user,
            // does not satisfy this check.
            item = credentials.FirstOrDefault(u => u.Roles != null && u.Roles.Contains("analytics.user") && !u.Roles.Contains("manager.admin")) as UserHashCredentials;
            if (item is null)
            {
                item = new UserHashCredentials()
                {
                    Username = "reserva",
                    PasswordHash = CredentialsHelper.HashPassword("9999"),
                    Context = ContextWebApi,
                    Roles = new List<string>() { "user", "analytics.user" },
                    RequirePasswordChange = true
                };
                item.Id = _credentialsStore.AddCredentials(item);
            }
            user = _usersDataStore.FindByUsername(item.Username);
            if (user is null)
            {
                _usersDataStore.AddUser(new User()
                {
                    SourceId = "web-api-" + item.Username,
                    Username = item.Username,
                    Credentials = new CredentialsRef<UserHashCredentials>() { Id = item.Id },
                    FullName = "Analytics User",
                });
            }
        }

        public UserHashCredentials FindBySubjectId(string subjectId)
        {
            if (string.IsNullOrEmpty(subjectId))
            {
                throw new ArgumentNullException(nameof(subjectId));
            }
            Log.Debug("Services.UserRepository.FindBySubjectId - finding user by subject ID '{SubjectId}'", subjectId);
            // Matches by credential ID in any context; credentials that are not hash credentials
            // give null.
            return _credentialsStore.GetCredentials(subjectId) as UserHashCredentials;
        }

        public UserHashCredentials FindByUsername(string username)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }
            Log.Debug("Services.UserRepository.FindByUsername - finding user by username '{Username}'", username);
            // If several credentials share the name, only the first is used; a null result list
            // also gives null.
            var user = _credentialsStore.FindUserHashCredentials(username, context: ContextWebApi)?.FirstOrDefault();
            if (user is not null)
            {
                Log.Debug("Services.UserRepository.FindByUsername - user match");
                return user;
            }
            return null;
        }

        public UserHashCredentials ValidateCredentials(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            Log.Debug("Services.UserRepository.ValidateCredentials - validating credentials for username '{Username}'", username);

            var user = FindByUsername(username);
            if (user is not null)
            {
                // An expired one-time password is rejected before the hash is checked. Example: a
                // one-time password expiring at 10:00 and tried at 10:05 returns null.
                if(user.OneTimePassword && user.ExpiresOn is not null && user.ExpiresOn < System.DateTime.UtcNow)
                {
                    Log.Debug("Services.UserRepository.ValidateCredentials - one-time password expired for username '{Username}'", username);
                }
                else if (CredentialsHelper.VerifyHashedPassword(user.PasswordHash, password))
                {
                    Log.Debug("Services.UserRepository.ValidateCredentials - credentials valid for username '{Username}'", username);

                    // Amend password reset
                    var changed = false;
                    // A successful one-time login sets the expiry to now, so any later attempt
                    // fails the check above, and it forces a password change.
                    if (user.OneTimePassword)
                    {
                        user.ExpiresOn = System.DateTime.UtcNow;
                        user.RequirePasswordChange = true;
                        changed = true;
                    }
                    else if (user.ExpiresOn is not null && user.ExpiresOn < System.DateTime.UtcNow)
                    {
                        // An ordinary password past its expiry still logs in, but is flagged to
                        // require a change.
                        user.RequirePasswordChange = true;
                        changed = true;
                    }
                    // The store is written only when a flag changed, so plain logins cost no
                    // update.
                    if (changed)
                    {
                        _credentialsStore.UpdateCredentials(user);
                    }

                    return user;
                }
                else
                {
                    Log.Debug("Services.UserRepository.ValidateCredentials - credentials not valid for username '{Username}'", username);
                }
            }

            // Unknown users, expired one-time passwords and wrong passwords all end here as null.
            return null;
        }

        public Belrofen.Model.User GetUserDetails(string username)
        {
            // Reads the profile store rather than credentials, and passes the username through
            // without the null checks used above.
            return _usersDataStore.FindByUsername(username);
        }
    }
}
