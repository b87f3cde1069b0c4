using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;

namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "RemoveResourceFromReservation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class RemoveResourceFromReservationRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationData data;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)]
    public ResourceRequest request;

    public RemoveResourceFromReservationRequest()
    {
    }

    public RemoveResourceFromReservationRequest(RSCredentials RSCredentials, ReservationData data, ResourceRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.data = data;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "RemoveResourceFromReservationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class RemoveResourceFromReservationResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationData RemoveResourceFromReservationResult;

    public RemoveResourceFromReservationResponse()
    {
    }

    public RemoveResourceFromReservationResponse(ReservationData RemoveResourceFromReservationResult)
    {
        this.RemoveResourceFromReservationResult = RemoveResourceFromReservationResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceSummary", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSummaryRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourceRequest request;

    public GetResourceSummaryRequest()
    {
    }

    public GetResourceSummaryRequest(RSCredentials RSCredentials, ResourceRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceSummaryResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSummaryResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourceSummaryData GetResourceSummaryResult;

    public GetResourceSummaryResponse()
    {
    }

    public GetResourceSummaryResponse(ResourceSummaryData GetResourceSummaryResult)
    {
        this.GetResourceSummaryResult = GetResourceSummaryResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceSummariesByDescription", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSummariesByDescriptionRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourcesByDescriptionRequest request;

    public GetResourceSummariesByDescriptionRequest()
    {
    }

    public GetResourceSummariesByDescriptionRequest(RSCredentials RSCredentials, ResourcesByDescriptionRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceSummariesByDescriptionResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSummariesByDescriptionResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourceSummaryData[] GetResourceSummariesByDescriptionResult;

    public GetResourceSummariesByDescriptionResponse()
    {
    }

    public GetResourceSummariesByDescriptionResponse(ResourceSummaryData[] GetResourceSummariesByDescriptionResult)
    {
        this.GetResourceSummariesByDescriptionResult = GetResourceSummariesByDescriptionResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceSummariesByGroup", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSummariesByGroupRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourcesByGroupRequest request;

    public GetResourceSummariesByGroupRequest()
    {
    }

    public GetResourceSummariesByGroupRequest(RSCredentials RSCredentials, ResourcesByGroupRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceSummariesByGroupResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSummariesByGroupResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourceSummaryData[] GetResourceSummariesByGroupResult;

    public GetResourceSummariesByGroupResponse()
    {
    }

    public GetResourceSummariesByGroupResponse(ResourceSummaryData[] GetResourceSummariesByGroupResult)
    {
        this.GetResourceSummariesByGroupResult = GetResourceSummariesByGroupResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceTypeSummaries", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceTypeSummariesRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourceTypeByDescriptionRequest request;

    public GetResourceTypeSummariesRequest()
    {
    }

    public GetResourceTypeSummariesRequest(RSCredentials RSCredentials, ResourceTypeByDescriptionRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetResourceTypeSummariesResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceTypeSummariesResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ResourceTypeSummaryData[] GetResourceTypeSummariesResult;

    public GetResourceTypeSummariesResponse()
    {
    }

    public GetResourceTypeSummariesResponse(ResourceTypeSummaryData[] GetResourceTypeSummariesResult)
    {
        this.GetResourceTypeSummariesResult = GetResourceTypeSummariesResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendee", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeeRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeeRequest request;

    public GetAttendeeRequest()
    {
    }

    public GetAttendeeRequest(RSCredentials RSCredentials, AttendeeRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeeResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeeData GetAttendeeResult;

    public GetAttendeeResponse()
    {
    }

    public GetAttendeeResponse(AttendeeData GetAttendeeResult)
    {
        this.GetAttendeeResult = GetAttendeeResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeesByName", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeesByNameRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeesByNameRequest request;

    public GetAttendeesByNameRequest()
    {
    }

    public GetAttendeesByNameRequest(RSCredentials RSCredentials, AttendeesByNameRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeesByNameResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeesByNameResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeeData[] GetAttendeesByNameResult;

    public GetAttendeesByNameResponse()
    {
    }

    public GetAttendeesByNameResponse(AttendeeData[] GetAttendeesByNameResult)
    {
        this.GetAttendeesByNameResult = GetAttendeesByNameResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeesByLocation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeesByLocationRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeesByLocationRequest request;

    public GetAttendeesByLocationRequest()
    {
    }

    public GetAttendeesByLocationRequest(RSCredentials RSCredentials, AttendeesByLocationRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeesByLocationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeesByLocationResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeeData[] GetAttendeesByLocationResult;

    public GetAttendeesByLocationResponse()
    {
    }

    public GetAttendeesByLocationResponse(AttendeeData[] GetAttendeesByLocationResult)
    {
        this.GetAttendeesByLocationResult = GetAttendeesByLocationResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeesByGroup", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeesByGroupRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeesByGroupRequest request;

    public GetAttendeesByGroupRequest()
    {
    }

    public GetAttendeesByGroupRequest(RSCredentials RSCredentials, AttendeesByGroupRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetAttendeesByGroupResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAttendeesByGroupResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public AttendeeData[] GetAttendeesByGroupResult;

    public GetAttendeesByGroupResponse()
    {
    }

    public GetAttendeesByGroupResponse(AttendeeData[] GetAttendeesByGroupResult)
    {
        this.GetAttendeesByGroupResult = GetAttendeesByGroupResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetNewReservationEvent", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetNewReservationEventRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventRequest request;

    public GetNewReservationEventRequest()
    {
    }

    public GetNewReservationEventRequest(RSCredentials RSCredentials, ReservationEventRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetNewReservationEventResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetNewReservationEventResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData GetNewReservationEventResult;

    public GetNewReservationEventResponse()
    {
    }

    public GetNewReservationEventResponse(ReservationEventData GetNewReservationEventResult)
    {
        this.GetNewReservationEventResult = GetNewReservationEventResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetReservationEvent", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationEventRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventRequest request;

    public GetReservationEventRequest()
    {
    }

    public GetReservationEventRequest(RSCredentials RSCredentials, ReservationEventRequest request)
    {
        this.RSCredentials = RSCredentials;
        this.request = request;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "GetReservationEventResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationEventResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData GetReservationEventResult;

    public GetReservationEventResponse()
    {
    }

    public GetReservationEventResponse(ReservationEventData GetReservationEventResult)
    {
        this.GetReservationEventResult = GetReservationEventResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "AssignReservationToEvent", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AssignReservationToEventRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData data;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)]
    public ReservationData reservationData;

    public AssignReservationToEventRequest()
    {
    }

    public AssignReservationToEventRequest(RSCredentials RSCredentials, ReservationEventData data, ReservationData reservationData)
    {
        this.RSCredentials = RSCredentials;
        this.data = data;
        this.reservationData = reservationData;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "AssignReservationToEventResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AssignReservationToEventResponse
{
    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData AssignReservationToEventResult;

    public AssignReservationToEventResponse() { }

    public AssignReservationToEventResponse(ReservationEventData AssignReservationToEventResult)
    {
        this.AssignReservationToEventResult = AssignReservationToEventResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "SubmitReservationEvent", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitReservationEventRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData data;

    public SubmitReservationEventRequest()
    {
    }

    public SubmitReservationEventRequest(RSCredentials RSCredentials, ReservationEventData data)
    {
        this.RSCredentials = RSCredentials;
        this.data = data;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "SubmitReservationEventResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitReservationEventResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData SubmitReservationEventResult;

    public SubmitReservationEventResponse()
    {
    }

    public SubmitReservationEventResponse(ReservationEventData SubmitReservationEventResult)
    {
        this.SubmitReservationEventResult = SubmitReservationEventResult;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "DeleteReservationEvent", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteReservationEventRequest
{

    [MessageHeaderAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")]
    public RSCredentials RSCredentials;

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData data;

    public DeleteReservationEventRequest()
    {
    }

    public DeleteReservationEventRequest(RSCredentials RSCredentials, ReservationEventData data)
    {
        this.RSCredentials = RSCredentials;
        this.data = data;
    }
}

[DebuggerStepThrough()]
[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[MessageContractAttribute(WrapperName = "DeleteReservationEventResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteReservationEventResponse
{

    [MessageBodyMemberAttribute(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)]
    public ReservationEventData DeleteReservationEventResult;

    public DeleteReservationEventResponse()
    {
    }

    public DeleteReservationEventResponse(ReservationEventData DeleteReservationEventResult)
    {
        this.DeleteReservationEventResult = DeleteReservationEventResult;
    }
}
