/*
 * Defines the status enums that the web API uses for connections, devices, resources and resource
 * syncing. Each one carries Newtonsoft's StringEnumConverter, so JSON holds member names such as
 * "Active" instead of their numeric values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConnectionStatus
    {
        Active,
        Inactive,
        Error,
        Disabled
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum DeviceStatus
    {
        Online,
        Overdue,
        Pending,
        Offline
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResourceStatus
    {
        Unknown,
        Available,
        Occupied,
        Inactive,
        Deleted,
        Error
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResourceSyncStatus
    {
        Unknown,
        /// <summary>
        /// Description attributes give readable text for some multi-word members. The JSON
        /// converter ignores them and still writes the member name, for example UpToDate.
        /// </summary>
        [Description("Up to Date")]
        UpToDate,
        Overdue,
        [Description("Player overdue")]
        PlayerOverdue,
        [Description("Sync Error")]
        SyncError,
        Inactive
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConnectionStatusDetail
    {
        Unknown,
        Active,
        Inactive,
        Overdue,
        Error,
        [Description("Not Loaded")]
        NotLoaded,
        [Description("Not Licensed")]
        NotLicensed,
        Disabled
    }
}
