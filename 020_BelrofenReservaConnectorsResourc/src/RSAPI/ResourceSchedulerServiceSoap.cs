namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", ConfigurationName="Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI.ResourceSchedulerServiceSoap")]
    public interface ResourceSchedulerServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetKioskNodesByLocationHighLev" +
            "el", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetKioskNodesByLocationHighLevelResponse> GetKioskNodesByLocationHighLevelAsync(GetKioskNodesByLocationHighLevelRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetKioskNodesByParentNode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetKioskNodesByParentNodeResponse> GetKioskNodesByParentNodeAsync(GetKioskNodesByParentNodeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetKioskHotspotsByNode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetKioskHotspotsByNodeResponse> GetKioskHotspotsByNodeAsync(GetKioskHotspotsByNodeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetKioskHotspotsByLink", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetKioskHotspotsByLinkResponse> GetKioskHotspotsByLinkAsync(GetKioskHotspotsByLinkRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/CheckInNow", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<CheckInNowResponse> CheckInNowAsync(CheckInNowRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/CheckIn", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<CheckInResponse> CheckInAsync(CheckInRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/CheckOut", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<CheckOutResponse> CheckOutAsync(CheckOutRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetTimeZone", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetTimeZoneResponse> GetTimeZoneAsync(GetTimeZoneRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetTimeZoneFromOlsonTimeZone" +
            "Index", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetTimeZoneFromOlsonTimeZoneIndexResponse> GetTimeZoneFromOlsonTimeZoneIndexAsync(GetTimeZoneFromOlsonTimeZoneIndexRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAddressBookForUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAddressBookForUserResponse> GetAddressBookForUserAsync(GetAddressBookForUserRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAddressBookContacts", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAddressBookContactsResponse> GetAddressBookContactsAsync(GetAddressBookContactsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAddressBookContact", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAddressBookContactResponse> GetAddressBookContactAsync(GetAddressBookContactRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitAddressBookContact", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitAddressBookContactResponse> SubmitAddressBookContactAsync(SubmitAddressBookContactRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteAddressBookContact", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteAddressBookContactResponse> DeleteAddressBookContactAsync(DeleteAddressBookContactRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceCharacteristicTempl" +
            "ate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceCharacteristicTemplateResponse> GetResourceCharacteristicTemplateAsync(GetResourceCharacteristicTemplateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitResourceCharacteristicTe" +
            "mplate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitResourceCharacteristicTemplateResponse> SubmitResourceCharacteristicTemplateAsync(SubmitResourceCharacteristicTemplateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteResourceCharacteristicTe" +
            "mplate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteResourceCharacteristicTemplateResponse> DeleteResourceCharacteristicTemplateAsync(DeleteResourceCharacteristicTemplateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/ApplyResourceCharacteristicT" +
            "emplate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<ApplyResourceCharacteristicTemplateResponse> ApplyResourceCharacteristicTemplateAsync(ApplyResourceCharacteristicTemplateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetUdfs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetUdfsResponse> GetUdfsAsync(GetUdfsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetUdfTypes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetUdfTypesResponse> GetUdfTypesAsync(GetUdfTypesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetUdf", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetUdfResponse> GetUdfAsync(GetUdfRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetUdfType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetUdfTypeResponse> GetUdfTypeAsync(GetUdfTypeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitUdf", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitUdfResponse> SubmitUdfAsync(SubmitUdfRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitUdfType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitUdfTypeResponse> SubmitUdfTypeAsync(SubmitUdfTypeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteUdfType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteUdfTypeResponse> DeleteUdfTypeAsync(DeleteUdfTypeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteUdf", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteUdfResponse> DeleteUdfAsync(DeleteUdfRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetNewReservation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetNewReservationResponse> GetNewReservationAsync(GetNewReservationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationResponse> GetReservationAsync(GetReservationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitReservation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitReservationResponse> SubmitReservationAsync(SubmitReservationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteReservation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteReservationResponse> DeleteReservationAsync(DeleteReservationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsResponse> GetReservationsAsync(GetReservationsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByDescription" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByDescriptionResponse> GetReservationsByDescriptionAsync(GetReservationsByDescriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByResource", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByResourceResponse> GetReservationsByResourceAsync(GetReservationsByResourceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByResourceRedu" +
            "ced", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByResourceReducedResponse> GetReservationsByResourceReducedAsync(GetReservationsByResourceReducedRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByDateReduced", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByDateReducedResponse> GetReservationsByDateReducedAsync(GetReservationsByDateReducedRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByLocationResponse> GetReservationsByLocationAsync(GetReservationsByLocationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByGroupResponse> GetReservationsByGroupAsync(GetReservationsByGroupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsByAttendee", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsByAttendeeResponse> GetReservationsByAttendeeAsync(GetReservationsByAttendeeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationsForSync", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationsForSyncResponse> GetReservationsForSyncAsync(GetReservationsForSyncRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AssignResourceToReservation" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AssignResourceToReservationResponse> AssignResourceToReservationAsync(AssignResourceToReservationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/RemoveResourceFromReservation" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<RemoveResourceFromReservationResponse> RemoveResourceFromReservationAsync(RemoveResourceFromReservationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceSummary", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceSummaryResponse> GetResourceSummaryAsync(GetResourceSummaryRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceSummariesByDescr" +
            "iption", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceSummariesByDescriptionResponse> GetResourceSummariesByDescriptionAsync(GetResourceSummariesByDescriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceSummariesByGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceSummariesByGroupResponse> GetResourceSummariesByGroupAsync(GetResourceSummariesByGroupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceTypeSummaries", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceTypeSummariesResponse> GetResourceTypeSummariesAsync(GetResourceTypeSummariesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAttendee", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAttendeeResponse> GetAttendeeAsync(GetAttendeeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAttendeesByName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAttendeesByNameResponse> GetAttendeesByNameAsync(GetAttendeesByNameRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAttendeesByLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAttendeesByLocationResponse> GetAttendeesByLocationAsync(GetAttendeesByLocationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAttendeesByGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAttendeesByGroupResponse> GetAttendeesByGroupAsync(GetAttendeesByGroupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetNewReservationEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetNewReservationEventResponse> GetNewReservationEventAsync(GetNewReservationEventRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationEventResponse> GetReservationEventAsync(GetReservationEventRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AssignReservationToEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AssignReservationToEventResponse> AssignReservationToEventAsync(AssignReservationToEventRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitReservationEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitReservationEventResponse> SubmitReservationEventAsync(SubmitReservationEventRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteReservationEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteReservationEventResponse> DeleteReservationEventAsync(DeleteReservationEventRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetEventTypes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetEventTypesResponse> GetEventTypesAsync(GetEventTypesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAllRegionsAndLocations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAllRegionsAndLocationsResponse> GetAllRegionsAndLocationsAsync(GetAllRegionsAndLocationsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetRegions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetRegionsResponse> GetRegionsAsync(GetRegionsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetRegion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetRegionResponse> GetRegionAsync(GetRegionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitRegion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitRegionResponse> SubmitRegionAsync(SubmitRegionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteRegion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteRegionResponse> DeleteRegionAsync(DeleteRegionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetLocations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetLocationsResponse> GetLocationsAsync(GetLocationsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetLocationResponse> GetLocationAsync(GetLocationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitLocationResponse> SubmitLocationAsync(SubmitLocationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteLocationResponse> DeleteLocationAsync(DeleteLocationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetGroups", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetGroupsResponse> GetGroupsAsync(GetGroupsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetGroupResponse> GetGroupAsync(GetGroupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitGroupResponse> SubmitGroupAsync(SubmitGroupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteGroupResponse> DeleteGroupAsync(DeleteGroupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetExternalCrossReference", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetExternalCrossReferenceResponse> GetExternalCrossReferenceAsync(GetExternalCrossReferenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetExternalCrossReferences", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetExternalCrossReferencesResponse> GetExternalCrossReferencesAsync(GetExternalCrossReferencesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetExternalCrossReferenceByR" +
            "SEntity", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetExternalCrossReferenceByRSEntityResponse> GetExternalCrossReferenceByRSEntityAsync(GetExternalCrossReferenceByRSEntityRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitExternalCrossReference" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitExternalCrossReferenceResponse> SubmitExternalCrossReferenceAsync(SubmitExternalCrossReferenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteExternalCrossReference" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteExternalCrossReferenceResponse> DeleteExternalCrossReferenceAsync(DeleteExternalCrossReferenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceTree", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceTreeResponse> GetResourceTreeAsync(GetResourceTreeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitResourceTree", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitResourceTreeResponse> SubmitResourceTreeAsync(SubmitResourceTreeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteResourceTree", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteResourceTreeResponse> DeleteResourceTreeAsync(DeleteResourceTreeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteMessageEventsByObjectId" +
            "AndDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteMessageEventsByObjectIdAndDateResponse> DeleteMessageEventsByObjectIdAndDateAsync(DeleteMessageEventsByObjectIdAndDateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAssemblyVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAssemblyVersionResponse> GetAssemblyVersionAsync(GetAssemblyVersionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetConfigurationSetting", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetConfigurationSettingResponse> GetConfigurationSettingAsync(GetConfigurationSettingRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetSearchableUserDefinedField" +
            "s", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetSearchableUserDefinedFieldsResponse> GetSearchableUserDefinedFieldsAsync(GetSearchableUserDefinedFieldsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetAssignedSearchableUserDef" +
            "inedFields", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetAssignedSearchableUserDefinedFieldsResponse> GetAssignedSearchableUserDefinedFieldsAsync(GetAssignedSearchableUserDefinedFieldsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetNewReservationRecurrence" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetNewReservationRecurrenceResponse> GetNewReservationRecurrenceAsync(GetNewReservationRecurrenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetReservationRecurrence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetReservationRecurrenceResponse> GetReservationRecurrenceAsync(GetReservationRecurrenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteReservationRecurrence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteReservationRecurrenceResponse> DeleteReservationRecurrenceAsync(DeleteReservationRecurrenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/EditReservationRecurrence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<EditReservationRecurrenceResponse> EditReservationRecurrenceAsync(EditReservationRecurrenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitReservationRecurrence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitReservationRecurrenceResponse> SubmitReservationRecurrenceAsync(SubmitReservationRecurrenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AssignResourceToReservationRecurrence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AssignResourceToReservationRecurrenceResponse> AssignResourceToReservationRecurrenceAsync(AssignResourceToReservationRecurrenceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResource", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceResponse> GetResourceAsync(GetResourceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitResource", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitResourceResponse> SubmitResourceAsync(SubmitResourceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteResource", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteResourceResponse> DeleteResourceAsync(DeleteResourceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceTypeResponse> GetResourceTypeAsync(GetResourceTypeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitResourceType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitResourceTypeResponse> SubmitResourceTypeAsync(SubmitResourceTypeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteResourceType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteResourceTypeResponse> DeleteResourceTypeAsync(DeleteResourceTypeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetCombination", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetCombinationResponse> GetCombinationAsync(GetCombinationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitCombination", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitCombinationResponse> SubmitCombinationAsync(SubmitCombinationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteCombination", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteCombinationResponse> DeleteCombinationAsync(DeleteCombinationRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetUserResponse> GetUserAsync(GetUserRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitUserResponse> SubmitUserAsync(SubmitUserRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteUserResponse> DeleteUserAsync(DeleteUserRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AuthenticateByRFID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AuthenticateByRFIDResponse> AuthenticateByRFIDAsync(AuthenticateByRFIDRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AuthenticateByAccessCode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AuthenticateByAccessCodeResponse> AuthenticateByAccessCodeAsync(AuthenticateByAccessCodeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AuthenticateByExternalAccess" +
            "Id", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AuthenticateByExternalAccessIdResponse> AuthenticateByExternalAccessIdAsync(AuthenticateByExternalAccessIdRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/AuthenticateByPassword", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<AuthenticateByPasswordResponse> AuthenticateByPasswordAsync(AuthenticateByPasswordRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetSetup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetSetupResponse> GetSetupAsync(GetSetupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/SubmitSetup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<SubmitSetupResponse> SubmitSetupAsync(SubmitSetupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DeleteSetup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DeleteSetupResponse> DeleteSetupAsync(DeleteSetupRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetResourceSetups", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetResourceSetupsResponse> GetResourceSetupsAsync(GetResourceSetupsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/DetermineStartUpKioskNode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<DetermineStartUpKioskNodeResponse> DetermineStartUpKioskNodeAsync(DetermineStartUpKioskNodeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://PeopleCube.ResourceScheduler.WebService/2007/05/GetKioskNodesByLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReservationUdfSetData[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdfData[]))]
        System.Threading.Tasks.Task<GetKioskNodesByLocationResponse> GetKioskNodesByLocationAsync(GetKioskNodesByLocationRequest request);
    }
}
