namespace Belrofen.Model
{
    /// <summary>
    /// The resource (room) and room list a device is assigned to.
    /// </summary>
    public class DeviceResource
    {
        public string ResourceId { get; set; }

        public string RoomListId { get; set; }
    }
}
