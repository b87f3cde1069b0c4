// Data contracts the connector reads and writes (Events, Rooms), with the members it uses; every
// member has an explicit XML order, as BaseData's members do.
using System.Xml.Serialization;

namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class RSCredentials
{
    [XmlElement(Order = 0)] public string Username { get; set; }
    [XmlElement(Order = 1)] public string Password { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationData : BaseData
{
    [XmlElement(Order = 0)] public ReservationBaseData ReservationBaseData { get; set; }
    [XmlElement(Order = 1)] public ScheduleData ScheduleData { get; set; }
    /// <summary>
    /// Resources assigned by AssignResourceToReservation; carried back on submit.
    /// </summary>
    [XmlArray(Order = 2)] public ReservationResourceData[] Resources { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationBaseData : BaseData
{
    [XmlElement(Order = 0)] public int Id { get; set; }
    [XmlElement(Order = 1)] public string Description { get; set; }
    [XmlElement(Order = 2)] public string Notes { get; set; }
    [XmlElement(Order = 3)] public bool IsPrivate { get; set; }
    [XmlElement(Order = 4)] public string CreatedForUserName { get; set; }
    [XmlElement(Order = 5)] public string CreatedForUserEmail { get; set; }
    [XmlElement(Order = 6)] public string BookingSource { get; set; }
    [XmlArray(Order = 7)] public ReservationAttendeeData[] Attendees { get; set; }
}

/// <summary>
/// Start and End are wall-clock times "yyyy-MM-dd HH:mm:ss" in the Windows zone TimeZoneId;
/// Duration is in ticks.
/// </summary>
[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ScheduleData : BaseData
{
    [XmlElement(Order = 0)] public string Start { get; set; }
    [XmlElement(Order = 1)] public string End { get; set; }
    [XmlElement(Order = 2)] public long Duration { get; set; }
    [XmlElement(Order = 3)] public string TimeZoneId { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationAttendeeData : BaseData
{
    [XmlElement(Order = 0)] public string FullName { get; set; }
    [XmlElement(Order = 1)] public string EmailAddress { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationResourceData : BaseData
{
    [XmlElement(Order = 0)] public int ResourceId { get; set; }
    [XmlElement(Order = 1)] public bool IsCombo { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ResourceRequest
{
    [XmlElement(Order = 0)] public int ResourceId { get; set; }
    [XmlElement(Order = 1)] public bool IsCombo { get; set; }
    [XmlElement(Order = 2)] public int SetupId { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ResourcesByDescriptionRequest
{
    /// <summary>
    /// Part of the resource description to match; empty matches every resource.
    /// </summary>
    [XmlElement(Order = 0)] public string Description { get; set; }
}

[XmlType(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ResourceSummaryData : BaseData
{
    [XmlElement(Order = 0)] public int Id { get; set; }
    [XmlElement(Order = 1)] public string Description { get; set; }
    [XmlElement(Order = 2)] public string EmailAddress { get; set; }
    [XmlElement(Order = 3)] public bool IsCombo { get; set; }
}
