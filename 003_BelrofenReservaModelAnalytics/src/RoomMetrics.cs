/*
 * Data holders for room usage analytics: RoomWithMetrics pairs a room's identity with its
 * RoomMetrics, and two classes carry average utilisation per hour or per month. None of them
 * computes or checks its values.
 */
namespace Belrofen.Reserva.Model.Analytics;

public class RoomMetrics
{
    public double MeetingTimeReleased { get; set; }
    public int BookedByReserva { get; set; }
    public int TotalBookings { get; set; }
    public int CancelledBookings { get; set; }
    public int NoShows { get; set; }
    /// <summary>
    /// This is a decimal while the usage figures are double, so combining them needs an explicit
    /// cast.
    /// </summary>
    public decimal Utilisation { get; set; }
    public double Usage { get; set; }
    public double UsageInWorkHours { get; set; }
}

public class RoomWithMetrics
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string TimeZone { get; set; }
    public RoomMetrics Metrics { get; set; }
}

public class AvgUtilisationByHour
{
    public int Hour { get; set; }
    public decimal AvgUtilisation { get; set; }
}

public class AvgUtilisationByMonth
{
    public string Month { get; set; }
    public string MonthDate { get; set; }
    public decimal AvgUtilisation { get; set; }
}
