/*
 * Declares the read side of room analytics: queries for rooms, groups and tags, and for metrics,
 * usage, hourly and monthly utilisation and faults. Most room queries share optional filters by
 * room IDs, group IDs and tags, plus a date range, all defaulting to null.
 */
using Belrofen.Reserva.Model.Analytics;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Belrofen.Reserva.Analytics
{
    /// <summary>
    /// Inherits IDisposable, so whoever obtains a reader is responsible for disposing it.
    /// </summary>
    public interface IAnalyticsReader : IDisposable
    {
        IEnumerable<AnalyticsRoom> GetRooms(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null);
        /// <summary>
        /// Returns one RoomMetrics for the whole filtered set, while GetRoomMetrics below returns a
        /// sequence of RoomWithMetrics.
        /// </summary>
        RoomMetrics GetRoomMetricsSummary(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null);
        IEnumerable<RoomWithMetrics> GetRoomMetrics(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null);
        IEnumerable<RoomUsage> GetRoomUsage(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null);
        IEnumerable<AvgUtilisationByHour> GetAvgUtilisationByHour(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null);
        /// <summary>
        /// The only query that also takes a CultureInfo, which defaults to null.
        /// </summary>
        IEnumerable<AvgUtilisationByMonth> GetAvgUtilisationByMonth(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null, CultureInfo cultureInfo = null);
        /// <summary>
        /// Unlike the room queries, GetGroups and GetTags take no filters.
        /// </summary>
        IEnumerable<AnalyticsGroup> GetGroups();
        IEnumerable<RoomFault> GetRoomFaults(IEnumerable<string> roomIds = null, IEnumerable<string> groupIds = null, IEnumerable<string> tags = null, DateTime? fromDate = null, DateTime? toDate = null);
        IEnumerable<string> GetTags();
        bool IsAvailable { get; }
    }
}
