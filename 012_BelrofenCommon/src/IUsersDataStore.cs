using System;
using System.Collections.Generic;
using Belrofen.Model;
using Belrofen.Model.Notifications;

namespace Belrofen.Common
{
    /// <summary>
    /// User data store interface
    /// </summary>
    public interface IUsersDataStore : IDisposable
    {
        /// <summary>
        /// Add a user
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        User AddUser(User user);

        /// <summary>
        /// Bulk upsert user
        /// </summary>
        /// <param name="usersToAdd"></param>
        void AddUsers(IEnumerable<User> usersToAdd);

        /// <summary>
        /// Add a new tag to an existing user
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userTag"></param>
        /// <returns></returns>
        User AddTagToUser(string userId, UserTag userTag);

        /// <summary>
        /// Validate the tags
        /// </summary>
        /// <param name="user"></param>
        void ValidateTags(User user);

        /// <summary>
        /// Update a user
        /// </summary>
        /// <param name="userToUpdate"></param>
        void UpdateUser(User userToUpdate);

        /// <summary>
        /// Bulk update uses
        /// </summary>
        /// <param name="usersToUpdate"></param>
        void UpdateUsers(IEnumerable<User> usersToUpdate);

        /// <summary>
        /// Delete a user
        /// </summary>
        /// <param name="id"></param>
        void DeleteUser(string id);

        /// <summary>
        /// Bulk deletion of users
        /// </summary>
        /// <param name="usersToDelete"></param>
        void DeleteUsers(IEnumerable<User> usersToDelete);

        /// <summary>
        /// Get all users.
        /// </summary>
        /// <returns>collection of users</returns>
        IEnumerable<User> GetUsers(bool onlyWithTags = false);

        /// <summary>
        /// Get a specific user
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        User GetUser(string id);

        /// <summary>
        /// Find User
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        User FindUser(string sourceId = null, string email = null);

        /// <summary>
        /// Find user by username
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        User FindByUsername(string username);
        /// <summary>
        /// Find user by email address
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        User FindByEmail(string email);

        /// <summary>
        /// How many users we have
        /// </summary>
        /// <returns></returns>
        int UsersCount(bool onlyWithTags = false);

        /// <summary>
        /// Get the last update time
        /// </summary>
        DateTime LastUpdate { get; }
    }
}
