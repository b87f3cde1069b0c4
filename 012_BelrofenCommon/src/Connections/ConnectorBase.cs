using Belrofen.Common;
using Belrofen.Model;

namespace Belrofen.Common.Connections
{
    /// <summary>
    /// Connector Base
    /// </summary>
    public abstract class ConnectorBase
    {
        /// <summary>
        /// Set of Connection data for this connector
        /// </summary>
        public ConnectionBase ConnectionData { get; set; }
    }
}
