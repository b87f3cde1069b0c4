/*
 * Provides one shared read-only string, "Default", used as the default root room group name.
 */
namespace Belrofen.Reserva.RoomFacilities.Data;

#pragma warning disable S1118 // Utility classes should not have public constructors
internal class Constants
#pragma warning restore S1118 // Utility classes should not have public constructors
{
	public static readonly string DefaultRootRoomGroup = "Default";
}
