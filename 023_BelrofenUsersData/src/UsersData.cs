/*
 * Wraps a users data store built by a factory from a store type, an optional name and a read-only
 * flag, and exposes it through the same store interface. Each interface member passes its
 * arguments straight to the wrapped store and returns that store's result unchanged. Every method
 * except LastUpdate first throws UsersDataStoreException when no store is held. The wrapped store
 * is owned by this object and is disposed once, when the wrapper is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;



namespace Belrofen.Users.Data
{
    public class UsersData : IUsersDataStore, IDisposable
    {
        /// <summary>
        /// Assigned once in either constructor and released in Dispose(bool).
        /// </summary>
        private readonly IUsersDataStore _usersDataStore;

        /// <summary>
        /// With all defaults, this builds a writable LiteDb-backed store with a null name. A store
        /// type the factory does not handle throws ArgumentException from here.
        /// </summary>
        public UsersData(DataStoreType dataStoreType = DataStoreType.LiteDb, string? name = null, bool readOnly = false)
        {
            _usersDataStore = UsersDataStoreFactory.Create(dataStoreType, name, readOnly);
        }

        /// <summary>
        /// Only the type and name are read from the configuration, and readOnly comes from the
        /// argument. A null configuration throws NullReferenceException before any store is
        /// created.
        /// </summary>
        public UsersData(DataStore dataStoreConfig, bool readOnly = false)
        {
            _usersDataStore = UsersDataStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName, readOnly);
        }

        #region Interface implementation
        public User AddUser(User user)
        {
            // The same guard opens each method. Because the field is readonly and set in both
            // constructors, it fires only if the factory yields null.
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.AddUser(user);
        }

        public void AddUsers(IEnumerable<User> usersToAdd)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            _usersDataStore.AddUsers(usersToAdd);
        }
        public User AddTagToUser(string userId, UserTag userTag)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.AddTagToUser(userId, userTag);
        }
        public void ValidateTags(User user)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            _usersDataStore.ValidateTags(user);
        }


        public void DeleteUser(string id)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            _usersDataStore.DeleteUser(id);
        }

        public void DeleteUsers(IEnumerable<User> usersToDelete)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            _usersDataStore.DeleteUsers(usersToDelete);
        }

        /// <summary>
        /// Both lookups default to null and are passed through as given, so how a null or a
        /// doubly-set pair is matched is decided by the wrapped store.
        /// </summary>
        public User? FindUser(string sourceId = null, string email = null)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.FindUser(sourceId, email);
        }

        public  User? FindByUsername(string username)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.FindByUsername(username);
        }


        public User? FindByEmail(string email)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.FindByEmail(email);
        }

        public IEnumerable<User> GetUsers(bool onlyWithTags = false)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.GetUsers(onlyWithTags);
        }
        public User GetUser(string id)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.GetUser(id);
        }

        public void UpdateUser(User userToUpdate)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            _usersDataStore.UpdateUser(userToUpdate);
        }

        public void UpdateUsers(IEnumerable<User> usersToUpdate)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            _usersDataStore.UpdateUsers(usersToUpdate);
        }

        public int UsersCount(bool onlyWithTags = false)
        {
            if (_usersDataStore is null)
            {
                throw new UsersDataStoreException("Users data store not initialised");
            }
            return _usersDataStore.UsersCount(onlyWithTags);
        }

        /// <summary>
        /// Unlike the methods above, this reads the wrapped store directly without the
        /// initialisation guard.
        /// </summary>
        public DateTime LastUpdate => _usersDataStore.LastUpdate;

        #endregion
        #region IDisposable logic

        /// <summary>
        /// Set on the first disposal so that later calls do nothing and the store is not disposed
        /// twice.
        /// </summary>
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The store is released only on explicit disposal, when disposing is true. A call
                // with false just marks the object disposed.
                if (disposing)
                {
                    _usersDataStore?.Dispose();
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // No finalizer is declared here, but suppressing one keeps a derived class that adds a
            // finalizer from running it after explicit disposal.
            GC.SuppressFinalize(this);
        }
        #endregion 
    }
}
