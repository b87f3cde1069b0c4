/*
 * Contract for items that are assigned to groups and carry a modification timestamp.
 */
using System;
using System.Collections.Generic;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.Model;

public interface IGroupAssignedItem
{
    IList<Group> Groups { get; set; }

    DateTime ModifiedDate { get; set; }
}
