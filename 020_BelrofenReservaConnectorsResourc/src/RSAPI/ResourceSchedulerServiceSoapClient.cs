using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;

[DebuggerStepThroughAttribute()]
[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
public class ResourceSchedulerServiceSoapClient : System.ServiceModel.ClientBase<ResourceSchedulerServiceSoap>, ResourceSchedulerServiceSoap {
    /// <summary>
    /// Initializes a new instance of the ResourceSchedulerServiceSoapClient class.
    /// </summary>
    /// <param name="endpointConfiguration">The endpoint configuration.</param>
    public ResourceSchedulerServiceSoapClient(ResourceSchedulerServiceSoapClient.EndpointConfiguration endpointConfiguration) : 
            base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration)) {
        this.Endpoint.Name = endpointConfiguration.ToString();
    }

    /// <summary>
    /// Initializes a new instance of the ResourceSchedulerServiceSoapClient class.
    /// </summary>
    /// <param name="endpointConfiguration">The endpoint configuration.</param>
    /// <param name="remoteAddress">The remote address.</param>
    public ResourceSchedulerServiceSoapClient(ResourceSchedulerServiceSoapClient.EndpointConfiguration endpointConfiguration, string remoteAddress) : 
            base(GetBindingForEndpoint(endpointConfiguration), new EndpointAddress(remoteAddress)) {
        this.Endpoint.Name = endpointConfiguration.ToString();
    }

    /// <summary>
    /// Initializes a new instance of the ResourceSchedulerServiceSoapClient class.
    /// </summary>
    /// <param name="endpointConfiguration">The endpoint configuration.</param>
    /// <param name="remoteAddress">The remote address.</param>
    public ResourceSchedulerServiceSoapClient(ResourceSchedulerServiceSoapClient.EndpointConfiguration endpointConfiguration, EndpointAddress remoteAddress) : 
            base(GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        this.Endpoint.Name = endpointConfiguration.ToString();
    }

    /// <summary>
    /// Initializes a new instance of the ResourceSchedulerServiceSoapClient class.
    /// </summary>
    /// <param name="binding">The binding.</param>
    /// <param name="remoteAddress">The remote address.</param>
    public ResourceSchedulerServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetKioskNodesByLocationHighLevelResponse> ResourceSchedulerServiceSoap.GetKioskNodesByLocationHighLevelAsync(GetKioskNodesByLocationHighLevelRequest request) {
        return base.Channel.GetKioskNodesByLocationHighLevelAsync(request);
    }

    /// <summary>
    /// Gets kiosk nodes by location at high level.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="locationId">The location identifier.</param>
    /// <param name="indent">if set to <c>true</c> [indent].</param>
    /// <param name="startDateTime">The start date time.</param>
    /// <param name="duration">The duration.</param>
    /// <param name="timeZoneId">The time zone identifier.</param>
    /// <param name="timeZoneCode">The time zone code.</param>
    /// <param name="includeNonHoteling">if set to <c>true</c> [include non hoteling].</param>
    /// <param name="enforceDeptHomeNode">if set to <c>true</c> [enforce dept home node].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetKioskNodesByLocationHighLevelResponse> GetKioskNodesByLocationHighLevelAsync(RSCredentials RSCredentials, int locationId, bool indent, string startDateTime, long duration, string timeZoneId, string timeZoneCode, bool includeNonHoteling, bool enforceDeptHomeNode) {
        GetKioskNodesByLocationHighLevelRequest inValue = new GetKioskNodesByLocationHighLevelRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.locationId = locationId;
        inValue.indent = indent;
        inValue.startDateTime = startDateTime;
        inValue.duration = duration;
        inValue.timeZoneId = timeZoneId;
        inValue.timeZoneCode = timeZoneCode;
        inValue.includeNonHoteling = includeNonHoteling;
        inValue.enforceDeptHomeNode = enforceDeptHomeNode;
        return ((ResourceSchedulerServiceSoap)(this)).GetKioskNodesByLocationHighLevelAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetKioskNodesByParentNodeResponse> ResourceSchedulerServiceSoap.GetKioskNodesByParentNodeAsync(GetKioskNodesByParentNodeRequest request) {
        return base.Channel.GetKioskNodesByParentNodeAsync(request);
    }

    /// <summary>
    /// Gets kiosk nodes by parent node.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="parentNodeId">The parent node identifier.</param>
    /// <param name="indent">if set to <c>true</c> [indent].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetKioskNodesByParentNodeResponse> GetKioskNodesByParentNodeAsync(RSCredentials RSCredentials, int parentNodeId, bool indent) {
        GetKioskNodesByParentNodeRequest inValue = new GetKioskNodesByParentNodeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.parentNodeId = parentNodeId;
        inValue.indent = indent;
        return ((ResourceSchedulerServiceSoap)(this)).GetKioskNodesByParentNodeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetKioskHotspotsByNodeResponse> ResourceSchedulerServiceSoap.GetKioskHotspotsByNodeAsync(GetKioskHotspotsByNodeRequest request) {
        return base.Channel.GetKioskHotspotsByNodeAsync(request);
    }

    /// <summary>
    /// Gets kiosk hotspots by node.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="nodeId">The node identifier.</param>
    /// <param name="linkType">Type of the link.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetKioskHotspotsByNodeResponse> GetKioskHotspotsByNodeAsync(RSCredentials RSCredentials, int nodeId, string linkType) {
        GetKioskHotspotsByNodeRequest inValue = new GetKioskHotspotsByNodeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.nodeId = nodeId;
        inValue.linkType = linkType;
        return ((ResourceSchedulerServiceSoap)(this)).GetKioskHotspotsByNodeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetKioskHotspotsByLinkResponse> ResourceSchedulerServiceSoap.GetKioskHotspotsByLinkAsync(GetKioskHotspotsByLinkRequest request) {
        return base.Channel.GetKioskHotspotsByLinkAsync(request);
    }

    /// <summary>
    /// Gets kiosk hotspots by link.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="linkId">The link identifier.</param>
    /// <param name="linkType">Type of the link.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetKioskHotspotsByLinkResponse> GetKioskHotspotsByLinkAsync(RSCredentials RSCredentials, int linkId, string linkType) {
        GetKioskHotspotsByLinkRequest inValue = new GetKioskHotspotsByLinkRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.linkId = linkId;
        inValue.linkType = linkType;
        return ((ResourceSchedulerServiceSoap)(this)).GetKioskHotspotsByLinkAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<CheckInNowResponse> ResourceSchedulerServiceSoap.CheckInNowAsync(CheckInNowRequest request) {
        return base.Channel.CheckInNowAsync(request);
    }

    /// <summary>
    /// Checks in now.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<CheckInNowResponse> CheckInNowAsync(RSCredentials RSCredentials, ReservationRequest request) {
        CheckInNowRequest inValue = new CheckInNowRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).CheckInNowAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<CheckInResponse> ResourceSchedulerServiceSoap.CheckInAsync(CheckInRequest request) {
        return base.Channel.CheckInAsync(request);
    }

    /// <summary>
    /// Checks in to a reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<CheckInResponse> CheckInAsync(RSCredentials RSCredentials, ReservationRequest request) {
        CheckInRequest inValue = new CheckInRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).CheckInAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<CheckOutResponse> ResourceSchedulerServiceSoap.CheckOutAsync(CheckOutRequest request) {
        return base.Channel.CheckOutAsync(request);
    }

    /// <summary>
    /// Checks out of a reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<CheckOutResponse> CheckOutAsync(RSCredentials RSCredentials, ReservationRequest request) {
        CheckOutRequest inValue = new CheckOutRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).CheckOutAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetTimeZoneResponse> ResourceSchedulerServiceSoap.GetTimeZoneAsync(GetTimeZoneRequest request) {
        return base.Channel.GetTimeZoneAsync(request);
    }

    /// <summary>
    /// Gets the time zone by time zone code.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="tzCode">The timezone code.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetTimeZoneResponse> GetTimeZoneAsync(RSCredentials RSCredentials, string tzCode) {
        GetTimeZoneRequest inValue = new GetTimeZoneRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.tzCode = tzCode;
        return ((ResourceSchedulerServiceSoap)(this)).GetTimeZoneAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetTimeZoneFromOlsonTimeZoneIndexResponse> ResourceSchedulerServiceSoap.GetTimeZoneFromOlsonTimeZoneIndexAsync(GetTimeZoneFromOlsonTimeZoneIndexRequest request) {
        return base.Channel.GetTimeZoneFromOlsonTimeZoneIndexAsync(request);
    }

    /// <summary>
    /// Gets the time zone from olson time zone index.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="olsonTimezoneIndex">Index of the olson timezone.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetTimeZoneFromOlsonTimeZoneIndexResponse> GetTimeZoneFromOlsonTimeZoneIndexAsync(RSCredentials RSCredentials, string olsonTimezoneIndex) {
        GetTimeZoneFromOlsonTimeZoneIndexRequest inValue = new GetTimeZoneFromOlsonTimeZoneIndexRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.olsonTimezoneIndex = olsonTimezoneIndex;
        return ((ResourceSchedulerServiceSoap)(this)).GetTimeZoneFromOlsonTimeZoneIndexAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAddressBookForUserResponse> ResourceSchedulerServiceSoap.GetAddressBookForUserAsync(GetAddressBookForUserRequest request) {
        return base.Channel.GetAddressBookForUserAsync(request);
    }

    /// <summary>
    /// Gets the address book for user.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="userId">The user identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAddressBookForUserResponse> GetAddressBookForUserAsync(RSCredentials RSCredentials, int userId) {
        GetAddressBookForUserRequest inValue = new GetAddressBookForUserRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.userId = userId;
        return ((ResourceSchedulerServiceSoap)(this)).GetAddressBookForUserAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAddressBookContactsResponse> ResourceSchedulerServiceSoap.GetAddressBookContactsAsync(GetAddressBookContactsRequest request) {
        return base.Channel.GetAddressBookContactsAsync(request);
    }

    /// <summary>
    /// Gets the address book contacts.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAddressBookContactsResponse> GetAddressBookContactsAsync(RSCredentials RSCredentials, AddressBookContactRequest request) {
        GetAddressBookContactsRequest inValue = new GetAddressBookContactsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetAddressBookContactsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAddressBookContactResponse> ResourceSchedulerServiceSoap.GetAddressBookContactAsync(GetAddressBookContactRequest request) {
        return base.Channel.GetAddressBookContactAsync(request);
    }

    /// <summary>
    /// Gets the address book contact.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="contactId">The contact identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAddressBookContactResponse> GetAddressBookContactAsync(RSCredentials RSCredentials, int contactId) {
        GetAddressBookContactRequest inValue = new GetAddressBookContactRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.contactId = contactId;
        return ((ResourceSchedulerServiceSoap)(this)).GetAddressBookContactAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitAddressBookContactResponse> ResourceSchedulerServiceSoap.SubmitAddressBookContactAsync(SubmitAddressBookContactRequest request) {
        return base.Channel.SubmitAddressBookContactAsync(request);
    }

    /// <summary>
    /// Submits the address book contact.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitAddressBookContactResponse> SubmitAddressBookContactAsync(RSCredentials RSCredentials, AddressBookContactData data) {
        SubmitAddressBookContactRequest inValue = new SubmitAddressBookContactRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitAddressBookContactAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteAddressBookContactResponse> ResourceSchedulerServiceSoap.DeleteAddressBookContactAsync(DeleteAddressBookContactRequest request) {
        return base.Channel.DeleteAddressBookContactAsync(request);
    }

    /// <summary>
    /// Deletes the address book contact.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="id">The identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteAddressBookContactResponse> DeleteAddressBookContactAsync(RSCredentials RSCredentials, int id) {
        DeleteAddressBookContactRequest inValue = new DeleteAddressBookContactRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.id = id;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteAddressBookContactAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceCharacteristicTemplateResponse> ResourceSchedulerServiceSoap.GetResourceCharacteristicTemplateAsync(GetResourceCharacteristicTemplateRequest request) {
        return base.Channel.GetResourceCharacteristicTemplateAsync(request);
    }

    /// <summary>
    /// Gets a resource characteristic template by identifier.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="templateId">The template identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceCharacteristicTemplateResponse> GetResourceCharacteristicTemplateAsync(RSCredentials RSCredentials, short templateId) {
        GetResourceCharacteristicTemplateRequest inValue = new GetResourceCharacteristicTemplateRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.templateId = templateId;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceCharacteristicTemplateAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitResourceCharacteristicTemplateResponse> ResourceSchedulerServiceSoap.SubmitResourceCharacteristicTemplateAsync(SubmitResourceCharacteristicTemplateRequest request) {
        return base.Channel.SubmitResourceCharacteristicTemplateAsync(request);
    }

    /// <summary>
    /// Submits a resource characteristic template.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitResourceCharacteristicTemplateResponse> SubmitResourceCharacteristicTemplateAsync(RSCredentials RSCredentials, ResourceCharacteristicTemplateData data) {
        SubmitResourceCharacteristicTemplateRequest inValue = new SubmitResourceCharacteristicTemplateRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitResourceCharacteristicTemplateAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteResourceCharacteristicTemplateResponse> ResourceSchedulerServiceSoap.DeleteResourceCharacteristicTemplateAsync(DeleteResourceCharacteristicTemplateRequest request) {
        return base.Channel.DeleteResourceCharacteristicTemplateAsync(request);
    }

    /// <summary>
    /// Deletes a resource characteristic template.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteResourceCharacteristicTemplateResponse> DeleteResourceCharacteristicTemplateAsync(RSCredentials RSCredentials, ResourceCharacteristicTemplateData data) {
        DeleteResourceCharacteristicTemplateRequest inValue = new DeleteResourceCharacteristicTemplateRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteResourceCharacteristicTemplateAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<ApplyResourceCharacteristicTemplateResponse> ResourceSchedulerServiceSoap.ApplyResourceCharacteristicTemplateAsync(ApplyResourceCharacteristicTemplateRequest request) {
        return base.Channel.ApplyResourceCharacteristicTemplateAsync(request);
    }

    /// <summary>
    /// Applies a resource characteristic template to a group/groups.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="templateId">The template identifier.</param>
    /// <param name="groupIdList">The group identifier list.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<ApplyResourceCharacteristicTemplateResponse> ApplyResourceCharacteristicTemplateAsync(RSCredentials RSCredentials, short templateId, int[] groupIdList) {
        ApplyResourceCharacteristicTemplateRequest inValue = new ApplyResourceCharacteristicTemplateRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.templateId = templateId;
        inValue.groupIdList = groupIdList;
        return ((ResourceSchedulerServiceSoap)(this)).ApplyResourceCharacteristicTemplateAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetUdfsResponse> ResourceSchedulerServiceSoap.GetUdfsAsync(GetUdfsRequest request) {
        return base.Channel.GetUdfsAsync(request);
    }

    /// <summary>
    /// Gets the UD fs.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetUdfsResponse> GetUdfsAsync(RSCredentials RSCredentials) {
        GetUdfsRequest inValue = new GetUdfsRequest();
        inValue.RSCredentials = RSCredentials;
        return ((ResourceSchedulerServiceSoap)(this)).GetUdfsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetUdfTypesResponse> ResourceSchedulerServiceSoap.GetUdfTypesAsync(GetUdfTypesRequest request) {
        return base.Channel.GetUdfTypesAsync(request);
    }

    /// <summary>
    /// Gets the UDF types.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="includeImageData">if set to <c>true</c> [include image data].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetUdfTypesResponse> GetUdfTypesAsync(RSCredentials RSCredentials, bool includeImageData) {
        GetUdfTypesRequest inValue = new GetUdfTypesRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.includeImageData = includeImageData;
        return ((ResourceSchedulerServiceSoap)(this)).GetUdfTypesAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetUdfResponse> ResourceSchedulerServiceSoap.GetUdfAsync(GetUdfRequest request) {
        return base.Channel.GetUdfAsync(request);
    }

    /// <summary>
    /// UDF by id
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="udfId">The UDF identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetUdfResponse> GetUdfAsync(RSCredentials RSCredentials, short udfId) {
        GetUdfRequest inValue = new GetUdfRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.udfId = udfId;
        return ((ResourceSchedulerServiceSoap)(this)).GetUdfAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetUdfTypeResponse> ResourceSchedulerServiceSoap.GetUdfTypeAsync(GetUdfTypeRequest request) {
        return base.Channel.GetUdfTypeAsync(request);
    }

    /// <summary>
    /// Gets the UDF type.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="udfTypeId">The UDF type identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetUdfTypeResponse> GetUdfTypeAsync(RSCredentials RSCredentials, short udfTypeId) {
        GetUdfTypeRequest inValue = new GetUdfTypeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.udfTypeId = udfTypeId;
        return ((ResourceSchedulerServiceSoap)(this)).GetUdfTypeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitUdfResponse> ResourceSchedulerServiceSoap.SubmitUdfAsync(SubmitUdfRequest request) {
        return base.Channel.SubmitUdfAsync(request);
    }

    /// <summary>
    /// Submits a UDF.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitUdfResponse> SubmitUdfAsync(RSCredentials RSCredentials, UdfAdminData data) {
        SubmitUdfRequest inValue = new SubmitUdfRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitUdfAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitUdfTypeResponse> ResourceSchedulerServiceSoap.SubmitUdfTypeAsync(SubmitUdfTypeRequest request) {
        return base.Channel.SubmitUdfTypeAsync(request);
    }

    /// <summary>
    /// Submits a UDF type.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitUdfTypeResponse> SubmitUdfTypeAsync(RSCredentials RSCredentials, UdfTypeData data) {
        SubmitUdfTypeRequest inValue = new SubmitUdfTypeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitUdfTypeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteUdfTypeResponse> ResourceSchedulerServiceSoap.DeleteUdfTypeAsync(DeleteUdfTypeRequest request) {
        return base.Channel.DeleteUdfTypeAsync(request);
    }

    /// <summary>
    /// Deletes the UDF type.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="Id">The id.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteUdfTypeResponse> DeleteUdfTypeAsync(RSCredentials RSCredentials, short Id) {
        DeleteUdfTypeRequest inValue = new DeleteUdfTypeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.Id = Id;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteUdfTypeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteUdfResponse> ResourceSchedulerServiceSoap.DeleteUdfAsync(DeleteUdfRequest request) {
        return base.Channel.DeleteUdfAsync(request);
    }

    /// <summary>
    /// Deletes the UDF.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="Id">The id.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteUdfResponse> DeleteUdfAsync(RSCredentials RSCredentials, short Id) {
        DeleteUdfRequest inValue = new DeleteUdfRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.Id = Id;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteUdfAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetNewReservationResponse> ResourceSchedulerServiceSoap.GetNewReservationAsync(GetNewReservationRequest request) {
        return base.Channel.GetNewReservationAsync(request);
    }

    /// <summary>
    /// Gets a new reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetNewReservationResponse> GetNewReservationAsync(RSCredentials RSCredentials, ReservationRequest request) {
        GetNewReservationRequest inValue = new GetNewReservationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetNewReservationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationResponse> ResourceSchedulerServiceSoap.GetReservationAsync(GetReservationRequest request) {
        return base.Channel.GetReservationAsync(request);
    }

    /// <summary>
    /// Gets a reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationResponse> GetReservationAsync(RSCredentials RSCredentials, ReservationRequest request) {
        GetReservationRequest inValue = new GetReservationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitReservationResponse> ResourceSchedulerServiceSoap.SubmitReservationAsync(SubmitReservationRequest request) {
        return base.Channel.SubmitReservationAsync(request);
    }

    /// <summary>
    /// Submits a reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitReservationResponse> SubmitReservationAsync(RSCredentials RSCredentials, ReservationData data) {
        SubmitReservationRequest inValue = new SubmitReservationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitReservationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteReservationResponse> ResourceSchedulerServiceSoap.DeleteReservationAsync(DeleteReservationRequest request) {
        return base.Channel.DeleteReservationAsync(request);
    }

    /// <summary>
    /// Deletes a reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteReservationResponse> DeleteReservationAsync(RSCredentials RSCredentials, ReservationData data) {
        DeleteReservationRequest inValue = new DeleteReservationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteReservationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsResponse> ResourceSchedulerServiceSoap.GetReservationsAsync(GetReservationsRequest request) {
        return base.Channel.GetReservationsAsync(request);
    }

    /// <summary>
    /// Gets the reservations.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsResponse> GetReservationsAsync(RSCredentials RSCredentials, ReservationsRequest request) {
        GetReservationsRequest inValue = new GetReservationsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByDescriptionResponse> ResourceSchedulerServiceSoap.GetReservationsByDescriptionAsync(GetReservationsByDescriptionRequest request) {
        return base.Channel.GetReservationsByDescriptionAsync(request);
    }

    /// <summary>
    /// Gets the reservations by description.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByDescriptionResponse> GetReservationsByDescriptionAsync(RSCredentials RSCredentials, ReservationsByDescriptionRequest request) {
        GetReservationsByDescriptionRequest inValue = new GetReservationsByDescriptionRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByDescriptionAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByResourceResponse> ResourceSchedulerServiceSoap.GetReservationsByResourceAsync(GetReservationsByResourceRequest request) {
        return base.Channel.GetReservationsByResourceAsync(request);
    }

    /// <summary>
    /// Gets the reservations by resource.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByResourceResponse> GetReservationsByResourceAsync(RSCredentials RSCredentials, ReservationsByResourceRequest request) {
        GetReservationsByResourceRequest inValue = new GetReservationsByResourceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByResourceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByResourceReducedResponse> ResourceSchedulerServiceSoap.GetReservationsByResourceReducedAsync(GetReservationsByResourceReducedRequest request) {
        return base.Channel.GetReservationsByResourceReducedAsync(request);
    }

    /// <summary>
    /// Gets reservations reduced by resource.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByResourceReducedResponse> GetReservationsByResourceReducedAsync(RSCredentials RSCredentials, ReservationsByResourceRequest request) {
        GetReservationsByResourceReducedRequest inValue = new GetReservationsByResourceReducedRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByResourceReducedAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByDateReducedResponse> ResourceSchedulerServiceSoap.GetReservationsByDateReducedAsync(GetReservationsByDateReducedRequest request) {
        return base.Channel.GetReservationsByDateReducedAsync(request);
    }

    /// <summary>
    /// Gets the reservations by date reduced.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByDateReducedResponse> GetReservationsByDateReducedAsync(RSCredentials RSCredentials, ReservationsByModifiedRequest request) {
        GetReservationsByDateReducedRequest inValue = new GetReservationsByDateReducedRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByDateReducedAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByLocationResponse> ResourceSchedulerServiceSoap.GetReservationsByLocationAsync(GetReservationsByLocationRequest request) {
        return base.Channel.GetReservationsByLocationAsync(request);
    }

    /// <summary>
    /// Gets the reservations by location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByLocationResponse> GetReservationsByLocationAsync(RSCredentials RSCredentials, ReservationsByLocationRequest request) {
        GetReservationsByLocationRequest inValue = new GetReservationsByLocationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByLocationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByGroupResponse> ResourceSchedulerServiceSoap.GetReservationsByGroupAsync(GetReservationsByGroupRequest request) {
        return base.Channel.GetReservationsByGroupAsync(request);
    }

    /// <summary>
    /// Gets the reservations by group.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByGroupResponse> GetReservationsByGroupAsync(RSCredentials RSCredentials, ReservationsByGroupRequest request) {
        GetReservationsByGroupRequest inValue = new GetReservationsByGroupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByGroupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsByAttendeeResponse> ResourceSchedulerServiceSoap.GetReservationsByAttendeeAsync(GetReservationsByAttendeeRequest request) {
        return base.Channel.GetReservationsByAttendeeAsync(request);
    }

    /// <summary>
    /// Gets the reservations by attendee.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsByAttendeeResponse> GetReservationsByAttendeeAsync(RSCredentials RSCredentials, ReservationsByAttendeeRequest request) {
        GetReservationsByAttendeeRequest inValue = new GetReservationsByAttendeeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsByAttendeeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationsForSyncResponse> ResourceSchedulerServiceSoap.GetReservationsForSyncAsync(GetReservationsForSyncRequest request) {
        return base.Channel.GetReservationsForSyncAsync(request);
    }

    /// <summary>
    /// Gets reservations for sync.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationsForSyncResponse> GetReservationsForSyncAsync(RSCredentials RSCredentials, ReservationsForSyncRequest request) {
        GetReservationsForSyncRequest inValue = new GetReservationsForSyncRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationsForSyncAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AssignResourceToReservationResponse> ResourceSchedulerServiceSoap.AssignResourceToReservationAsync(AssignResourceToReservationRequest request) {
        return base.Channel.AssignResourceToReservationAsync(request);
    }

    /// <summary>
    /// Assigns a resource to the reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AssignResourceToReservationResponse> AssignResourceToReservationAsync(RSCredentials RSCredentials, ReservationData data, ResourceRequest request) {
        AssignResourceToReservationRequest inValue = new AssignResourceToReservationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).AssignResourceToReservationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<RemoveResourceFromReservationResponse> ResourceSchedulerServiceSoap.RemoveResourceFromReservationAsync(RemoveResourceFromReservationRequest request) {
        return base.Channel.RemoveResourceFromReservationAsync(request);
    }

    /// <summary>
    /// Removes a resource from the reservation.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<RemoveResourceFromReservationResponse> RemoveResourceFromReservationAsync(RSCredentials RSCredentials, ReservationData data, ResourceRequest request) {
        RemoveResourceFromReservationRequest inValue = new RemoveResourceFromReservationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).RemoveResourceFromReservationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceSummaryResponse> ResourceSchedulerServiceSoap.GetResourceSummaryAsync(GetResourceSummaryRequest request) {
        return base.Channel.GetResourceSummaryAsync(request);
    }

    /// <summary>
    /// Gets the resource summary.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceSummaryResponse> GetResourceSummaryAsync(RSCredentials RSCredentials, ResourceRequest request) {
        GetResourceSummaryRequest inValue = new GetResourceSummaryRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceSummaryAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceSummariesByDescriptionResponse> ResourceSchedulerServiceSoap.GetResourceSummariesByDescriptionAsync(GetResourceSummariesByDescriptionRequest request) {
        return base.Channel.GetResourceSummariesByDescriptionAsync(request);
    }

    /// <summary>
    /// Gets the resource summaries by description search.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceSummariesByDescriptionResponse> GetResourceSummariesByDescriptionAsync(RSCredentials RSCredentials, ResourcesByDescriptionRequest request) {
        GetResourceSummariesByDescriptionRequest inValue = new GetResourceSummariesByDescriptionRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceSummariesByDescriptionAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceSummariesByGroupResponse> ResourceSchedulerServiceSoap.GetResourceSummariesByGroupAsync(GetResourceSummariesByGroupRequest request) {
        return base.Channel.GetResourceSummariesByGroupAsync(request);
    }

    /// <summary>
    /// Gets the resource summaries by group id.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceSummariesByGroupResponse> GetResourceSummariesByGroupAsync(RSCredentials RSCredentials, ResourcesByGroupRequest request) {
        GetResourceSummariesByGroupRequest inValue = new GetResourceSummariesByGroupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceSummariesByGroupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceTypeSummariesResponse> ResourceSchedulerServiceSoap.GetResourceTypeSummariesAsync(GetResourceTypeSummariesRequest request) {
        return base.Channel.GetResourceTypeSummariesAsync(request);
    }

    /// <summary>
    /// Gets the resource type summaries by description search.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceTypeSummariesResponse> GetResourceTypeSummariesAsync(RSCredentials RSCredentials, ResourceTypeByDescriptionRequest request) {
        GetResourceTypeSummariesRequest inValue = new GetResourceTypeSummariesRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceTypeSummariesAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAttendeeResponse> ResourceSchedulerServiceSoap.GetAttendeeAsync(GetAttendeeRequest request) {
        return base.Channel.GetAttendeeAsync(request);
    }

    /// <summary>
    /// Gets the attendee.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAttendeeResponse> GetAttendeeAsync(RSCredentials RSCredentials, AttendeeRequest request) {
        GetAttendeeRequest inValue = new GetAttendeeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetAttendeeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAttendeesByNameResponse> ResourceSchedulerServiceSoap.GetAttendeesByNameAsync(GetAttendeesByNameRequest request) {
        return base.Channel.GetAttendeesByNameAsync(request);
    }

    /// <summary>
    /// Gets the attendees by name.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAttendeesByNameResponse> GetAttendeesByNameAsync(RSCredentials RSCredentials, AttendeesByNameRequest request) {
        GetAttendeesByNameRequest inValue = new GetAttendeesByNameRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetAttendeesByNameAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAttendeesByLocationResponse> ResourceSchedulerServiceSoap.GetAttendeesByLocationAsync(GetAttendeesByLocationRequest request) {
        return base.Channel.GetAttendeesByLocationAsync(request);
    }

    /// <summary>
    /// Gets the attendees by location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAttendeesByLocationResponse> GetAttendeesByLocationAsync(RSCredentials RSCredentials, AttendeesByLocationRequest request) {
        GetAttendeesByLocationRequest inValue = new GetAttendeesByLocationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetAttendeesByLocationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAttendeesByGroupResponse> ResourceSchedulerServiceSoap.GetAttendeesByGroupAsync(GetAttendeesByGroupRequest request) {
        return base.Channel.GetAttendeesByGroupAsync(request);
    }

    /// <summary>
    /// Gets the attendees by group.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAttendeesByGroupResponse> GetAttendeesByGroupAsync(RSCredentials RSCredentials, AttendeesByGroupRequest request) {
        GetAttendeesByGroupRequest inValue = new GetAttendeesByGroupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetAttendeesByGroupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetNewReservationEventResponse> ResourceSchedulerServiceSoap.GetNewReservationEventAsync(GetNewReservationEventRequest request) {
        return base.Channel.GetNewReservationEventAsync(request);
    }

    /// <summary>
    /// Gets the new reservation event.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetNewReservationEventResponse> GetNewReservationEventAsync(RSCredentials RSCredentials, ReservationEventRequest request) {
        GetNewReservationEventRequest inValue = new GetNewReservationEventRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetNewReservationEventAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationEventResponse> ResourceSchedulerServiceSoap.GetReservationEventAsync(GetReservationEventRequest request) {
        return base.Channel.GetReservationEventAsync(request);
    }

    /// <summary>
    /// Gets the reservation event.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationEventResponse> GetReservationEventAsync(RSCredentials RSCredentials, ReservationEventRequest request) {
        GetReservationEventRequest inValue = new GetReservationEventRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationEventAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AssignReservationToEventResponse> ResourceSchedulerServiceSoap.AssignReservationToEventAsync(AssignReservationToEventRequest request) {
        return base.Channel.AssignReservationToEventAsync(request);
    }

    /// <summary>
    /// Assigns a reservation to an event.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <param name="reservationData">The reservation data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AssignReservationToEventResponse> AssignReservationToEventAsync(RSCredentials RSCredentials, ReservationEventData data, ReservationData reservationData) {
        AssignReservationToEventRequest inValue = new AssignReservationToEventRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        inValue.reservationData = reservationData;
        return ((ResourceSchedulerServiceSoap)(this)).AssignReservationToEventAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitReservationEventResponse> ResourceSchedulerServiceSoap.SubmitReservationEventAsync(SubmitReservationEventRequest request) {
        return base.Channel.SubmitReservationEventAsync(request);
    }

    /// <summary>
    /// Submits the reservation event.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitReservationEventResponse> SubmitReservationEventAsync(RSCredentials RSCredentials, ReservationEventData data) {
        SubmitReservationEventRequest inValue = new SubmitReservationEventRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitReservationEventAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteReservationEventResponse> ResourceSchedulerServiceSoap.DeleteReservationEventAsync(DeleteReservationEventRequest request) {
        return base.Channel.DeleteReservationEventAsync(request);
    }

    /// <summary>
    /// Deletes the reservation event.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteReservationEventResponse> DeleteReservationEventAsync(RSCredentials RSCredentials, ReservationEventData data) {
        DeleteReservationEventRequest inValue = new DeleteReservationEventRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteReservationEventAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetEventTypesResponse> ResourceSchedulerServiceSoap.GetEventTypesAsync(GetEventTypesRequest request) {
        return base.Channel.GetEventTypesAsync(request);
    }

    /// <summary>
    /// Gets the event types by text.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetEventTypesResponse> GetEventTypesAsync(RSCredentials RSCredentials, EventTypeByDescriptionRequest request) {
        GetEventTypesRequest inValue = new GetEventTypesRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetEventTypesAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAllRegionsAndLocationsResponse> ResourceSchedulerServiceSoap.GetAllRegionsAndLocationsAsync(GetAllRegionsAndLocationsRequest request) {
        return base.Channel.GetAllRegionsAndLocationsAsync(request);
    }

    /// <summary>
    /// Gets all regions and locations.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="onlyLocationsWithKioskMaps">if set to <c>true</c> [only locations with kiosk maps].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAllRegionsAndLocationsResponse> GetAllRegionsAndLocationsAsync(RSCredentials RSCredentials, bool onlyLocationsWithKioskMaps) {
        GetAllRegionsAndLocationsRequest inValue = new GetAllRegionsAndLocationsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.onlyLocationsWithKioskMaps = onlyLocationsWithKioskMaps;
        return ((ResourceSchedulerServiceSoap)(this)).GetAllRegionsAndLocationsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetRegionsResponse> ResourceSchedulerServiceSoap.GetRegionsAsync(GetRegionsRequest request) {
        return base.Channel.GetRegionsAsync(request);
    }

    /// <summary>
    /// Gets the regions by text.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetRegionsResponse> GetRegionsAsync(RSCredentials RSCredentials, RegionsByDescriptionRequest request) {
        GetRegionsRequest inValue = new GetRegionsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetRegionsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetRegionResponse> ResourceSchedulerServiceSoap.GetRegionAsync(GetRegionRequest request) {
        return base.Channel.GetRegionAsync(request);
    }

    /// <summary>
    /// Gets a region.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="regionId">The region identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetRegionResponse> GetRegionAsync(RSCredentials RSCredentials, int regionId) {
        GetRegionRequest inValue = new GetRegionRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.regionId = regionId;
        return ((ResourceSchedulerServiceSoap)(this)).GetRegionAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitRegionResponse> ResourceSchedulerServiceSoap.SubmitRegionAsync(SubmitRegionRequest request) {
        return base.Channel.SubmitRegionAsync(request);
    }

    /// <summary>
    /// Submits the region.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitRegionResponse> SubmitRegionAsync(RSCredentials RSCredentials, RegionData data) {
        SubmitRegionRequest inValue = new SubmitRegionRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitRegionAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteRegionResponse> ResourceSchedulerServiceSoap.DeleteRegionAsync(DeleteRegionRequest request) {
        return base.Channel.DeleteRegionAsync(request);
    }

    /// <summary>
    /// Deletes the region.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteRegionResponse> DeleteRegionAsync(RSCredentials RSCredentials, RegionData data) {
        DeleteRegionRequest inValue = new DeleteRegionRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteRegionAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetLocationsResponse> ResourceSchedulerServiceSoap.GetLocationsAsync(GetLocationsRequest request) {
        return base.Channel.GetLocationsAsync(request);
    }

    /// <summary>
    /// Gets the locations by region.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetLocationsResponse> GetLocationsAsync(RSCredentials RSCredentials, LocationsByRegionRequest request) {
        GetLocationsRequest inValue = new GetLocationsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetLocationsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetLocationResponse> ResourceSchedulerServiceSoap.GetLocationAsync(GetLocationRequest request) {
        return base.Channel.GetLocationAsync(request);
    }

    /// <summary>
    /// Gets the location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="locationId">The location identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetLocationResponse> GetLocationAsync(RSCredentials RSCredentials, int locationId) {
        GetLocationRequest inValue = new GetLocationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.locationId = locationId;
        return ((ResourceSchedulerServiceSoap)(this)).GetLocationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitLocationResponse> ResourceSchedulerServiceSoap.SubmitLocationAsync(SubmitLocationRequest request) {
        return base.Channel.SubmitLocationAsync(request);
    }

    /// <summary>
    /// Submits the location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitLocationResponse> SubmitLocationAsync(RSCredentials RSCredentials, LocationData data) {
        SubmitLocationRequest inValue = new SubmitLocationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitLocationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteLocationResponse> ResourceSchedulerServiceSoap.DeleteLocationAsync(DeleteLocationRequest request) {
        return base.Channel.DeleteLocationAsync(request);
    }

    /// <summary>
    /// Deletes the location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteLocationResponse> DeleteLocationAsync(RSCredentials RSCredentials, LocationData data) {
        DeleteLocationRequest inValue = new DeleteLocationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteLocationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetGroupsResponse> ResourceSchedulerServiceSoap.GetGroupsAsync(GetGroupsRequest request) {
        return base.Channel.GetGroupsAsync(request);
    }

    /// <summary>
    /// Gets the groups by location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetGroupsResponse> GetGroupsAsync(RSCredentials RSCredentials, GroupsByLocationRequest request) {
        GetGroupsRequest inValue = new GetGroupsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetGroupsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetGroupResponse> ResourceSchedulerServiceSoap.GetGroupAsync(GetGroupRequest request) {
        return base.Channel.GetGroupAsync(request);
    }

    /// <summary>
    /// Gets the group.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="groupId">The group identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetGroupResponse> GetGroupAsync(RSCredentials RSCredentials, int groupId) {
        GetGroupRequest inValue = new GetGroupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.groupId = groupId;
        return ((ResourceSchedulerServiceSoap)(this)).GetGroupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitGroupResponse> ResourceSchedulerServiceSoap.SubmitGroupAsync(SubmitGroupRequest request) {
        return base.Channel.SubmitGroupAsync(request);
    }

    /// <summary>
    /// Submits the group.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitGroupResponse> SubmitGroupAsync(RSCredentials RSCredentials, GroupData data) {
        SubmitGroupRequest inValue = new SubmitGroupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitGroupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteGroupResponse> ResourceSchedulerServiceSoap.DeleteGroupAsync(DeleteGroupRequest request) {
        return base.Channel.DeleteGroupAsync(request);
    }

    /// <summary>
    /// Deletes the group.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteGroupResponse> DeleteGroupAsync(RSCredentials RSCredentials, GroupData data) {
        DeleteGroupRequest inValue = new DeleteGroupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteGroupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetExternalCrossReferenceResponse> ResourceSchedulerServiceSoap.GetExternalCrossReferenceAsync(GetExternalCrossReferenceRequest request) {
        return base.Channel.GetExternalCrossReferenceAsync(request);
    }

    /// <summary>
    /// Gets the external cross reference.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="externalSystemReference">The external system reference.</param>
    /// <param name="externalSystemId">The external system identifier.</param>
    /// <param name="resourceSchedulerEntityType">Type of the resource scheduler entity.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetExternalCrossReferenceResponse> GetExternalCrossReferenceAsync(RSCredentials RSCredentials, string externalSystemReference, string externalSystemId, string resourceSchedulerEntityType) {
        GetExternalCrossReferenceRequest inValue = new GetExternalCrossReferenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.externalSystemReference = externalSystemReference;
        inValue.externalSystemId = externalSystemId;
        inValue.resourceSchedulerEntityType = resourceSchedulerEntityType;
        return ((ResourceSchedulerServiceSoap)(this)).GetExternalCrossReferenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetExternalCrossReferencesResponse> ResourceSchedulerServiceSoap.GetExternalCrossReferencesAsync(GetExternalCrossReferencesRequest request) {
        return base.Channel.GetExternalCrossReferencesAsync(request);
    }

    /// <summary>
    /// Gets external cross references.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="externalSystemReference">The external system reference.</param>
    /// <param name="externalSystemIds">The external system ids.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetExternalCrossReferencesResponse> GetExternalCrossReferencesAsync(RSCredentials RSCredentials, string externalSystemReference, string externalSystemIds) {
        GetExternalCrossReferencesRequest inValue = new GetExternalCrossReferencesRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.externalSystemReference = externalSystemReference;
        inValue.externalSystemIds = externalSystemIds;
        return ((ResourceSchedulerServiceSoap)(this)).GetExternalCrossReferencesAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetExternalCrossReferenceByRSEntityResponse> ResourceSchedulerServiceSoap.GetExternalCrossReferenceByRSEntityAsync(GetExternalCrossReferenceByRSEntityRequest request) {
        return base.Channel.GetExternalCrossReferenceByRSEntityAsync(request);
    }

    /// <summary>
    /// Gets the external cross reference by resource scheduler entity and entity id.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="externalSystemReference">The external system reference.</param>
    /// <param name="resourceSchedulerEntityType">Type of the resource scheduler entity.</param>
    /// <param name="resourceSchedulerEntityId">The resource scheduler entity identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetExternalCrossReferenceByRSEntityResponse> GetExternalCrossReferenceByRSEntityAsync(RSCredentials RSCredentials, string externalSystemReference, string resourceSchedulerEntityType, int resourceSchedulerEntityId) {
        GetExternalCrossReferenceByRSEntityRequest inValue = new GetExternalCrossReferenceByRSEntityRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.externalSystemReference = externalSystemReference;
        inValue.resourceSchedulerEntityType = resourceSchedulerEntityType;
        inValue.resourceSchedulerEntityId = resourceSchedulerEntityId;
        return ((ResourceSchedulerServiceSoap)(this)).GetExternalCrossReferenceByRSEntityAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitExternalCrossReferenceResponse> ResourceSchedulerServiceSoap.SubmitExternalCrossReferenceAsync(SubmitExternalCrossReferenceRequest request) {
        return base.Channel.SubmitExternalCrossReferenceAsync(request);
    }

    /// <summary>
    /// Submits the external cross reference.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitExternalCrossReferenceResponse> SubmitExternalCrossReferenceAsync(RSCredentials RSCredentials, ExternalCrossReferenceData data) {
        SubmitExternalCrossReferenceRequest inValue = new SubmitExternalCrossReferenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitExternalCrossReferenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteExternalCrossReferenceResponse> ResourceSchedulerServiceSoap.DeleteExternalCrossReferenceAsync(DeleteExternalCrossReferenceRequest request) {
        return base.Channel.DeleteExternalCrossReferenceAsync(request);
    }

    /// <summary>
    /// Deletes the external cross reference.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteExternalCrossReferenceResponse> DeleteExternalCrossReferenceAsync(RSCredentials RSCredentials, ExternalCrossReferenceData data) {
        DeleteExternalCrossReferenceRequest inValue = new DeleteExternalCrossReferenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteExternalCrossReferenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceTreeResponse> ResourceSchedulerServiceSoap.GetResourceTreeAsync(GetResourceTreeRequest request) {
        return base.Channel.GetResourceTreeAsync(request);
    }

    /// <summary>
    /// Gets the resource tree.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="id">The identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceTreeResponse> GetResourceTreeAsync(RSCredentials RSCredentials, int id) {
        GetResourceTreeRequest inValue = new GetResourceTreeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.id = id;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceTreeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitResourceTreeResponse> ResourceSchedulerServiceSoap.SubmitResourceTreeAsync(SubmitResourceTreeRequest request) {
        return base.Channel.SubmitResourceTreeAsync(request);
    }

    /// <summary>
    /// Submits the resource tree.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitResourceTreeResponse> SubmitResourceTreeAsync(RSCredentials RSCredentials, ResourceTreeData data) {
        SubmitResourceTreeRequest inValue = new SubmitResourceTreeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitResourceTreeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteResourceTreeResponse> ResourceSchedulerServiceSoap.DeleteResourceTreeAsync(DeleteResourceTreeRequest request) {
        return base.Channel.DeleteResourceTreeAsync(request);
    }

    /// <summary>
    /// Deletes the resource tree.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteResourceTreeResponse> DeleteResourceTreeAsync(RSCredentials RSCredentials, ResourceTreeData data) {
        DeleteResourceTreeRequest inValue = new DeleteResourceTreeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteResourceTreeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteMessageEventsByObjectIdAndDateResponse> ResourceSchedulerServiceSoap.DeleteMessageEventsByObjectIdAndDateAsync(DeleteMessageEventsByObjectIdAndDateRequest request) {
        return base.Channel.DeleteMessageEventsByObjectIdAndDateAsync(request);
    }

    /// <summary>
    /// Deletes the message events by object identifier and date.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="objectId">The object identifier.</param>
    /// <param name="runDate">The run date.</param>
    /// <param name="objectType">Type of the object.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteMessageEventsByObjectIdAndDateResponse> DeleteMessageEventsByObjectIdAndDateAsync(RSCredentials RSCredentials, int objectId, string runDate, string objectType) {
        DeleteMessageEventsByObjectIdAndDateRequest inValue = new DeleteMessageEventsByObjectIdAndDateRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.objectId = objectId;
        inValue.runDate = runDate;
        inValue.objectType = objectType;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteMessageEventsByObjectIdAndDateAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAssemblyVersionResponse> ResourceSchedulerServiceSoap.GetAssemblyVersionAsync(GetAssemblyVersionRequest request) {
        return base.Channel.GetAssemblyVersionAsync(request);
    }

    /// <summary>
    /// Gets the assembly version.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAssemblyVersionResponse> GetAssemblyVersionAsync(RSCredentials RSCredentials) {
        GetAssemblyVersionRequest inValue = new GetAssemblyVersionRequest();
        inValue.RSCredentials = RSCredentials;
        return ((ResourceSchedulerServiceSoap)(this)).GetAssemblyVersionAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetConfigurationSettingResponse> ResourceSchedulerServiceSoap.GetConfigurationSettingAsync(GetConfigurationSettingRequest request) {
        return base.Channel.GetConfigurationSettingAsync(request);
    }

    /// <summary>
    /// Gets a configuration setting value.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="settingName">Name of the setting.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetConfigurationSettingResponse> GetConfigurationSettingAsync(RSCredentials RSCredentials, string settingName) {
        GetConfigurationSettingRequest inValue = new GetConfigurationSettingRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.settingName = settingName;
        return ((ResourceSchedulerServiceSoap)(this)).GetConfigurationSettingAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetSearchableUserDefinedFieldsResponse> ResourceSchedulerServiceSoap.GetSearchableUserDefinedFieldsAsync(GetSearchableUserDefinedFieldsRequest request) {
        return base.Channel.GetSearchableUserDefinedFieldsAsync(request);
    }

    /// <summary>
    /// Gets the searchable user defined fields.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetSearchableUserDefinedFieldsResponse> GetSearchableUserDefinedFieldsAsync(RSCredentials RSCredentials) {
        GetSearchableUserDefinedFieldsRequest inValue = new GetSearchableUserDefinedFieldsRequest();
        inValue.RSCredentials = RSCredentials;
        return ((ResourceSchedulerServiceSoap)(this)).GetSearchableUserDefinedFieldsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetAssignedSearchableUserDefinedFieldsResponse> ResourceSchedulerServiceSoap.GetAssignedSearchableUserDefinedFieldsAsync(GetAssignedSearchableUserDefinedFieldsRequest request) {
        return base.Channel.GetAssignedSearchableUserDefinedFieldsAsync(request);
    }

    /// <summary>
    /// Gets the assigned searchable user defined fields.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="Hoteling">if set to <c>true</c> [hoteling].</param>
    /// <param name="NonHoteling">if set to <c>true</c> [non hoteling].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetAssignedSearchableUserDefinedFieldsResponse> GetAssignedSearchableUserDefinedFieldsAsync(RSCredentials RSCredentials, bool Hoteling, bool NonHoteling) {
        GetAssignedSearchableUserDefinedFieldsRequest inValue = new GetAssignedSearchableUserDefinedFieldsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.Hoteling = Hoteling;
        inValue.NonHoteling = NonHoteling;
        return ((ResourceSchedulerServiceSoap)(this)).GetAssignedSearchableUserDefinedFieldsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetNewReservationRecurrenceResponse> ResourceSchedulerServiceSoap.GetNewReservationRecurrenceAsync(GetNewReservationRecurrenceRequest request) {
        return base.Channel.GetNewReservationRecurrenceAsync(request);
    }

    /// <summary>
    /// Gets a new reservation recurrence.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetNewReservationRecurrenceResponse> GetNewReservationRecurrenceAsync(RSCredentials RSCredentials, ReservationRecurrenceRequest request) {
        GetNewReservationRecurrenceRequest inValue = new GetNewReservationRecurrenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetNewReservationRecurrenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetReservationRecurrenceResponse> ResourceSchedulerServiceSoap.GetReservationRecurrenceAsync(GetReservationRecurrenceRequest request) {
        return base.Channel.GetReservationRecurrenceAsync(request);
    }

    /// <summary>
    /// Gets a reservation recurrence.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetReservationRecurrenceResponse> GetReservationRecurrenceAsync(RSCredentials RSCredentials, ReservationRecurrenceRequest request) {
        GetReservationRecurrenceRequest inValue = new GetReservationRecurrenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).GetReservationRecurrenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteReservationRecurrenceResponse> ResourceSchedulerServiceSoap.DeleteReservationRecurrenceAsync(DeleteReservationRecurrenceRequest request) {
        return base.Channel.DeleteReservationRecurrenceAsync(request);
    }

    /// <summary>
    /// Deletes a reservation recurrence.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteReservationRecurrenceResponse> DeleteReservationRecurrenceAsync(RSCredentials RSCredentials, ReservationRecurrenceData data) {
        DeleteReservationRecurrenceRequest inValue = new DeleteReservationRecurrenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteReservationRecurrenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<EditReservationRecurrenceResponse> ResourceSchedulerServiceSoap.EditReservationRecurrenceAsync(EditReservationRecurrenceRequest request) {
        return base.Channel.EditReservationRecurrenceAsync(request);
    }

    /// <summary>
    /// Edits a reservation recurrence.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <param name="ForceCopyAttendeesToRS">if set to <c>true</c> [force copy attendees to r s].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<EditReservationRecurrenceResponse> EditReservationRecurrenceAsync(RSCredentials RSCredentials, ReservationRecurrenceData data, bool ForceCopyAttendeesToRS) {
        EditReservationRecurrenceRequest inValue = new EditReservationRecurrenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        inValue.ForceCopyAttendeesToRS = ForceCopyAttendeesToRS;
        return ((ResourceSchedulerServiceSoap)(this)).EditReservationRecurrenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitReservationRecurrenceResponse> ResourceSchedulerServiceSoap.SubmitReservationRecurrenceAsync(SubmitReservationRecurrenceRequest request) {
        return base.Channel.SubmitReservationRecurrenceAsync(request);
    }

    /// <summary>
    /// Submits the reservation recurrence.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <param name="ForceCopyAttendeesToRS">if set to <c>true</c> [force copy attendees to r s].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitReservationRecurrenceResponse> SubmitReservationRecurrenceAsync(RSCredentials RSCredentials, ReservationRecurrenceData data, bool ForceCopyAttendeesToRS) {
        SubmitReservationRecurrenceRequest inValue = new SubmitReservationRecurrenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        inValue.ForceCopyAttendeesToRS = ForceCopyAttendeesToRS;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitReservationRecurrenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AssignResourceToReservationRecurrenceResponse> ResourceSchedulerServiceSoap.AssignResourceToReservationRecurrenceAsync(AssignResourceToReservationRecurrenceRequest request) {
        return base.Channel.AssignResourceToReservationRecurrenceAsync(request);
    }

    /// <summary>
    /// Assigns a resource to the reservation recurrence.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <param name="request">The request.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AssignResourceToReservationRecurrenceResponse> AssignResourceToReservationRecurrenceAsync(RSCredentials RSCredentials, ReservationRecurrenceData data, ResourceRequest request) {
        AssignResourceToReservationRecurrenceRequest inValue = new AssignResourceToReservationRecurrenceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        inValue.request = request;
        return ((ResourceSchedulerServiceSoap)(this)).AssignResourceToReservationRecurrenceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceResponse> ResourceSchedulerServiceSoap.GetResourceAsync(GetResourceRequest request) {
        return base.Channel.GetResourceAsync(request);
    }

    /// <summary>
    /// Gets a resource.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="resourceId">The resource identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceResponse> GetResourceAsync(RSCredentials RSCredentials, int resourceId) {
        GetResourceRequest inValue = new GetResourceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.resourceId = resourceId;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitResourceResponse> ResourceSchedulerServiceSoap.SubmitResourceAsync(SubmitResourceRequest request) {
        return base.Channel.SubmitResourceAsync(request);
    }

    /// <summary>
    /// Submits the resource.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitResourceResponse> SubmitResourceAsync(RSCredentials RSCredentials, ResourceData data) {
        SubmitResourceRequest inValue = new SubmitResourceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitResourceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteResourceResponse> ResourceSchedulerServiceSoap.DeleteResourceAsync(DeleteResourceRequest request) {
        return base.Channel.DeleteResourceAsync(request);
    }

    /// <summary>
    /// Deletes the resource.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteResourceResponse> DeleteResourceAsync(RSCredentials RSCredentials, ResourceData data) {
        DeleteResourceRequest inValue = new DeleteResourceRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteResourceAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceTypeResponse> ResourceSchedulerServiceSoap.GetResourceTypeAsync(GetResourceTypeRequest request) {
        return base.Channel.GetResourceTypeAsync(request);
    }

    /// <summary>
    /// Gets the resource type.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="resourceTypeId">The resource type identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceTypeResponse> GetResourceTypeAsync(RSCredentials RSCredentials, short resourceTypeId) {
        GetResourceTypeRequest inValue = new GetResourceTypeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.resourceTypeId = resourceTypeId;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceTypeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitResourceTypeResponse> ResourceSchedulerServiceSoap.SubmitResourceTypeAsync(SubmitResourceTypeRequest request) {
        return base.Channel.SubmitResourceTypeAsync(request);
    }

    /// <summary>
    /// Submits the resource type.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitResourceTypeResponse> SubmitResourceTypeAsync(RSCredentials RSCredentials, ResourceTypeData data) {
        SubmitResourceTypeRequest inValue = new SubmitResourceTypeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitResourceTypeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteResourceTypeResponse> ResourceSchedulerServiceSoap.DeleteResourceTypeAsync(DeleteResourceTypeRequest request) {
        return base.Channel.DeleteResourceTypeAsync(request);
    }

    /// <summary>
    /// Deletes the resource type.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteResourceTypeResponse> DeleteResourceTypeAsync(RSCredentials RSCredentials, ResourceTypeData data) {
        DeleteResourceTypeRequest inValue = new DeleteResourceTypeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteResourceTypeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetCombinationResponse> ResourceSchedulerServiceSoap.GetCombinationAsync(GetCombinationRequest request) {
        return base.Channel.GetCombinationAsync(request);
    }

    /// <summary>
    /// Gets the combination.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="combinationId">The combination identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetCombinationResponse> GetCombinationAsync(RSCredentials RSCredentials, int combinationId) {
        GetCombinationRequest inValue = new GetCombinationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.combinationId = combinationId;
        return ((ResourceSchedulerServiceSoap)(this)).GetCombinationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitCombinationResponse> ResourceSchedulerServiceSoap.SubmitCombinationAsync(SubmitCombinationRequest request) {
        return base.Channel.SubmitCombinationAsync(request);
    }

    /// <summary>
    /// Submits the combination.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitCombinationResponse> SubmitCombinationAsync(RSCredentials RSCredentials, CombinationData data) {
        SubmitCombinationRequest inValue = new SubmitCombinationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitCombinationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteCombinationResponse> ResourceSchedulerServiceSoap.DeleteCombinationAsync(DeleteCombinationRequest request) {
        return base.Channel.DeleteCombinationAsync(request);
    }

    /// <summary>
    /// Deletes the combination.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteCombinationResponse> DeleteCombinationAsync(RSCredentials RSCredentials, CombinationData data) {
        DeleteCombinationRequest inValue = new DeleteCombinationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteCombinationAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetUserResponse> ResourceSchedulerServiceSoap.GetUserAsync(GetUserRequest request) {
        return base.Channel.GetUserAsync(request);
    }

    /// <summary>
    /// Gets the user.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="userId">The user identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetUserResponse> GetUserAsync(RSCredentials RSCredentials, int userId) {
        GetUserRequest inValue = new GetUserRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.userId = userId;
        return ((ResourceSchedulerServiceSoap)(this)).GetUserAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitUserResponse> ResourceSchedulerServiceSoap.SubmitUserAsync(SubmitUserRequest request) {
        return base.Channel.SubmitUserAsync(request);
    }

    /// <summary>
    /// Submits the user.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitUserResponse> SubmitUserAsync(RSCredentials RSCredentials, UserData data) {
        SubmitUserRequest inValue = new SubmitUserRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitUserAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteUserResponse> ResourceSchedulerServiceSoap.DeleteUserAsync(DeleteUserRequest request) {
        return base.Channel.DeleteUserAsync(request);
    }

    /// <summary>
    /// Deletes the user.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteUserResponse> DeleteUserAsync(RSCredentials RSCredentials, UserData data) {
        DeleteUserRequest inValue = new DeleteUserRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteUserAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AuthenticateByRFIDResponse> ResourceSchedulerServiceSoap.AuthenticateByRFIDAsync(AuthenticateByRFIDRequest request) {
        return base.Channel.AuthenticateByRFIDAsync(request);
    }

    /// <summary>
    /// Authenticates by RFID.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="keycardId">The keycard identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AuthenticateByRFIDResponse> AuthenticateByRFIDAsync(RSCredentials RSCredentials, string keycardId) {
        AuthenticateByRFIDRequest inValue = new AuthenticateByRFIDRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.keycardId = keycardId;
        return ((ResourceSchedulerServiceSoap)(this)).AuthenticateByRFIDAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AuthenticateByAccessCodeResponse> ResourceSchedulerServiceSoap.AuthenticateByAccessCodeAsync(AuthenticateByAccessCodeRequest request) {
        return base.Channel.AuthenticateByAccessCodeAsync(request);
    }

    /// <summary>
    /// Authenticates by access code.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="accessCode">The access code.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AuthenticateByAccessCodeResponse> AuthenticateByAccessCodeAsync(RSCredentials RSCredentials, string accessCode) {
        AuthenticateByAccessCodeRequest inValue = new AuthenticateByAccessCodeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.accessCode = accessCode;
        return ((ResourceSchedulerServiceSoap)(this)).AuthenticateByAccessCodeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AuthenticateByExternalAccessIdResponse> ResourceSchedulerServiceSoap.AuthenticateByExternalAccessIdAsync(AuthenticateByExternalAccessIdRequest request) {
        return base.Channel.AuthenticateByExternalAccessIdAsync(request);
    }

    /// <summary>
    /// Authenticates by external access identifier.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="externalAccessUserId">The external access user identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AuthenticateByExternalAccessIdResponse> AuthenticateByExternalAccessIdAsync(RSCredentials RSCredentials, string externalAccessUserId) {
        AuthenticateByExternalAccessIdRequest inValue = new AuthenticateByExternalAccessIdRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.externalAccessUserId = externalAccessUserId;
        return ((ResourceSchedulerServiceSoap)(this)).AuthenticateByExternalAccessIdAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<AuthenticateByPasswordResponse> ResourceSchedulerServiceSoap.AuthenticateByPasswordAsync(AuthenticateByPasswordRequest request) {
        return base.Channel.AuthenticateByPasswordAsync(request);
    }

    /// <summary>
    /// Authenticates by password.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<AuthenticateByPasswordResponse> AuthenticateByPasswordAsync(RSCredentials RSCredentials) {
        AuthenticateByPasswordRequest inValue = new AuthenticateByPasswordRequest();
        inValue.RSCredentials = RSCredentials;
        return ((ResourceSchedulerServiceSoap)(this)).AuthenticateByPasswordAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetSetupResponse> ResourceSchedulerServiceSoap.GetSetupAsync(GetSetupRequest request) {
        return base.Channel.GetSetupAsync(request);
    }

    /// <summary>
    /// Gets the setup.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="setupId">The setup identifier.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetSetupResponse> GetSetupAsync(RSCredentials RSCredentials, int setupId) {
        GetSetupRequest inValue = new GetSetupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.setupId = setupId;
        return ((ResourceSchedulerServiceSoap)(this)).GetSetupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<SubmitSetupResponse> ResourceSchedulerServiceSoap.SubmitSetupAsync(SubmitSetupRequest request) {
        return base.Channel.SubmitSetupAsync(request);
    }

    /// <summary>
    /// Submits the setup.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<SubmitSetupResponse> SubmitSetupAsync(RSCredentials RSCredentials, SetupData data) {
        SubmitSetupRequest inValue = new SubmitSetupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).SubmitSetupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DeleteSetupResponse> ResourceSchedulerServiceSoap.DeleteSetupAsync(DeleteSetupRequest request) {
        return base.Channel.DeleteSetupAsync(request);
    }

    /// <summary>
    /// Deletes the setup.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="data">The data.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DeleteSetupResponse> DeleteSetupAsync(RSCredentials RSCredentials, SetupData data) {
        DeleteSetupRequest inValue = new DeleteSetupRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.data = data;
        return ((ResourceSchedulerServiceSoap)(this)).DeleteSetupAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetResourceSetupsResponse> ResourceSchedulerServiceSoap.GetResourceSetupsAsync(GetResourceSetupsRequest request) {
        return base.Channel.GetResourceSetupsAsync(request);
    }

    /// <summary>
    /// Gets the resource setups.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="onlyInUse">if set to <c>true</c> [only in use].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetResourceSetupsResponse> GetResourceSetupsAsync(RSCredentials RSCredentials, bool onlyInUse) {
        GetResourceSetupsRequest inValue = new GetResourceSetupsRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.onlyInUse = onlyInUse;
        return ((ResourceSchedulerServiceSoap)(this)).GetResourceSetupsAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<DetermineStartUpKioskNodeResponse> ResourceSchedulerServiceSoap.DetermineStartUpKioskNodeAsync(DetermineStartUpKioskNodeRequest request) {
        return base.Channel.DetermineStartUpKioskNodeAsync(request);
    }

    /// <summary>
    /// Determines the start up kiosk node.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="nodeId">The node identifier.</param>
    /// <param name="userLocId">The user loc identifier.</param>
    /// <param name="userDepartment">The user department.</param>
    /// <param name="start">The start.</param>
    /// <param name="end">The end.</param>
    /// <param name="startTime">The start time.</param>
    /// <param name="duration">The duration.</param>
    /// <param name="hotelingOnly">if set to <c>true</c> [hoteling only].</param>
    /// <param name="timeZoneId">The time zone identifier.</param>
    /// <param name="timeZoneCode">The time zone code.</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<DetermineStartUpKioskNodeResponse> DetermineStartUpKioskNodeAsync(RSCredentials RSCredentials, int nodeId, int userLocId, string userDepartment, string start, string end, string startTime, long duration, bool hotelingOnly, string timeZoneId, string timeZoneCode) {
        DetermineStartUpKioskNodeRequest inValue = new DetermineStartUpKioskNodeRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.nodeId = nodeId;
        inValue.userLocId = userLocId;
        inValue.userDepartment = userDepartment;
        inValue.start = start;
        inValue.end = end;
        inValue.startTime = startTime;
        inValue.duration = duration;
        inValue.hotelingOnly = hotelingOnly;
        inValue.timeZoneId = timeZoneId;
        inValue.timeZoneCode = timeZoneCode;
        return ((ResourceSchedulerServiceSoap)(this)).DetermineStartUpKioskNodeAsync(inValue);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    Task<GetKioskNodesByLocationResponse> ResourceSchedulerServiceSoap.GetKioskNodesByLocationAsync(GetKioskNodesByLocationRequest request) {
        return base.Channel.GetKioskNodesByLocationAsync(request);
    }

    /// <summary>
    /// Gets the kiosk nodes by location.
    /// </summary>
    /// <param name="RSCredentials">The R s credentials.</param>
    /// <param name="locationId">The location identifier.</param>
    /// <param name="indent">if set to <c>true</c> [indent].</param>
    /// <returns>An asynchronous result that may be waited upon for completion.</returns>
    public System.Threading.Tasks.Task<GetKioskNodesByLocationResponse> GetKioskNodesByLocationAsync(RSCredentials RSCredentials, int locationId, bool indent) {
        GetKioskNodesByLocationRequest inValue = new GetKioskNodesByLocationRequest();
        inValue.RSCredentials = RSCredentials;
        inValue.locationId = locationId;
        inValue.indent = indent;
        return ((ResourceSchedulerServiceSoap)(this)).GetKioskNodesByLocationAsync(inValue);
    }

    public virtual System.Threading.Tasks.Task OpenAsync() {
        return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
    }

    public virtual System.Threading.Tasks.Task CloseAsync() {
        return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
    }

    private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
        if ((endpointConfiguration == EndpointConfiguration.ResourceSchedulerServiceSoap)) {
            System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
            result.MaxBufferSize = int.MaxValue;
            result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            result.MaxReceivedMessageSize = 2147483647;
            result.AllowCookies = true;
            result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
            return result;
        }
        if ((endpointConfiguration == EndpointConfiguration.ResourceSchedulerServiceSoap12)) {
            System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
            System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
            textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
            result.Elements.Add(textBindingElement);
            System.ServiceModel.Channels.HttpsTransportBindingElement httpsBindingElement = new System.ServiceModel.Channels.HttpsTransportBindingElement();
            httpsBindingElement.AllowCookies = true;
            httpsBindingElement.MaxBufferSize = int.MaxValue;
            httpsBindingElement.MaxReceivedMessageSize = 2147483647;
            result.Elements.Add(httpsBindingElement);
            return result;
        }
        throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
    }

    private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
        if ((endpointConfiguration == EndpointConfiguration.ResourceSchedulerServiceSoap)) {
            return new System.ServiceModel.EndpointAddress("https://rsapi.resourcescheduler.net/resourcescheduler.WebService/ResourceSchedulerService.asmx");
        }
        if ((endpointConfiguration == EndpointConfiguration.ResourceSchedulerServiceSoap12)) {
            return new System.ServiceModel.EndpointAddress("https://rsapi.resourcescheduler.net/resourcescheduler.WebService/ResourceSchedulerService.asmx");
        }
        throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
    }

    public enum EndpointConfiguration {

        ResourceSchedulerServiceSoap,

        ResourceSchedulerServiceSoap12,
    }
}
