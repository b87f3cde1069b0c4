using System.Collections.Generic;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model;

namespace Belrofen.Common
{
    /// <summary>
    /// Data store for the system Credentials
    /// </summary>
    public interface ICredentialsDataStore
    {
        /// <summary>
        /// Add
        /// </summary>
        /// <param name="credentials"></param>
        /// <returns></returns>
        string AddCredentials(BaseCredentials credentials);
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="credentials"></param>
        void UpdateCredentials(BaseCredentials credentials);
        /// <summary>
        /// Merge secrets and then Update
        /// </summary>
        /// <param name="id"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        string MergeCredentials(string id, BaseCredentials credentials);
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id"></param>
        void DeleteCredentials(string id);
        /// <summary>
        /// Get by ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        BaseCredentials GetCredentials(string id);
        /// <summary>
        /// Get by ID
        /// </summary>
        /// <param name="cref"></param>
        /// <returns></returns>
        BaseCredentials GetCredentials(CredentialsRefBase cref);
        /// <summary>
        /// Find by Username and optional context
        /// </summary>
        /// <param name="username"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        IEnumerable<UserHashCredentials> FindUserHashCredentials(string username, string context = null);
        /// <summary>
        /// Count
        /// </summary>
        int Count { get; }
        /// <summary>
        /// GetAll
        /// </summary>
        IEnumerable<BaseCredentials> GetAllCredentials(string context = null);
    }
}
