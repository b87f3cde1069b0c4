/*
 * Calls PopulateEffectiveProperties on each room, enumerating the sequence once in order.
 */
namespace Belrofen.Reserva.Model.RoomFacilities;

public static class RoomExtentionMethods
{
    public static void PopulateEffectiveProperties(this IEnumerable<Room> rooms)
    {
        foreach (var room in rooms)
            room.PopulateEffectiveProperties();
    }
}
