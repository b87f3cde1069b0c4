/*
 * Wraps an ICredentialsDataStore built by CredentialsDataStoreFactory, logs most calls at debug
 * level and forwards them unchanged to the wrapped store. It adds two pieces of logic of its own:
 * resolving a credentials reference, and turning stored user credentials into a NetworkCredential.
 * Both go through GetCredentials(string). The backend is fixed at construction and is never
 * replaced afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Serilog;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Model.Configuration;

namespace Belrofen.Credentials.Data
{
    public class CredentialsData : ICredentialsDataStore
    {
        /// <summary>
        /// Backend chosen once by the factory; every member below delegates to it.
        /// </summary>
        private readonly ICredentialsDataStore _credentialsDataStore;

        /// <summary>
        /// With all defaults this asks for a file store with a null name, which the LiteDB store
        /// rejects with ArgumentNullException, so callers choosing File must pass a path.
        /// </summary>
        public CredentialsData(DataStoreType dataStoreType = DataStoreType.File, string name = null, bool readOnly = false)
        {
            _credentialsDataStore = CredentialsDataStoreFactory.Create(dataStoreType, name, readOnly);
        }

        /// <summary>
        /// Type and name come from the configuration object; a null dataStoreConfig throws
        /// NullReferenceException before the factory is reached.
        /// </summary>
        public CredentialsData(DataStore dataStoreConfig, bool readOnly = false)
        {
            _credentialsDataStore = CredentialsDataStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName, readOnly);
        }

        public string AddCredentials(BaseCredentials credentials)
        {
            Log.Debug("CredentialsStore - Adding credentials");
            return _credentialsDataStore.AddCredentials(credentials);
        }

        public void UpdateCredentials(BaseCredentials credentials)
        {
            Log.Debug("CredentialsStore - Updating credentials with ID '{Id}'", credentials?.Id);
            _credentialsDataStore.UpdateCredentials(credentials);
        }

        public string MergeCredentials(string id, BaseCredentials credentials)
        {
            Log.Debug("CredentialsStore - Merging credentials with ID '{Id}'", id);
            return _credentialsDataStore.MergeCredentials(id, credentials);
        }

        public void DeleteCredentials(string id)
        {
            Log.Debug("CredentialsStore - Deleting credentials with ID '{Id}'", id);
            _credentialsDataStore.DeleteCredentials(id);
        }

        public BaseCredentials GetCredentials(string id)
        {
            Log.Debug("CredentialsStore - Get credentials with ID '{Id}'", id);
            return _credentialsDataStore.GetCredentials(id);
        }

        public BaseCredentials GetCredentials(CredentialsRefBase cref)
        {
            // A null reference or a null Id gives null without touching the store; an empty Id
            // still reaches the store, which throws ArgumentNullException.
            return cref?.Id == null ? null : GetCredentials(cref.Id);
        }

        public IEnumerable<UserHashCredentials> FindUserHashCredentials(string username, string context = null)
        {
            Log.Debug("CredentialsStore - Get credentials with username '{Username}' for context '{Context}'", username, context);
            return _credentialsDataStore.FindUserHashCredentials(username, context);
        }

        /// <summary>
        /// Returns null rather than throwing when the entry is missing, is of another type, or
        /// lacks a usable username or password.
        /// </summary>
        public NetworkCredential GetNetworkCredential(string id)
        {
            Log.Debug("CredentialsStore - Get NetworkCredential with ID '{Id}'", id);

            // Retrieve the Credentials
            string username = null;
            string domain = null;
            string password;
            var credentials = GetCredentials(id);
            switch (credentials)
            {
                case UserCredentials creds:
                    if (string.IsNullOrEmpty(creds.Username) || creds.Password == null || creds.Password.Length == 0) return null;
                    // Splits on the first backslash only: CORP\alice gives domain CORP and user
                    // alice, .\alice gives user alice with no domain, and CORP\ leaves an empty
                    // username, which is rejected below.
                    var usernameParts = creds.Username.Split(new[] { '\\' }, 2);
                    switch (usernameParts.Length)
                    {
                        case 1:
                            username = usernameParts[0];
                            break;
                        case 2:
                            username = usernameParts[1];
                            if (usernameParts[0] != ".") domain = usernameParts[0];
                            break;
                    }
                    if (string.IsNullOrEmpty(username)) return null;
                    password = creds.Password;
                    break;

                // Domain is taken as stored; a null or empty domain is handled by the check after
                // the switch.
                case UserDomainCredentials creds:
                    if (string.IsNullOrEmpty(creds.Username) || creds.Password == null || creds.Password.Length == 0) return null;
                    username = creds.Username;
                    domain = creds.Domain;
                    password = creds.Password;
                    break;

                // Also covers a null result from GetCredentials, since a type pattern never
                // matches null.
                default:
                    return null;
            }

            // Without a domain the two-argument constructor is used, so the credential carries no
            // domain part.
            if (string.IsNullOrEmpty(domain)) return new NetworkCredential(username, password);
            return new NetworkCredential(username, password, domain);
        }

        public int Count => _credentialsDataStore.Count;

        public IEnumerable<BaseCredentials> GetAllCredentials(string context = null)
        {
            Log.Debug("CredentialsStore - Get all credentials");
            return _credentialsDataStore.GetAllCredentials(context);
        }
    }
}
