/*
 * Describes the settings of a Graph-based Exchange connection. It extends the shared connection
 * base with a polling batch size, application credentials and a cloud instance, and fixes the
 * connection type name, type GUID and licensing flag. Instances are compared and hashed by these
 * settings together with the base ones.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi;

namespace Belrofen.Reserva.Connectors.ExchangeGraph
{
    /// <summary>
    /// Properties are serialized in camel case, so PollingBatchSize appears in JSON as
    /// pollingBatchSize.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ExchangeGraphConnection : ReservaConnectionBase, IEquatable<ExchangeGraphConnection>
    {
        [FieldDescription("Polling requests can be sent in batches of resources to request. The size specifies the size of a batch. Default 20")]
        public int PollingBatchSize { get; set; } = 20;

        /// <summary>
        /// The base constructor runs first, so these values replace whatever it set; sync defaults
        /// to calendars.
        /// </summary>
        public ExchangeGraphConnection() : base()
        {
            SyncResources = ResourcesToSync.Calendars;
            PollingInterval = 60;
            ResourceSyncInterval = ConnectionConstants.DefaultResourceSyncInterval;
        }

        public override string ConnectionType => "ExchangeGraph";
        public override Guid ConnectionTypeGuid => ExchangeGraphDescriptor.guid;
        public override bool IsLicensed => ExchangeGraphDescriptor.SisLicensed;

        [FieldDescription("Application credentials for Graph API")]
        public CredentialsRef<KeyCredentials> Credentials { get; set; }

        [FieldDescription("Cloud instance for Azure AD and Graph API endpoints. Options 'Global' (default), 'China', 'Germany', 'US_GOV'")]
        public CloudInstance CloudInstance { get; set; }

        /// <summary>
        /// Any object that is not an ExchangeGraphConnection becomes null before the typed
        /// comparison.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as ExchangeGraphConnection);
        public bool Equals(ExchangeGraphConnection other) => base.Equals(other) &&
                Credentials == other.Credentials &&
                CloudInstance == other.CloudInstance &&
                PollingBatchSize == other.PollingBatchSize;

        /// <summary>
        /// Mixes the base hash with the same three fields Equals compares, so hashing follows the
        /// same fields as equality.
        /// </summary>
        public override int GetHashCode()
        {
            HashCode hash = new();
            hash.Add(base.GetHashCode());
            hash.Add(Credentials);
            hash.Add(CloudInstance);
            hash.Add(PollingBatchSize);
            return hash.ToHashCode();
        }
    }
}
