namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// DTO object for the room status page to display room information along with its status.
    /// </summary>
    public class RoomStatusDTO
    {
        /// <summary>
        /// The Id of the room in Reserva.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of the room (SourceId).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the room (Name).
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The description given to the room.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The ID of the group this room is in, if any.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// The full path to this room, i.e. building/floor/wing.
        /// </summary>
        public string GroupNamePath { get; set; }

        /// <summary>
        /// List of any tags assigned to this room.
        /// </summary>
        public IEnumerable<string> Tags { get; set; }

        /// <summary>
        /// Status of the room.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// The ID of the connection that manages this room.
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// Name of the connection that manages this room.
        /// </summary>
        public string ConnectionName { get; set; }

        /// <summary>
        /// Type of connection that manages this room.
        /// </summary>
        public string ConnectionType { get; set; }

        /// <summary>
        /// Status of the connection that manages this room.
        /// </summary>
        public string ConnectionStatus { get; set; }

        /// <summary>
        /// Whether this room is enabled or disabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Whether this room has been logically deleted.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// The status of the connection in relation to synchronising resources.
        /// </summary>
        public string SyncStatus { get; set; }

        /// <summary>
        /// Message from the room showing its status.
        /// </summary>
        public string LastStatusMessage { get; set; }

        /// <summary>
        /// The serial number of the device in this room, if any.
        /// </summary>
        public string DeviceSerial { get; set; }
    }
}
