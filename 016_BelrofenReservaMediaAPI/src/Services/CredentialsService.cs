/*
 * Manages the username and password-hash credentials for the media API. At start-up it either
 * creates a default admin credential in the media-api context or tidies up an existing one. Its
 * verify methods check login attempts against the stored hashes and only read the credentials
 * store, while Initialise must run for the default credential to exist.
 */
using System.Linq;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class CredentialsService
    {
        private const string ContextMediaApi = "media-api";
        private const string DefaultMediaAdminUsername = "admin";
        private const string DefaultMediaAdminPassword = "password";

        ICredentialsDataStore CredentialsData { get; }
        IUsersDataStore UsersData { get; }

        #region Constructor

        public CredentialsService(ICredentialsDataStore credentialsDataStore, IUsersDataStore usersDataStore)
        {
            CredentialsData = credentialsDataStore;
            UsersData = usersDataStore;
        }

        #endregion

        #region Initialisation

        public void Initialise()
        {
            CheckLegacyCredentials();
        }

        /// <summary>
        /// Takes the first media-api credential only if it is a UserHashCredentials; if there is
        /// none, a default admin credential with a freshly hashed default password is added
        /// instead.
        /// </summary>
        private void CheckLegacyCredentials()
        {
            var local = CredentialsData.GetAllCredentials(ContextMediaApi);
            var credentials = local.FirstOrDefault(u => u.Context == ContextMediaApi) as UserHashCredentials;
            if (credentials != null)
            {
                // remove any assigned roles - not supported in this release
                if (credentials.Roles?.Count > 0)
                {
                    credentials.Roles.Clear();
                    CredentialsData.UpdateCredentials(credentials);
                }

                // delete user for legacy credentials from previous release
                var user = UsersData.FindUser("media-api-" + credentials.Username);
                if (user != null)
                {
                    UsersData.DeleteUser(user.Id);
                }
            }
            else
            {
                CredentialsData.AddCredentials(new UserHashCredentials
                {
                    Username = DefaultMediaAdminUsername,
                    PasswordHash = CredentialsHelper.HashPassword(DefaultMediaAdminPassword),
                    Context = ContextMediaApi
                });
            }
        }
        
        #endregion

        /// <summary>
        /// Only the first credential found for the username in the media-api context is checked;
        /// null means an unknown user or a wrong password.
        /// </summary>
        public UserHashCredentials VerifyMediaLegacyCredentials(string username, string password)
        {
            var userCredentials = CredentialsData.FindUserHashCredentials(username, ContextMediaApi)?.FirstOrDefault();
            if (userCredentials != null && CredentialsHelper.VerifyHashedPassword(userCredentials.PasswordHash, password))
            {
                return userCredentials;
            }

            return null;
        }

        /// <summary>
        /// Searches without a context, so a matching username from any context can succeed; only
        /// the first match is checked.
        /// </summary>
        public bool VerifyCredentials(string username, string password)
        {
            var userCredentials = CredentialsData.FindUserHashCredentials(username)?.FirstOrDefault();
            return userCredentials != null && CredentialsHelper.VerifyHashedPassword(userCredentials.PasswordHash, password);
        }

        public bool HashVerifyCredentials(string username, string hashP)
        {
            var userCredentials = CredentialsData.FindUserHashCredentials(username).FirstOrDefault();
            return userCredentials != null && CredentialsHelper.VerifyHashedPassword(hashP, userCredentials.PasswordHash);
        }
    }
}
