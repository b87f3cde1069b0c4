/*
 * Abstract connection settings for Reserva data sources. It adds a query window to ConnectionBase:
 * StartOffset before the current time and EndOffset after it. Equality and hashing are extended to
 * cover both offsets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;
using System;

namespace Belrofen.Reserva.Model
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public abstract class ReservaConnectionBase : ConnectionBase, IEquatable<ReservaConnectionBase>
    {
        public override bool Equals(object? obj)
        {
            return Equals(obj as ReservaConnectionBase);
        }

        /// <summary>
        /// Inherited fields are checked first; other is dereferenced only once that check passes.
        /// </summary>
        public bool Equals(ReservaConnectionBase? other)
        {
            return base.Equals(other) &&
                StartOffset == other!.StartOffset &&
                EndOffset == other.EndOffset;
        }

        /// <summary>
        /// Hashes the inherited value plus both offsets, the same inputs Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(StartOffset);
            hash.Add(EndOffset);
            return hash.ToHashCode();
        }

        [FieldDescription("Time offset before now for data source queries, default 2 days")]
        public TimeSpan StartOffset { get; set; } = ReservaConnectionConstants.DefaultStartOffset;

        [FieldDescription("Time offset after now for data source queries, default 14 days")]
        public TimeSpan EndOffset { get; set; } = ReservaConnectionConstants.DefaultEndOffset;
    }
}
