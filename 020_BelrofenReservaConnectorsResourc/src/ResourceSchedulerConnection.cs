/*
 * Holds the settings for a connection to a Resource Scheduler SOAP API: endpoint URL, credentials,
 * request timeout and trace logging, serialized to JSON with camel-case property names. The
 * constructor seeds the base class's sync direction and intervals. Equality and hashing both
 * combine the base result with Url and Credentials only, so connections differing just in timeout
 * or trace setting compare equal.
 */
using Newtonsoft.Json;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using System;

namespace Belrofen.Reserva.Connectors.ResourceScheduler {

  [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
  public class ResourceSchedulerConnection : Reserva.Model.ReservaConnectionBase, IEquatable<ResourceSchedulerConnection> {

    [FieldDescription("Timeout for server SOAP API requests, default 300 seconds. TimeSpan format, e.g. hh:mm:ss")]
    public TimeSpan ServerTimeout { get; set; } = TimeSpan.FromSeconds(300);

    /// <summary>
    /// Json.NET calls this constructor before it sets the stored properties, so saved values
    /// override these defaults.
    /// </summary>
    public ResourceSchedulerConnection() {
      SyncResources = ResourcesToSync.ResourcesFromReservaToResourceScheduler;
      PollingInterval = 60;
      ResourceSyncInterval = ConnectionConstants.DefaultResourceSyncInterval;
    }

    public override string ConnectionType => "ResourceScheduler";

    public override Guid ConnectionTypeGuid => ResourceSchedulerDescriptor.guid;

    public override bool IsLicensed => ResourceSchedulerDescriptor.SisLicensed;

    [FieldDescription("URL of Resource Scheduler SOAP API")]
    [System.ComponentModel.DataAnnotations.Url]
    [System.ComponentModel.DataAnnotations.Required]
    public string Url { get; set; }

    [FieldDescription("Username and password for SOAP API")]
    public CredentialsRef<UserCredentials> Credentials { get; set; }

    [FieldDescription("Enable SOAP request/response trace logging if true")]
    public bool EnableTraceLog { get; set; }

    public override bool Equals(object obj) {
      return Equals(obj as ResourceSchedulerConnection);
    }

    public bool Equals(ResourceSchedulerConnection other) {
      return base.Equals(other) &&
             Url == other.Url &&
             Credentials == other.Credentials;
    }

    /// <summary>
    /// Hashes the same members that Equals compares, so equal connections get equal hashes.
    /// </summary>
    public override int GetHashCode() {
      var hash = new HashCode();
      hash.Add(base.GetHashCode());
      hash.Add(Url);
      hash.Add(Credentials);
      return hash.ToHashCode();
    }
  }
}
