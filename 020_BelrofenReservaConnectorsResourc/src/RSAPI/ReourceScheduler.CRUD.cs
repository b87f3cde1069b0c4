using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlIncludeAttribute(typeof(ReservationsForSyncRequest)), XmlIncludeAttribute(typeof(ReservationsByAttendeeRequest)), XmlIncludeAttribute(typeof(ReservationsByGroupRequest)), XmlIncludeAttribute(typeof(ReservationsByLocationRequest)), XmlIncludeAttribute(typeof(ReservationsByResourceRequest)), XmlIncludeAttribute(typeof(ReservationsByDescriptionRequest)), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsRequest
{
    private int reservationIdField;

    private string timeZoneIdField;

    private string startField;

    private string endField;

    [XmlElementAttribute(Order=0)]
    public int ReservationId
    {
        get
        {
            return this.reservationIdField;
        }
        set
        {
            this.reservationIdField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string TimeZoneId
    {
        get
        {
            return this.timeZoneIdField;
        }
        set
        {
            this.timeZoneIdField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string Start
    {
        get
        {
            return this.startField;
        }
        set
        {
            this.startField = value;
        }
    }
    
    [XmlElementAttribute(Order=3)]
    public string End
    {
        get
        {
            return this.endField;
        }
        set
        {
            this.endField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsForSyncRequest : ReservationsRequest
{
    
    private bool includeDeletedField;
    
    private bool isVTCField;
    
    private string externalSystemRefField;
    
    [XmlElementAttribute(Order=0)]
    public bool IncludeDeleted
    {
        get
        {
            return this.includeDeletedField;
        }
        set
        {
            this.includeDeletedField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public bool IsVTC
    {
        get
        {
            return this.isVTCField;
        }
        set
        {
            this.isVTCField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string ExternalSystemRef
    {
        get
        {
            return this.externalSystemRefField;
        }
        set
        {
            this.externalSystemRefField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsByAttendeeRequest : ReservationsRequest
{
    
    private int attendeeIdField;
    
    [XmlElementAttribute(Order=0)]
    public int AttendeeId
    {
        get
        {
            return this.attendeeIdField;
        }
        set
        {
            this.attendeeIdField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsByGroupRequest : ReservationsRequest
{
    
    private int groupIdField;
    
    private int resourceTypeIdField;
    
    [XmlElementAttribute(Order=0)]
    public int GroupId
    {
        get
        {
            return this.groupIdField;
        }
        set
        {
            this.groupIdField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public int ResourceTypeId
    {
        get
        {
            return this.resourceTypeIdField;
        }
        set
        {
            this.resourceTypeIdField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsByLocationRequest : ReservationsRequest
{
    
    private int locationIdField;
    
    private int resourceTypeIdField;
    
    [XmlElementAttribute(Order=0)]
    public int LocationId
    {
        get
        {
            return this.locationIdField;
        }
        set
        {
            this.locationIdField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public int ResourceTypeId
    {
        get
        {
            return this.resourceTypeIdField;
        }
        set
        {
            this.resourceTypeIdField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsByResourceRequest : ReservationsRequest
{
    
    private int resourceIdField;
    
    private System.Nullable<bool> isComboField;
    
    [XmlElementAttribute(Order=0)]
    public int ResourceId
    {
        get
        {
            return this.resourceIdField;
        }
        set
        {
            this.resourceIdField = value;
        }
    }
    
    [XmlElementAttribute(IsNullable=true, Order=1)]
    public System.Nullable<bool> IsCombo
    {
        get
        {
            return this.isComboField;
        }
        set
        {
            this.isComboField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationsByDescriptionRequest : ReservationsRequest
{
    
    private string descriptionField;
    
    [XmlElementAttribute(Order=0)]
    public string Description
    {
        get
        {
            return this.descriptionField;
        }
        set
        {
            this.descriptionField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class AddressBookContactRequest
{
    
    private int userIdField;
    
    private string nameField;
    
    private string emailAddressField;
    
    private string companyField;
    
    private System.Nullable<bool> includeGlobalContactsField;
    
    private System.Nullable<bool> includeGlobalEditContactsField;
    
    private System.Nullable<bool> includeVisitorsField;
    
    [XmlElementAttribute(Order=0)]
    public int UserId
    {
        get
        {
            return this.userIdField;
        }
        set
        {
            this.userIdField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string Name
    {
        get
        {
            return this.nameField;
        }
        set
        {
            this.nameField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string EmailAddress
    {
        get
        {
            return this.emailAddressField;
        }
        set
        {
            this.emailAddressField = value;
        }
    }
    
    [XmlElementAttribute(Order=3)]
    public string Company
    {
        get
        {
            return this.companyField;
        }
        set
        {
            this.companyField = value;
        }
    }
    
    [XmlElementAttribute(IsNullable=true, Order=4)]
    public System.Nullable<bool> IncludeGlobalContacts
    {
        get
        {
            return this.includeGlobalContactsField;
        }
        set
        {
            this.includeGlobalContactsField = value;
        }
    }
    
    [XmlElementAttribute(IsNullable=true, Order=5)]
    public System.Nullable<bool> IncludeGlobalEditContacts
    {
        get
        {
            return this.includeGlobalEditContactsField;
        }
        set
        {
            this.includeGlobalEditContactsField = value;
        }
    }
    
    [XmlElementAttribute(IsNullable=true, Order=6)]
    public System.Nullable<bool> IncludeVisitors
    {
        get
        {
            return this.includeVisitorsField;
        }
        set
        {
            this.includeVisitorsField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationUdfSetEntryValueData
{
    
    private int idField;
    
    private string valueField;
    
    [XmlElementAttribute(Order=0)]
    public int Id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string Value
    {
        get
        {
            return this.valueField;
        }
        set
        {
            this.valueField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationUdfSetEntryData
{
    
    private int idField;
    
    private bool deleteEntryField;
    
    private ReservationUdfSetEntryValueData[] itemValuesField;
    
    [XmlElementAttribute(Order=0)]
    public int Id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public bool DeleteEntry
    {
        get
        {
            return this.deleteEntryField;
        }
        set
        {
            this.deleteEntryField = value;
        }
    }
    
    [XmlArrayAttribute(Order=2)]
    public ReservationUdfSetEntryValueData[] ItemValues
    {
        get
        {
            return this.itemValuesField;
        }
        set
        {
            this.itemValuesField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ReservationRequest
{
    
    private int reservationIdField;
    
    [XmlElementAttribute(Order=0)]
    public int ReservationId
    {
        get
        {
            return this.reservationIdField;
        }
        set
        {
            this.reservationIdField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class ScheduleDisplay
{
    
    private string startField;
    
    private long durationField;
    
    private string timeZoneIdField;
    
    [XmlElementAttribute(Order=0)]
    public string Start
    {
        get
        {
            return this.startField;
        }
        set
        {
            this.startField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public long Duration
    {
        get
        {
            return this.durationField;
        }
        set
        {
            this.durationField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string TimeZoneId
    {
        get
        {
            return this.timeZoneIdField;
        }
        set
        {
            this.timeZoneIdField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlIncludeAttribute(typeof(KioskStartUpNodeData)), XmlIncludeAttribute(typeof(SetupData)), XmlIncludeAttribute(typeof(UserAuthenticatedData)), XmlIncludeAttribute(typeof(UserAdminData)), XmlIncludeAttribute(typeof(UserData)), XmlIncludeAttribute(typeof(CombinationData)), XmlIncludeAttribute(typeof(ResourceTypeData)), XmlIncludeAttribute(typeof(ResourceTimeFenceData)), XmlIncludeAttribute(typeof(ResourceData)), XmlIncludeAttribute(typeof(ScheduleRecurrenceData)), XmlIncludeAttribute(typeof(ReservationRecurrenceData)), XmlIncludeAttribute(typeof(ConfigurationSettingData)), XmlIncludeAttribute(typeof(AssemblyInformationData)), XmlIncludeAttribute(typeof(MessageEventData)), XmlIncludeAttribute(typeof(ResourceTreeData)), XmlIncludeAttribute(typeof(GroupData)), XmlIncludeAttribute(typeof(LocationTimeFenceData)), XmlIncludeAttribute(typeof(LocationData)), XmlIncludeAttribute(typeof(RegionData)), XmlIncludeAttribute(typeof(ReservationEventData)), XmlIncludeAttribute(typeof(UdfAdminData)), XmlIncludeAttribute(typeof(ResourceCharacteristicTemplateData)), XmlIncludeAttribute(typeof(AddressBookContactData)), XmlIncludeAttribute(typeof(RSTimeZoneData)), XmlIncludeAttribute(typeof(ResourceSetupSummaryData)), XmlIncludeAttribute(typeof(UserSecurityData)), XmlIncludeAttribute(typeof(CombinationResourceData)), XmlIncludeAttribute(typeof(CombinationDetailData)), XmlIncludeAttribute(typeof(CombinationDetailResourceData)), XmlIncludeAttribute(typeof(ResourceUdfCharacteristicData)), XmlIncludeAttribute(typeof(ResourceUdfPromptData)), XmlIncludeAttribute(typeof(ResourceTreeLocationData)), XmlIncludeAttribute(typeof(ResourceTreeRegionData)), XmlIncludeAttribute(typeof(ExternalCrossReferenceData)), XmlIncludeAttribute(typeof(GroupUdfData)), XmlIncludeAttribute(typeof(GroupSummaryData)), XmlIncludeAttribute(typeof(RegionSummaryData)), XmlIncludeAttribute(typeof(RegionWithLocationsSummaryData)), XmlIncludeAttribute(typeof(LocationSummaryData)), XmlIncludeAttribute(typeof(EventTypeData)), XmlIncludeAttribute(typeof(AttendeeData)), XmlIncludeAttribute(typeof(ResourceTypeSummaryData)), XmlIncludeAttribute(typeof(ResourceSummaryData)), XmlIncludeAttribute(typeof(ReservationSummaryData)), XmlIncludeAttribute(typeof(ReservationResourceWithExternalData)), XmlIncludeAttribute(typeof(ImageObjectData)), XmlIncludeAttribute(typeof(UdfTypeData)), XmlIncludeAttribute(typeof(ResourceCharacteristicTemplateUdfData)), XmlIncludeAttribute(typeof(AddressBookContactSummaryData)), XmlIncludeAttribute(typeof(ReservationExternalSystemPropertyData)), XmlIncludeAttribute(typeof(ReservationExternalSystemData)), XmlIncludeAttribute(typeof(UdfData)), XmlIncludeAttribute(typeof(ReservationUdfSetData)), XmlIncludeAttribute(typeof(ReservationResourceUdfData)), XmlIncludeAttribute(typeof(ScheduleData)), XmlIncludeAttribute(typeof(ReservationAttendeeData)), XmlIncludeAttribute(typeof(ResourceSetupData)), XmlIncludeAttribute(typeof(ReservationResourceData)), XmlIncludeAttribute(typeof(ReservationBaseData)), XmlIncludeAttribute(typeof(ReservationData)), XmlIncludeAttribute(typeof(KioskHotspotSummaryData)), XmlIncludeAttribute(typeof(KioskNodeSummaryData)), XmlIncludeAttribute(typeof(KioskNodeHighLevelSummaryData)), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public abstract class BaseData
{
    
    private bool isValidField;
    
    private BrokenRuleData[] brokenBusinessRulesField;
    
    private BrokenRuleData[] allChildBrokenBusinessRulesField;
    
    [XmlElementAttribute(Order=0)]
    public bool IsValid
    {
        get
        {
            return this.isValidField;
        }
        set
        {
            this.isValidField = value;
        }
    }
    
    [XmlArrayAttribute(Order=1)]
    public BrokenRuleData[] BrokenBusinessRules
    {
        get
        {
            return this.brokenBusinessRulesField;
        }
        set
        {
            this.brokenBusinessRulesField = value;
        }
    }
    
    [XmlArrayAttribute(Order=2)]
    public BrokenRuleData[] AllChildBrokenBusinessRules
    {
        get
        {
            return this.allChildBrokenBusinessRulesField;
        }
        set
        {
            this.allChildBrokenBusinessRulesField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class KioskStartUpNodeData : BaseData
{
    
    private int nodeIdField;
    
    private bool restrictBreadcrumbTrailField;
    
    private bool isHomeNodeField;
    
    [XmlElementAttribute(Order=0)]
    public int NodeId
    {
        get
        {
            return this.nodeIdField;
        }
        set
        {
            this.nodeIdField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public bool RestrictBreadcrumbTrail
    {
        get
        {
            return this.restrictBreadcrumbTrailField;
        }
        set
        {
            this.restrictBreadcrumbTrailField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public bool IsHomeNode
    {
        get
        {
            return this.isHomeNodeField;
        }
        set
        {
            this.isHomeNodeField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class SetupData : BaseData
{
    
    private int idField;
    
    private string descriptionField;
    
    private string imageField;
    
    [XmlElementAttribute(Order=0)]
    public int Id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string Description
    {
        get
        {
            return this.descriptionField;
        }
        set
        {
            this.descriptionField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string Image
    {
        get
        {
            return this.imageField;
        }
        set
        {
            this.imageField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class UserAuthenticatedData : BaseData
{
    
    private int idField;
    
    private string emailAddressField;
    
    private string fullNameField;
    
    private string logonAliasField;
    
    private bool useLogonAliasField;
    
    private bool isValidatedField;
    
    [XmlElementAttribute(Order=0)]
    public int Id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string EmailAddress
    {
        get
        {
            return this.emailAddressField;
        }
        set
        {
            this.emailAddressField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string FullName
    {
        get
        {
            return this.fullNameField;
        }
        set
        {
            this.fullNameField = value;
        }
    }
    
    [XmlElementAttribute(Order=3)]
    public string LogonAlias
    {
        get
        {
            return this.logonAliasField;
        }
        set
        {
            this.logonAliasField = value;
        }
    }
    
    [XmlElementAttribute(Order=4)]
    public bool UseLogonAlias
    {
        get
        {
            return this.useLogonAliasField;
        }
        set
        {
            this.useLogonAliasField = value;
        }
    }
    
    [XmlElementAttribute(Order=5)]
    public bool IsValidated
    {
        get
        {
            return this.isValidatedField;
        }
        set
        {
            this.isValidatedField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class UserAdminData : BaseData
{
    
    private int idField;
    
    private string userLdapField;
    
    private bool canAccessReportsField;
    
    private bool isLimitedByTimeFenceField;
    
    private bool isLimitedByHotelingTimeFenceField;
    
    private bool canManageEventsField;
    
    private bool allowBrowserSchedulingField;
    
    private bool allowOutlookSchedulingField;
    
    private int showSingleResourceIdField;
    
    private UserSecurityData[] securityGroupsField;
    
    [XmlElementAttribute(Order=0)]
    public int Id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string UserLdap
    {
        get
        {
            return this.userLdapField;
        }
        set
        {
            this.userLdapField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public bool CanAccessReports
    {
        get
        {
            return this.canAccessReportsField;
        }
        set
        {
            this.canAccessReportsField = value;
        }
    }
    
    [XmlElementAttribute(Order=3)]
    public bool IsLimitedByTimeFence
    {
        get
        {
            return this.isLimitedByTimeFenceField;
        }
        set
        {
            this.isLimitedByTimeFenceField = value;
        }
    }
    
    [XmlElementAttribute(Order=4)]
    public bool IsLimitedByHotelingTimeFence
    {
        get
        {
            return this.isLimitedByHotelingTimeFenceField;
        }
        set
        {
            this.isLimitedByHotelingTimeFenceField = value;
        }
    }
    
    [XmlElementAttribute(Order=5)]
    public bool CanManageEvents
    {
        get
        {
            return this.canManageEventsField;
        }
        set
        {
            this.canManageEventsField = value;
        }
    }
    
    [XmlElementAttribute(Order=6)]
    public bool AllowBrowserScheduling
    {
        get
        {
            return this.allowBrowserSchedulingField;
        }
        set
        {
            this.allowBrowserSchedulingField = value;
        }
    }
    
    [XmlElementAttribute(Order=7)]
    public bool AllowOutlookScheduling
    {
        get
        {
            return this.allowOutlookSchedulingField;
        }
        set
        {
            this.allowOutlookSchedulingField = value;
        }
    }
    
    [XmlElementAttribute(Order=8)]
    public int ShowSingleResourceId
    {
        get
        {
            return this.showSingleResourceIdField;
        }
        set
        {
            this.showSingleResourceIdField = value;
        }
    }
    
    [XmlArrayAttribute(Order=9)]
    public UserSecurityData[] SecurityGroups
    {
        get
        {
            return this.securityGroupsField;
        }
        set
        {
            this.securityGroupsField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class UserSecurityData : BaseData
{
    
    private int idField;
    
    private string descriptionField;
    
    [XmlElementAttribute(Order=0)]
    public int Id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string Description
    {
        get
        {
            return this.descriptionField;
        }
        set
        {
            this.descriptionField = value;
        }
    }
}

[GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2"), DebuggerStepThroughAttribute(), XmlTypeAttribute(Namespace="http://PeopleCube.ResourceScheduler.WebService/2007/05")]
public class BrokenRuleData
{
    
    private string propertyField;
    
    private string descriptionField;
    
    private string ruleNameField;
    
    private string ruleSeverityField;
    
    [XmlElementAttribute(Order=0)]
    public string Property
    {
        get
        {
            return this.propertyField;
        }
        set
        {
            this.propertyField = value;
        }
    }
    
    [XmlElementAttribute(Order=1)]
    public string Description
    {
        get
        {
            return this.descriptionField;
        }
        set
        {
            this.descriptionField = value;
        }
    }
    
    [XmlElementAttribute(Order=2)]
    public string RuleName
    {
        get
        {
            return this.ruleNameField;
        }
        set
        {
            this.ruleNameField = value;
        }
    }
    
    [XmlElementAttribute(Order=3)]
    public string RuleSeverity
    {
        get
        {
            return this.ruleSeverityField;
        }
        set
        {
            this.ruleSeverityField = value;
        }
    }
}
