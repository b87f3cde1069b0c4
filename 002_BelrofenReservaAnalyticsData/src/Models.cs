/*
 * Declares the contract for an analytics store: RoomEvent records are written and read per
 * Collection, room and group records have their own log and lookup calls, and bookings and faults
 * are queried by room with optional date bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Belrofen.Reserva.Model.Analytics;

namespace Belrofen.Reserva.Analytics.Data;

/// <summary>
/// Chooses which stored collection LogEvents and GetEvents work on.
/// </summary>
public enum Collection { Booking, ResourceFault, RoomData, Group, Tag }

/// <summary>
/// Provides data storage and retrieval for analytics data.
/// </summary>
public interface IAnalyticsDataStore : IDisposable {
    HashSet<string> RoomIds { get; set; }
    bool IsAvailable { get; }
    bool Init();

    /// <summary>
    /// The RoomEvent constraint lets this single generic method serve every event collection.
    /// </summary>
    int LogEvents<T>(Collection collection, IEnumerable<T> eventsToLog)
        where T : RoomEvent;

    int LogRoomData(IEnumerable<AnalyticsRoom> rooms);
    int LogGroupData(IEnumerable<AnalyticsGroup> groups);

    IEnumerable<T> GetEvents<T>(Collection collection, DateTime? fromDate = null)
        where T : RoomEvent;

    IEnumerable<AnalyticsRoom> GetAllRooms();
    IEnumerable<AnalyticsGroup> GetAllGroups();
    IEnumerable<string> GetAllTags();
    AnalyticsRoom GetRoom(string roomId);
    AnalyticsGroup GetGroup(string groupId);
    void UpdateRoom(AnalyticsRoom roomData);
    IEnumerable<BookingChunk> GetBookings(IEnumerable<string> roomIds, DateTime? fromDate, DateTime? toDate);
    /// <summary>
    /// Takes room objects rather than the id strings that GetBookings takes.
    /// </summary>
    IEnumerable<RoomFault> GetRoomFaults(IEnumerable<AnalyticsRoom> rooms, DateTime? fromDate, DateTime? toDate);
    ConfigEntry GetConfig(string customerId = null);
}
