using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Belrofen.Model;

namespace Belrofen.Common
{
    /// <summary>
    /// Connector to get / update stuff
    /// </summary>
    public interface IConnector
    {
        /// <summary>
        /// Set of Connection data for this connector
        /// </summary>
        ConnectionBase ConnectionData { get; set; }
        /// <summary>
        /// Called before the first Get / Update action is done
        /// </summary>
        /// <returns></returns>
        Task Initialise(CancellationToken token);
        /// <summary>
        /// Update resources
        /// </summary>
        /// <param name="resources">Resources to update</param>
        /// <returns></returns>
        Task Run(IEnumerable<Resource> resources, CancellationToken token);
        /// <summary>
        /// Get resources
        /// </summary>
        /// <returns>The resources from the external system</returns>
        Task<IEnumerable<Resource>> GetResources(CancellationToken token);

        /// <summary>
        /// Guid
        /// </summary>
        System.Guid Guid { get; }

        /// <summary>
        /// Unique ID for this connection
        /// </summary>
        string ConnectionId { get;}
        /// <summary>
        /// Name of this connection
        /// </summary>
        string ConnectionName { get;  }

        /// <summary>
        /// Test
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        Task<ConnectionTestResult> Test(CancellationToken token = default);
    }
}
