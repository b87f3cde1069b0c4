/*
 * Plain data holders for fault analytics: one reported fault, plus fault counts per room, per
 * facility type and per reporter. RoomWithFaultMetrics nests its counts in a RoomFaultMetrics.
 */
using System;

namespace Belrofen.Reserva.Model.Analytics;

public class RoomFault
{
    public string Id { get; set; }
    /// <summary>
    /// Kept as a UTC value beside a separate TimeZone string; nothing here converts between the
    /// two.
    /// </summary>
    public DateTime TimeReportedUtc { get; set; }
    public string TimeZone { get; set; }
    public string RoomId { get; set; }
    public string RoomName { get; set; }
    public string FacilityType { get; set; }
    public string IssueType { get; set; }
    public string Reporter { get; set; }
}

public class RoomFaultMetrics
{
    public int FaultsReported { get; set; }
}

public class RoomWithFaultMetrics
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string TimeZone { get; set; }
    public RoomFaultMetrics Metrics { get; set; }
}

public class RoomFaultsByFacility
{
    public string FacilityType { get; set; }
    public int FaultsReported { get; set; }
}

public class RoomFaultsByReporter
{
    public string Reporter { get; set; }
    public int FaultsReported { get; set; }
}
