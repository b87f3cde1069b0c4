using Belrofen.Model;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Belrofen.Common;
using Belrofen.Common.Connections;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Semver;

namespace Belrofen.Reserva.Common
{
    // Declared inside the namespace so that it wins over the namespace Belrofen.Reserva.RoomFacilities.
    using RoomFacilities = Belrofen.Reserva.Model.RoomFacilities;

    /// <summary>
    /// Filter events by current and future or current and historical
    /// </summary>
    public enum EventFilter
    {
        /// <summary>
        /// No filtering by end time.
        /// </summary>
        None,
        NotEnded,
        Ended,
        /// <summary>
        /// A store with no branch for this value applies no filter by end time.
        /// </summary>
        LastOccurrenceOrCurrentMeetings
    }

    /// <summary>
    /// Loads connector descriptors and builds connectors from a stored connection.
    /// </summary>
    public interface IConnectorFactory
    {
        /// <summary>
        /// A null path leaves the choice of location to the implementation.
        /// </summary>
        void LoadDescriptors(string connectorPath = null);
        IEnumerable<ConnectorDescriptor> GetAllDescriptors();
        ConnectorDescriptor GetDescriptor(Guid id);
        bool IsConnectorLicensed(Guid id);
        Task<IConnector> CreateConnector(ConnectionBase connection, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore, string appDataPath,
            string logPath, CancellationToken token);
    }

    /// <summary>
    /// Provides access to events for a number of resources.  Data can be written as well as read.
    /// </summary>
    public interface IEventDataStore : IDisposable
    {
        
        /// <summary>
        /// Returns a string identifying the stored event.
        /// </summary>
        string Upsert(EventDetail eventToAdd);

        /// <summary>
        /// Applies the update action to the stored event with this uid.
        /// </summary>
        void UpdateEvent(string eventUid, Action<EventDetail> update);

        /// <summary>
        /// Replace all resource events with new events.  Doesn't notify.
        /// </summary>
        /// <param name="resourceIds">List of resources to be updated</param>
        /// <param name="eventsToAdd">Events to be added </param>
        /// <returns>Changes</returns>
        EventChangeLists ReplaceEvents(IEnumerable<string> resourceIds, IEnumerable<EventDetail> eventsToAdd);

        /// <summary>
        /// Merge events and remove events to be deleted based on the merge operation.  Notifies changes.
        /// </summary>
        /// <param name="resourceUid">Resource</param>
        /// <param name="events">Events to merge with </param>
        /// <param name="merge">Specifies how to merge events.  Return null to delete event</param>
        /// <returns>Changes</returns>
        EventChangeLists MergeEvents(string resourceUid, IEnumerable<EventDetail> events,
            Action<EventDetail, EventDetail> merge);

        /// <summary>
        /// Null start or end leaves that side of the time range open.
        /// </summary>
        IEnumerable<EventDetail> GetEvents(string resourceUid, DateTime? start = null, DateTime? end = null,
            EventFilter eventFilter = EventFilter.None);

        /// <summary>
        /// A null resource list is not narrowed by resource here; the other parameters behave as in
        /// the single-resource overload.
        /// </summary>
        IEnumerable<EventDetail> GetEvents(IEnumerable<string> resourceIds = null, DateTime? start = null,
            DateTime? end = null, EventFilter eventFilter = EventFilter.None);

        EventDetail Get(string uid);

        void DeleteEvent(string uid);

        /// <summary>
        /// Time of the most recent change to the store, for callers checking staleness.
        /// </summary>
        DateTime LastUpdate { get; }

        /// <summary>
        /// Nullable so a caller can tell "unknown" apart from "no current event".
        /// </summary>
        bool? HasCurrentEvent(string resourceUid);

        void DeleteEventsForResource(string resourceUid);

        /// <summary>
        /// Given the resource uids that are still valid.
        /// </summary>
        void CheckData(IList<string> validResourceUids);

        ResourceSyncState GetResourceSyncState(string resourceId);
        IEnumerable<ResourceSyncState> GetResourceSyncState(IEnumerable<string> resourceIds = null);
        void SetEventSyncErrorState(IEnumerable<string> resourceIds, string error);
        /// <summary>
        /// Old and new state lists may contain null entries. A null sync time leaves the timestamp
        /// to the implementation.
        /// </summary>
        EventChangeLists SetEventSyncState(string resourceId, IEnumerable<EventDetail?> oldState, IEnumerable<EventDetail?> newState, DateTime? syncTime = null);

        /// <summary>
        /// Import all events as-is
        /// </summary>
        /// <param name="events"></param>
        void ImportEvents(IEnumerable<EventDetail> events);

    }

    /// <summary>
    /// Allows callers to register for the following types of event notifications.
    /// 1. New events
    /// 2. Changed events (including number of attendees)
    /// 3. Deleted events
    /// </summary>
    public interface IEventNotification
    {
        /// <summary>
        /// New events registration
        /// </summary>
        event EventHandler<EventDetailsArgs> NewEvents;

        /// <summary>
        /// Deleted event registration
        /// </summary>
        event EventHandler<EventDetailsArgs> DeletedEvents;

        /// <summary>
        /// Changed events registration
        /// </summary>
        event EventHandler<EventDetailsArgs> ChangedEvents;
    }

    /// <summary>
    /// Booking actions sent to a connector. Each takes a cancellation token that defaults to none.
    /// </summary>
    public interface IRoomApi
    {
        Task<CreateBookingResponse> CreateBooking(Resource resource, CreateBookingRequest request,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// cancelIfConfirmed lets the caller say whether an already confirmed booking may also be
        /// cancelled.
        /// </summary>
        Task<ConnectorActionResponse> CancelBooking(CancelBookingRequest request,
            bool cancelIfConfirmed,
            CancellationToken cancellationToken = default);

        Task<ConnectorActionResponse> ConfirmBooking(ConfirmBookingRequest request,
            CancellationToken cancellationToken = default);

        Task<ConnectorActionResponse> ExtendBooking(ExtendBookingRequest request,
            CancellationToken cancellationToken = default);

        Task<ConnectorActionResponse> EndBooking(EndBookingRequest request,
            CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Provides management functions to the rooms facilities and groups.
    /// </summary>
    public interface IRoomFacilitiesDataStore : IDisposable
    {
        /// <summary>
        /// A null list is the default when no connection ids are passed.
        /// </summary>
        void CheckData(IEnumerable<string> validConnectionIds = null);

        RoomFacilities.Room AddRoom(RoomFacilities.Room room);

        void AddRooms(IEnumerable<RoomFacilities.Room> rooms);

        /// <summary>
        /// Serial operation to add groups
        /// </summary>
        /// <param name="groups"></param>
        void AddGroups(IEnumerable<RoomFacilities.Group> groups);

        RoomFacilities.Group AddGroup(RoomFacilities.Group group);

        Tag AddTag(Tag tag);

        RoomFacilities.RoomFacility AddFacility(RoomFacilities.RoomFacility roomFacility);

        RoomFacilities.AssetIssue AddIssue(RoomFacilities.AssetIssue issue);

        MediaProfile AddProfile(MediaProfile profile);

        Media AddMedia(Media media);
        ThemeSettings AddThemeSettings(ThemeSettings settings);

        RoomFacilities.RoomFacility UpdateFacility(RoomFacilities.RoomFacility roomFacility);

        RoomFacilities.AssetIssue UpdateIssue(RoomFacilities.AssetIssue issueToUpdate);

        void DeleteRoom(string roomId);

        void DeleteRooms(IEnumerable<string> roomIds);

        /// <summary>
        /// ignoreChildren changes how the group's children are treated on delete.
        /// </summary>
        void DeleteGroup(string groupId, bool ignoreChildren = false);

        void UpdateRoomsInGroup(IEnumerable<string> roomIds, string groupId);

        void DeleteFacility(string facilityId);

        void DeleteIssue(string issueId);

        void DeleteTag(string tagId);
        /// <summary>
        /// force changes how the delete is applied to the profile.
        /// </summary>
        void DeleteProfile(string profileId, bool force = false);
        void DeleteMedia(string id);
        void DeleteThemeSettings(string id);

        /// <summary>
        /// The enabled and disabled flags are separate from includeDisabled; all default to false,
        /// with A-Z sorting.
        /// </summary>
        IEnumerable<RoomFacilities.Room> GetRooms(string connectionId = null, string parentGroupId = null,
            bool childGroups = false, string tag = null, bool includeDisabled = false, SortOptions sortBy = SortOptions.AZ, bool enabled = false, bool disabled = false);

        IEnumerable<string> GetRoomIds(string connectionId = null, bool includeDisabled = false);

        IEnumerable<RoomFacilities.Group>
            GetGroups(string connectionId = null, string parentGroupId = null, bool asHierarchy = false, string query = "");

        IEnumerable<string> GetGroupIds(string connectionId = null);

        IEnumerable<Tag> GetTags();

        IEnumerable<RoomFacilities.AssetIssue> GetIssues(string roomId = null, string facilityId = null,
            DateTime? fromDate = null, bool includeResolved = false);

        IEnumerable<RoomFacilities.RoomFacility> GetFacilities(string roomId = null, bool enabledRoomsOnly = false,
            bool includeResolvedIssues = false);

        IEnumerable<MediaProfile> GetProfiles(string parentGroupId = null);

        IEnumerable<Media> GetMedia();
        IEnumerable<ThemeSettings> GetThemeSettings(string parentGroupId = null);

        RoomFacilities.Room FindRoom(string roomId);

        RoomFacilities.Room FindRoomBySourceId(string sourceId, string connectionId);

        RoomFacilities.Room FindRoomByEmail(string email, string connectionId);

        RoomFacilities.Group FindGroup(string groupId, bool populateChildren = false, bool populateAllParents = false);

        RoomFacilities.Group FindGroupBySourceId(string sourceId, string connectionId);

        RoomFacilities.Group FindGroupByName(string name, bool populateChildren = false);

        RoomFacilities.RoomFacility FindFacility(string facilityId);

        RoomFacilities.AssetIssue FindIssue(string issueId);

        Tag FindTagById(string tagId);
        Tag FindTagByName(string tagName);

        MediaProfile FindProfile(string profileId);

        Media FindMedia(string mediaId);
        /// <summary>
        /// Looks up media by name together with a semantic version rather than by id.
        /// </summary>
        Media FindMedia(string name, SemVersion version);

        ThemeSettings FindThemeSettings(string id);


        RoomFacilities.Room UpdateRoom(RoomFacilities.Room room);

        void UpdateRooms(IEnumerable<RoomFacilities.Room> rooms);

        RoomFacilities.Group UpdateGroup(RoomFacilities.Group group);
       
        Tag UpdateTag(Tag tag);

        MediaProfile UpdateProfile(MediaProfile profile);

        Media UpdateMedia(Media media);
        ThemeSettings UpdateThemeSettings(ThemeSettings settings);

        /// <summary>
        /// Fills the room's effective values, which may depend on its groups.
        /// </summary>
        void PopulateRoomEffectiveProperties(RoomFacilities.Room room);

        void PopulateGroupEffectiveProperties(RoomFacilities.Group group);

        int RoomsCount(bool includeDisabled = false);

        /// <summary>
        /// Retrieve count of unresolved issues for a set of rooms
        /// </summary>
        /// <param name="roomIds"></param>
        /// <returns>map of the number of unresolved issues by roomId</returns>
        Dictionary<string, int> RoomUnresolvedIssuesCount(IEnumerable<string> roomIds);

        int GroupsCount();

        int UngroupedRoomsCount(bool includeDisabled = false);

        int FacilitiesCount();

        int IssuesCount(bool includeResolved = false);

        int ProfilesCount();

        int TagsCount();

        int MediaCount();

        int ThemeSettingsCount();

        DateTime LastUpdate { get; }

        void TidyIssues();

        /// <summary>
        /// all widens the reset beyond the default scope.
        /// </summary>
        void ResetProfiles(bool all);
        void ResetThemeSettings(bool all);
    }

    /// <summary>
    /// Describes the properties and capabilities of a connector.
    /// </summary>
    public interface ConnectorDescriptor
    {
        /// <summary>
        /// Identity used by IConnectorFactory.GetDescriptor and IsConnectorLicensed.
        /// </summary>
        Guid Guid { get; }

        string Name { get; }

        string DisplayName { get; }

        bool IsLicensed { get; }

        /// <summary>
        /// Type of the connection data this connector is configured with.
        /// </summary>
        Type DataType { get; }

        /// <summary>
        /// get the fields that are configured as part of the connector
        /// </summary>
        IEnumerable<ConnectionFieldData> ConfigurationFields { get; }

        /// <summary>
        /// Construct new connector of this type
        /// </summary>
        /// <param name="connectorConfigurationData"></param>
        /// <param name="eventDataStore"></param>
        /// <param name="appDataPath"></param>
        /// <param name="logPath"></param>
        /// <returns></returns>
        IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore,
            string appDataPath, string logPath);

        /// <summary>
        /// Return a configuration for this connector.  Used for editing on UI.
        /// </summary>
        /// <returns></returns>
        ConnectionBase GetDefaultConfiguration();

        /// <summary>
        /// True if user credentials are required to get events
        /// </summary>
        bool WebServiceReadOnly { get; }

        /// <summary>
        /// True if the connector will use the user credentials to fetch events
        /// </summary>
        bool SupportsUserAuthentication { get; }

        /// <summary>
        /// Optional logo mime type
        /// </summary>
        string LogoMimeType { get; }

        /// <summary>
        /// Optional logo data to be shown in admin portal
        /// </summary>
        byte[] LogoData { get; }
    }
}
