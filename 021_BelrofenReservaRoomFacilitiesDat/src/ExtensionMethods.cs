using System.Collections.Generic;
using System.Linq;
using Belrofen.Model;

namespace Belrofen.Reserva.RoomFacilities.Data;

internal static class ExtensionMethods
{
    /// <summary>
    /// Removes every item with the given id from a list of stored references; true if any was removed.
    /// </summary>
    public static bool RemoveById<T>(this IList<T> list, string id)
        where T : IEntity<string>
    {
        var items = list.Where(i => i != null && i.Id == id).ToList();
        foreach (var item in items)
        {
            list.Remove(item);
        }

        return items.Count > 0;
    }
}
