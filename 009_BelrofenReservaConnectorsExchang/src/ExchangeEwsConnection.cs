/*
 * Holds the settings of one Exchange EWS connection: the endpoint URL, a reference to stored
 * credentials, and the impersonation and description options. The constructor sets defaults for
 * the connection type. Equals and GetHashCode extend the base comparison with these four settings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Connectors.ExchangeEws
{
    /// <summary>
    /// Properties serialize under camelCase names, e.g. useImpersonation.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ExchangeEwsConnection : ReservaConnectionBase, IEquatable<ExchangeEwsConnection>
    {
        /// <summary>
        /// These are only starting values: a deserializer that calls this constructor and then sets
        /// the properties replaces them with the stored ones.
        /// </summary>
        public ExchangeEwsConnection() : base()
        {
            // Rooms come from the server's room lists.
            SyncResources = ResourcesToSync.Calendars;
            PollingInterval = 60;
            ResourceSyncInterval = ConnectionConstants.DefaultResourceSyncInterval;
        }

        public override string ConnectionType => "ExchangeEws";
        /// <summary>
        /// Ties a stored connection to this connector's descriptor; it is the value the connection
        /// store's GetConnections filter compares against.
        /// </summary>
        public override Guid ConnectionTypeGuid => ExchangeEwsDescriptor.guid;
        public override bool IsLicensed => ExchangeEwsDescriptor.SisLicensed;

        [FieldDescription("URL of the Exchange Web Services endpoint, e.g. https://mail.example.com/EWS/Exchange.asmx")]
        [System.ComponentModel.DataAnnotations.Url]
        [System.ComponentModel.DataAnnotations.Required]
        public string Url { get; set; }

        [FieldDescription("Username and password of the service account")]
        public CredentialsRef<UserCredentials> Credentials { get; set; }

        [FieldDescription("Act as each room mailbox (the service account needs the ApplicationImpersonation role) instead of using delegate access")]
        public bool UseImpersonation { get; set; }

        [FieldDescription("Read the body of each meeting as its description")]
        public bool PopulateEventDescription { get; set; }

        /// <summary>
        /// An object of any other type becomes null through the as cast and is then handled by the
        /// typed Equals.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as ExchangeEwsConnection);

        public bool Equals(ExchangeEwsConnection other) => base.Equals(other) &&
                Url == other.Url &&
                Credentials == other.Credentials &&
                UseImpersonation == other.UseImpersonation &&
                PopulateEventDescription == other.PopulateEventDescription;

        /// <summary>
        /// Hashes the same four fields that Equals compares, plus the base hash. Connections that
        /// Equals accepts therefore hash alike, provided the base hash follows the base Equals.
        /// </summary>
        public override int GetHashCode()
        {
            HashCode hash = new();
            hash.Add(base.GetHashCode());
            hash.Add(Url);
            hash.Add(Credentials);
            hash.Add(UseImpersonation);
            hash.Add(PopulateEventDescription);
            return hash.ToHashCode();
        }
    }
}
