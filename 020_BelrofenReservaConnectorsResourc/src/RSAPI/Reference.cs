namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ServiceModel;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEventTypes", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetEventTypesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public EventTypeByDescriptionRequest request;
        
        public GetEventTypesRequest() {
        }
        
        public GetEventTypesRequest(RSCredentials RSCredentials, EventTypeByDescriptionRequest request) {
            this.RSCredentials = RSCredentials;
            this.request = request;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEventTypesResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetEventTypesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public EventTypeData[] GetEventTypesResult;
        
        public GetEventTypesResponse() {
        }
        
        public GetEventTypesResponse(EventTypeData[] GetEventTypesResult) {
            this.GetEventTypesResult = GetEventTypesResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAllRegionsAndLocations", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetAllRegionsAndLocationsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public bool onlyLocationsWithKioskMaps;
        
        public GetAllRegionsAndLocationsRequest() {
        }
        
        public GetAllRegionsAndLocationsRequest(RSCredentials RSCredentials, bool onlyLocationsWithKioskMaps) {
            this.RSCredentials = RSCredentials;
            this.onlyLocationsWithKioskMaps = onlyLocationsWithKioskMaps;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAllRegionsAndLocationsResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetAllRegionsAndLocationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionWithLocationsSummaryData[] GetAllRegionsAndLocationsResult;
        
        public GetAllRegionsAndLocationsResponse() {
        }
        
        public GetAllRegionsAndLocationsResponse(RegionWithLocationsSummaryData[] GetAllRegionsAndLocationsResult) {
            this.GetAllRegionsAndLocationsResult = GetAllRegionsAndLocationsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRegions", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetRegionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionsByDescriptionRequest request;
        
        public GetRegionsRequest() {
        }
        
        public GetRegionsRequest(RSCredentials RSCredentials, RegionsByDescriptionRequest request) {
            this.RSCredentials = RSCredentials;
            this.request = request;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRegionsResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetRegionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionSummaryData[] GetRegionsResult;
        
        public GetRegionsResponse() {
        }
        
        public GetRegionsResponse(RegionSummaryData[] GetRegionsResult) {
            this.GetRegionsResult = GetRegionsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRegion", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetRegionRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public int regionId;
        
        public GetRegionRequest() {
        }
        
        public GetRegionRequest(RSCredentials RSCredentials, int regionId) {
            this.RSCredentials = RSCredentials;
            this.regionId = regionId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRegionResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetRegionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionData GetRegionResult;
        
        public GetRegionResponse() {
        }
        
        public GetRegionResponse(RegionData GetRegionResult) {
            this.GetRegionResult = GetRegionResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitRegion", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class SubmitRegionRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionData data;
        
        public SubmitRegionRequest() {
        }
        
        public SubmitRegionRequest(RSCredentials RSCredentials, RegionData data) {
            this.RSCredentials = RSCredentials;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitRegionResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class SubmitRegionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionData SubmitRegionResult;
        
        public SubmitRegionResponse() {
        }
        
        public SubmitRegionResponse(RegionData SubmitRegionResult) {
            this.SubmitRegionResult = SubmitRegionResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteRegion", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class DeleteRegionRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionData data;
        
        public DeleteRegionRequest() {
        }
        
        public DeleteRegionRequest(RSCredentials RSCredentials, RegionData data) {
            this.RSCredentials = RSCredentials;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteRegionResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class DeleteRegionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public RegionData DeleteRegionResult;
        
        public DeleteRegionResponse() {
        }
        
        public DeleteRegionResponse(RegionData DeleteRegionResult) {
            this.DeleteRegionResult = DeleteRegionResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLocations", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetLocationsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationsByRegionRequest request;
        
        public GetLocationsRequest() {
        }
        
        public GetLocationsRequest(RSCredentials RSCredentials, LocationsByRegionRequest request) {
            this.RSCredentials = RSCredentials;
            this.request = request;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLocationsResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetLocationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationSummaryData[] GetLocationsResult;
        
        public GetLocationsResponse() {
        }
        
        public GetLocationsResponse(LocationSummaryData[] GetLocationsResult) {
            this.GetLocationsResult = GetLocationsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLocation", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetLocationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public int locationId;
        
        public GetLocationRequest() {
        }
        
        public GetLocationRequest(RSCredentials RSCredentials, int locationId) {
            this.RSCredentials = RSCredentials;
            this.locationId = locationId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLocationResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetLocationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationData GetLocationResult;
        
        public GetLocationResponse() {
        }
        
        public GetLocationResponse(LocationData GetLocationResult) {
            this.GetLocationResult = GetLocationResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitLocation", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class SubmitLocationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationData data;
        
        public SubmitLocationRequest() {
        }
        
        public SubmitLocationRequest(RSCredentials RSCredentials, LocationData data) {
            this.RSCredentials = RSCredentials;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitLocationResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class SubmitLocationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationData SubmitLocationResult;
        
        public SubmitLocationResponse() {
        }
        
        public SubmitLocationResponse(LocationData SubmitLocationResult) {
            this.SubmitLocationResult = SubmitLocationResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteLocation", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class DeleteLocationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationData data;
        
        public DeleteLocationRequest() {
        }
        
        public DeleteLocationRequest(RSCredentials RSCredentials, LocationData data) {
            this.RSCredentials = RSCredentials;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteLocationResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class DeleteLocationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public LocationData DeleteLocationResult;
        
        public DeleteLocationResponse() {
        }
        
        public DeleteLocationResponse(LocationData DeleteLocationResult) {
            this.DeleteLocationResult = DeleteLocationResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGroups", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetGroupsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupsByLocationRequest request;
        
        public GetGroupsRequest() {
        }
        
        public GetGroupsRequest(RSCredentials RSCredentials, GroupsByLocationRequest request) {
            this.RSCredentials = RSCredentials;
            this.request = request;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGroupsResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetGroupsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupSummaryData[] GetGroupsResult;
        
        public GetGroupsResponse() {
        }
        
        public GetGroupsResponse(GroupSummaryData[] GetGroupsResult) {
            this.GetGroupsResult = GetGroupsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGroup", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetGroupRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public int groupId;
        
        public GetGroupRequest() {
        }
        
        public GetGroupRequest(RSCredentials RSCredentials, int groupId) {
            this.RSCredentials = RSCredentials;
            this.groupId = groupId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGroupResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetGroupResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupData GetGroupResult;
        
        public GetGroupResponse() {
        }
        
        public GetGroupResponse(GroupData GetGroupResult) {
            this.GetGroupResult = GetGroupResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitGroup", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class SubmitGroupRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupData data;
        
        public SubmitGroupRequest() {
        }
        
        public SubmitGroupRequest(RSCredentials RSCredentials, GroupData data) {
            this.RSCredentials = RSCredentials;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitGroupResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class SubmitGroupResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupData SubmitGroupResult;
        
        public SubmitGroupResponse() {
        }
        
        public SubmitGroupResponse(GroupData SubmitGroupResult) {
            this.SubmitGroupResult = SubmitGroupResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteGroup", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class DeleteGroupRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupData data;
        
        public DeleteGroupRequest() {
        }
        
        public DeleteGroupRequest(RSCredentials RSCredentials, GroupData data) {
            this.RSCredentials = RSCredentials;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteGroupResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class DeleteGroupResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public GroupData DeleteGroupResult;
        
        public DeleteGroupResponse() {
        }
        
        public DeleteGroupResponse(GroupData DeleteGroupResult) {
            this.DeleteGroupResult = DeleteGroupResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetExternalCrossReference", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetExternalCrossReferenceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
        public RSCredentials RSCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public string externalSystemReference;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=1)]
        public string externalSystemId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=2)]
        public string resourceSchedulerEntityType;
        
        public GetExternalCrossReferenceRequest() {
        }
        
        public GetExternalCrossReferenceRequest(RSCredentials RSCredentials, string externalSystemReference, string externalSystemId, string resourceSchedulerEntityType) {
            this.RSCredentials = RSCredentials;
            this.externalSystemReference = externalSystemReference;
            this.externalSystemId = externalSystemId;
            this.resourceSchedulerEntityType = resourceSchedulerEntityType;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetExternalCrossReferenceResponse", WrapperNamespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped=true)]
    public partial class GetExternalCrossReferenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05", Order=0)]
        public ExternalCrossReferenceData GetExternalCrossReferenceResult;
        
        public GetExternalCrossReferenceResponse() {
        }
        
        public GetExternalCrossReferenceResponse(ExternalCrossReferenceData GetExternalCrossReferenceResult) {
            this.GetExternalCrossReferenceResult = GetExternalCrossReferenceResult;
        }
    }
}
