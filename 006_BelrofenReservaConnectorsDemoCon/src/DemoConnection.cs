/*
 * Holds settings for a demo connection, serialized to JSON with camelCase names, adding one string
 * property to the shared connection base. The constructor presets sync direction and intervals,
 * and equality and hashing extend the base comparison with that property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Belrofen.Model;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Connectors.DemoConnector;

[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
public class DemoConnection : ReservaConnectionBase, IEquatable<DemoConnection>
{
    public DemoConnection()
    {
        this.SyncResources = ResourcesToSync.ToBrg;
        this.PollingInterval = 60;
        this.ResourceSyncInterval = ConnectionConstants.DefaultResourceSyncInterval;
    }

    public override string ConnectionType => nameof(DemoConnection);
    /// <summary>
    /// Type identity and licence state come from DemoDescriptor, not from instance data.
    /// </summary>
    public override System.Guid ConnectionTypeGuid => DemoDescriptor.guid;
    public override bool IsLicensed => DemoDescriptor.SisLicensed;

    [FieldDescription("Demo property string")]
    [StringLength(255)]
    public string DemoProperty { get; set; }

    public override bool Equals(object obj) => this.Equals(obj as DemoConnection);

    public bool Equals(DemoConnection other) => base.Equals(other) && this.DemoProperty == other.DemoProperty;

    /// <summary>
    /// Combines the same values Equals compares, so equal connections hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(base.GetHashCode(), this.DemoProperty);
}
