/*
 * Extends the reader contract with writes: logging bookings, no-shows and resource faults, and
 * setting rooms and groups, so one object both records and queries analytics.
 */
using Belrofen.Reserva.Model.Analytics;
using System.Collections.Generic;

namespace Belrofen.Reserva.Analytics
{
    public interface IAnalyticsWriter : IAnalyticsReader
    {
        void LogBookings(IEnumerable<BookingEvent> eventsToLog);
        void LogNoShow(BookingEvent bookingEvent);
        void LogResourceFault(ResourceFaultEvent resourceFaultEvent);
        void SetRooms(IEnumerable<AnalyticsRoom> rooms);
        void SetGroups(IEnumerable<AnalyticsGroup> groups);
    }
}
