/*
 * Describes a Facilitor connection: defaults set at construction, a required well-formed API URL,
 * a stored key-credentials reference, and type and licence details from the descriptor. Newtonsoft
 * serializes it with camelCase names. Equality and hashing combine base state with the credentials
 * reference and URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Reserva.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Belrofen.Reserva.Connectors.Facilitor
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class FacilitorConnection : ReservaConnectionBase, IEquatable<FacilitorConnection>
    {
        /// <summary>
        /// Newtonsoft calls this parameterless constructor before filling properties, so fields
        /// absent from the JSON keep these defaults.
        /// </summary>
        public FacilitorConnection()
        {
            SyncResources = ResourcesToSync.BookableResources;
            PollingInterval = 60;
            ResourceSyncInterval = ConnectionConstants.DefaultResourceSyncInterval;
        }

        public override string ConnectionType => "Facilitor";
        public override Guid ConnectionTypeGuid => FacilitorDescriptor.guid;
        public override bool IsLicensed => FacilitorDescriptor.SisLicensed;

        [FieldDescription("Application credentials for Facilitor API")]
        public CredentialsRef<KeyCredentials?>? Credentials { get; set; }

        [FieldDescription("URL of instance for API endpoints.")]
        [Url]
        [Required]
        public string? URL { get; set; }

        public override bool Equals(object? obj)
        {
            // Objects of other types become null here and go to the typed overload.
            return Equals(obj as FacilitorConnection);
        }

        public bool Equals(FacilitorConnection? other)
        {
            return base.Equals(other) &&
                      EqualityComparer<CredentialsRef<KeyCredentials>?>.Default.Equals(Credentials, other?.Credentials) &&
                      URL == other?.URL;
        }

        public override int GetHashCode()
        {
            // Hashes the same three parts that Equals compares, so equal connections hash equally.
            HashCode hash = new();
            hash.Add(base.GetHashCode());
            hash.Add(Credentials);
            hash.Add(URL);
            return hash.ToHashCode();
        }
    }
}
