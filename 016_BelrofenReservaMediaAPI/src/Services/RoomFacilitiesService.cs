/*
 * Serves room, group, tag, facility and media-profile data to the media API by passing reads
 * through to the room facilities data store, with AutoMapper producing DTOs where needed.
 * ReportIssue turns a request into a stored AssetIssue, notifies the update service, logs a fault
 * to analytics and returns the affected facility as a DTO. LegacyGetRoomLists builds named room
 * lists from tags and from the group tree, keeping only rooms whose connection has an available
 * connector. The static GetLegacyRoomDisplaySettings flattens a media profile and a room's work
 * hours into display settings, with some features gated on licence checks.
 */
using AutoMapper;
using LazyCache;
using Belrofen;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Requests;
using Belrofen.Reserva.MediaAPI.Responses.v1;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.MediaAPI.Services
{
    /// <summary>
    /// Each lookup reads the data store again and searches the full list, so nothing here is cached
    /// between calls.
    /// </summary>
    public class RoomFacilitiesService
    {
        /// <summary>
        /// Read only by LegacyGetRoomLists, to enumerate connections before checking their
        /// connectors.
        /// </summary>
        private IConnectionDataStore _connectionDataStore;
        private readonly ConnectionsService _connectionsService;
        private readonly UsersService _usersService;
        private readonly UpdateService _updateService;
        private readonly AnalyticsService _analyticsService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Every query goes through this store, and ReportIssue and LegacyGetRoomLists return null
        /// when it is null.
        /// </summary>
        public IRoomFacilitiesDataStore RoomFacilities { get; }

        /// <summary>
        /// Dependencies are stored exactly as given, with no null checks.
        /// </summary>
        public RoomFacilitiesService(
            IRoomFacilitiesDataStore roomFacilitiesDataStore,
            IConnectionDataStore connectionDataStore,
            UsersService usersService,
            ConnectionsService connectionsService,
            UpdateService updateService,
            AnalyticsService analyticsService,
            IMapper mapper, IAppCache cache)
        {
            RoomFacilities = roomFacilitiesDataStore;
            _connectionDataStore = connectionDataStore;
            _connectionsService = connectionsService;
            _usersService = usersService;
            _updateService = updateService;
            _analyticsService = analyticsService;
            _mapper = mapper;
        }

        public IEnumerable<Room> GetRooms()
        {
            return RoomFacilities.GetRooms();
        }

        public IEnumerable<Group> GetGroups()
        {
            return RoomFacilities.GetGroups();
        }

        public IEnumerable<Tag> GetTags()
        {
            return RoomFacilities.GetTags();
        }

        public IEnumerable<RoomFacility> GetFacilities(string roomId, bool enabledRoomsOnly = true, bool includeResolvedIssues = false)
        {
            return RoomFacilities.GetFacilities(roomId, enabledRoomsOnly, includeResolvedIssues);
        }
        
        public IEnumerable<MediaProfile> GetProfiles()
        {
            return RoomFacilities.GetProfiles();
        }

        /// <summary>
        /// Linear search by exact Id match; returns null when no room matches.
        /// </summary>
        public Room FindRoom(string roomId)
        {
            return GetRooms().FirstOrDefault((r) => r.Id == roomId);
        }

        /// <summary>
        /// The lookup result is handed to the mapper even when no room matched.
        /// </summary>
        public ResourceDTO FindRoomDTO(string roomId)
        {
            var roomEntity = GetRooms().FirstOrDefault((r) => r.Id == roomId);
            return _mapper.Map<ResourceDTO>(roomEntity);
        }
        
        public Group FindGroup(string groupId)
        {
            return GetGroups().FirstOrDefault((g) => g.Id == groupId);
        }

        public Tag FindTagById(string tagId)
        {
            return GetTags().FirstOrDefault((t) => t.Id == tagId);
        }

        /// <summary>
        /// roomId defaults to null here and is passed through unchanged to the data store.
        /// </summary>
        public IEnumerable<RoomFacilityDTO> GetFacilitiesDTO(string roomId = null, bool enabledRoomsOnly = true, bool includeResolvedIssues = false)
        {
            return _mapper.Map<IEnumerable<RoomFacilityDTO>>(GetFacilities(roomId, enabledRoomsOnly, includeResolvedIssues));
        }

        /// <summary>
        /// The steps must run in this order: the issue is stored first because IssueRaised needs
        /// the Id the store assigns, and the facility is then looked up from the stored issue's
        /// FacilityId.
        /// </summary>
        public async Task<RoomFacilityDTO> ReportIssue(ReportIssueRequest reportIssueRequest, string timeZone, CancellationToken cancellationToken = default)
        {
            if (RoomFacilities == null)
            {
                return null;
            }

            // Cancellation is checked once, before anything is written, so a request cancelled at
            // this point stores nothing.
            cancellationToken.ThrowIfCancellationRequested();

            // May be null; the issue is still stored without a reporter name.
            string reporterName = GetReporterName(reportIssueRequest.ReporterEmail);

            // An empty or null Description falls back to the description of the issue Type.
            var assetIssue = new AssetIssue
            {
                FacilityId = reportIssueRequest.FacilityId,
                Type = reportIssueRequest.Type,
                Description = string.IsNullOrEmpty(reportIssueRequest.Description) ? reportIssueRequest.Type.GetDescription() : reportIssueRequest.Description,
                Comments = reportIssueRequest.Comments,
                ReporterEmail = reportIssueRequest.ReporterEmail,
                ReporterName = reporterName,
                TimeZone = timeZone
            };

            var issue = RoomFacilities.AddIssue(assetIssue);

            await _updateService.IssueRaised(issue.Id, cancellationToken).ConfigureAwait(false);

            var facility = RoomFacilities.FindFacility(issue.FacilityId);
            // The returned DTO is mapped from the facility, not from the issue.
            _analyticsService.LogResourceFault(facility.RoomId, facility.Type, issue);
            
            return _mapper.Map<RoomFacilityDTO>(facility);
        }

        /// <summary>
        /// Returns null for a null or empty email, or when no user has that email; otherwise uses
        /// the first match's FullName.
        /// </summary>
        private string GetReporterName(string reporterEmail)
        {
            string reporterName = null;
            if (!string.IsNullOrEmpty(reporterEmail))
            {
                var reporter = _usersService.FindFirstByEmail(reporterEmail);
                if (reporter != null)
                {
                    reporterName = reporter.FullName;
                }
            }

            return reporterName;
        }

        /// <summary>
        /// Tag lists are added before group lists, and the combined set is sorted by name at the
        /// end.
        /// </summary>
        public IEnumerable<RoomListsResponse> LegacyGetRoomLists()
        {
            if (RoomFacilities == null)
            {
                return null;
            }

            // ToList runs the availability check once per connection, so the room filter below
            // does not call it again for every room.
            var availableConnectionIds = _connectionDataStore.GetConnections()
                .Select(c => c.Id)
                .Where(c => _connectionsService.IsConnectorAvailable(c))
                .ToList();

            // Rooms remains a deferred Where query, so its connection filter runs again each time
            // the helpers below enumerate it.
            var resourceInfo = new ResourceInfo
            {
                Rooms = GetRooms().Where(r => availableConnectionIds.Contains(r.ConnectionId)),
                Groups = GetGroups(),
                Tags = GetTags(),
            };

            var result = new List<RoomListsResponse>();
            AddTagsAsRoomLists(resourceInfo, result);

            // Top-level groups are those with no parent group, or whose parent has a null or empty
            // Id.
            var topLevelGroups = resourceInfo.Groups.Where(g => string.IsNullOrEmpty(g.ParentGroup?.Id));
            AddGroupsAsRoomLists(null, resourceInfo, topLevelGroups, result);

            // OrderBy is stable, so when a tag and a group share a name, the tag's list stays
            // first.
            return result.OrderBy((c) => c.Name);
        }

        /// <summary>
        /// Walks the groups depth first. Each group's list holds its own rooms plus the rooms of
        /// all its descendants, and its name is the path from the top, such as "Building-&gt;Floor
        /// 2". A group with no rooms anywhere below it adds no list, but its subgroups are still
        /// visited.
        /// </summary>
        private void AddGroupsAsRoomLists(string groupPath, ResourceInfo resourceInfo, IEnumerable<Group> groups, List<RoomListsResponse> result)
        {
            foreach (var group in groups)
            {
                var rooms = new List<Room>();
                AddRoomsToCollection(resourceInfo.Rooms, resourceInfo.Groups, rooms, group);

                var groupName = groupPath == null ? group.DisplayName : groupPath + "->" + group.DisplayName;
                AddRoomsToResult(result, group.Id, groupName, rooms);

                var subGroups = resourceInfo.Groups.Where(g => g.ParentGroup?.Id == group.Id);

                if (subGroups.Any())
                {
                    AddGroupsAsRoomLists(groupName, resourceInfo, subGroups, result);
                }
            }
        }

        /// <summary>
        /// Appends the rooms directly under the group, then recurses into each child group. The
        /// result therefore covers the whole subtree and grows roomsCol in place.
        /// </summary>
        public void AddRoomsToCollection(IEnumerable<Room> allRooms, IEnumerable<Group> allGroups, List<Room> roomsCol, Group group)
        {
            var roomsInGroup = allRooms.Where(r => r.ParentGroup?.Id == group.Id);
            roomsCol.AddRange(roomsInGroup);

            var subGroups = allGroups.Where(g => g.ParentGroup?.Id == group.Id);

            if (subGroups.Any())
            {
                // Recurse nested groups
                foreach (var subGroup in subGroups)
                {
                    AddRoomsToCollection(allRooms, allGroups, roomsCol, subGroup);
                }
            }
        }

        /// <summary>
        /// For each tag, the list is the union of rooms that carry the tag and rooms whose direct
        /// parent group carries it. Rooms in deeper subgroups of a tagged group are not included
        /// unless their own parent group is tagged.
        /// </summary>
        private void AddTagsAsRoomLists(ResourceInfo resourceInfo, List<RoomListsResponse> result)
        {
            foreach (var tag in resourceInfo.Tags)
            {
                // Groups and rooms are matched on the tag's Name, while the list itself is keyed
                // by the tag's Id.
                var groupIds = resourceInfo.Groups.Where(g => g.Tags.Contains(tag.Name)).Select(g => g.Id);
                var roomGroupRooms = resourceInfo.Rooms.Where(r => r.ParentGroup?.Id != null && groupIds.Contains(r.ParentGroup.Id));
                var roomsWithTag = resourceInfo.Rooms.Where(r => r.Tags.Contains(tag.Name));
                AddRoomsToResult(result, tag.Id, tag.Name, roomsWithTag.Union(roomGroupRooms));
            }
        }

        /// <summary>
        /// An empty room set adds nothing, which is how groups and tags with no visible rooms drop
        /// out of the result.
        /// </summary>
        private void AddRoomsToResult(List<RoomListsResponse> result, string roomListId, string roomListName, IEnumerable<Room> rooms)
        {
            if (!rooms.Any())
            {
                return;
            }

            // Resources and Rooms are deferred queries sorted with AlphaNumericComparator in the
            // current UI culture, so GetRoomAccessLevel runs only when Rooms is enumerated. The
            // other fields are fixed values, apart from LastUpdate, which comes from the store.
            result.Add(new RoomListsResponse()
            {
                Id = roomListId,
                Name = roomListName,
                Api = "default",
                LicenceFailed = false,
                LastUpdate = RoomFacilities.LastUpdate,
                LastResult = true,
                LastStatus = "",
                Settings = new RoomListSettings()
                {
                    ShowSettingsAction = true,
                    Locale = "en-GB",
                    Resources = rooms.OrderBy((r)=>r.DisplayName, new AlphaNumericComparator(System.Globalization.CultureInfo.CurrentUICulture)).Select(r => r.DisplayName),
                    Rooms = rooms.OrderBy((r)=>r.DisplayName, new AlphaNumericComparator(System.Globalization.CultureInfo.CurrentUICulture)).Select(r => new ResourceDTO
                    {
                        Id = r.Id,
                        Name = r.DisplayName,
                        Access = _connectionsService.GetRoomAccessLevel(r)
                    })
                }
            });
        }

        /// <summary>
        /// Work hours come from the room when it has any, and otherwise from Room.WorkHourDefaults.
        /// Authorisation takes connector support into account only when a room is given.
        /// </summary>
        public static RoomDisplaySettings GetLegacyRoomDisplaySettings(MediaProfile profile, bool readOnly = false, Room room = null, bool connectorSupportsUserAuthentication = false)
        {
            var settings = profile.Settings;
            // The copy is a Newtonsoft JSON round trip, so it holds only the members that
            // serialise.
            if (readOnly)
            {
                // ReadOnly acts on a copy: the profile may be the cached instance shared by other rooms.
                settings = Newtonsoft.Json.JsonConvert.DeserializeObject<MediaSettings>(Newtonsoft.Json.JsonConvert.SerializeObject(settings));
                settings.ReadOnly();
            }

            var workHours = room?.EffectiveWorkHours;
            if (workHours == null || !workHours.Any())
            {
                workHours = Room.WorkHourDefaults;
            }

            // WorkingDays lists the short names of the work-hour keys; WorkingStart and WorkingEnd
            // are the earliest and latest work hours formatted as hours and minutes.
            var displayDays = workHours.Keys.Select((k) => k.ToShortName());
            var earliest = workHours.EarliestWorkHour().ToString("hh\\:mm");
            var latest = workHours.LatestWorkHour().ToString("hh\\:mm");

            // With a room, both flags must be true: a profile that requires authorisation on a
            // connector without user authentication gives false. Without a room, the profile's
            // flag is used unchanged.
            bool authorisationRequired = settings.AuthorisationRequired;
            if (room != null)
            {
                authorisationRequired = settings.AuthorisationRequired && connectorSupportsUserAuthentication;
            }

            // NFC depends only on the licence. Find-free-room and facility error reporting need
            // both the licence and the setting, and the reporting authorisation flag also needs
            // its own setting. DurationResolutionMinutes and TimeResolutionMinutes both take
            // TimeResolutionMinutes, and Locale is fixed to "en-GB".
            return new RoomDisplaySettings
            {
                Profile = profile.Name,
                Extend = settings.Extend,
                Create = settings.Create,
                Cancel = settings.Cancel,
                EndNow = settings.EndNow,
                ConfirmRequired = settings.CheckInEnabled,
                ShowSettingsAction = settings.ShowSettingsAction,
                ShowOrganiser = settings.ShowOrganiser,
                Locale = "en-GB",
                DurationResolutionMinutes = settings.TimeResolutionMinutes,
                DefaultDurationMinutes = settings.DefaultDurationMinutes,
                TimeResolutionMinutes = settings.TimeResolutionMinutes,
                MaximumAdvancedBookingDays = settings.MaximumAdvancedBookingDays,
                WorkingDays = displayDays,
                WorkingStart = earliest,
                WorkingEnd = latest,
                ConfirmBeforeMinutes = settings.ConfirmBeforeMinutes,
                ConfirmAfterMinutes = settings.ConfirmAfterMinutes,
                MaximumExtensionMinutes = settings.MaximumExtensionMinutes,
                AuthorisationRequired = authorisationRequired,
                NfcAuthorisationEnabled = LicenceHelper.IsFeatureLicensed(LicenseProperty.ReservaAllowNfcAuthorisation),
                FindFreeRoomEnabled = LicenceHelper.IsFeatureLicensed(LicenseProperty.ReservaAllowFindFreeRoom) && settings.FindFreeRoomEnabled,
                UpcomingMeetingsDays = settings.UpcomingMeetingsDays,
                FacilityErrorReporting = LicenceHelper.IsFeatureLicensed(LicenseProperty.ReservaAllowFacilityErrorReporting) && settings.FacilityErrorReporting,
                FacilityErrorReportingRequireAuthorisation = LicenceHelper.IsFeatureLicensed(LicenseProperty.ReservaAllowFacilityErrorReporting) && settings.FacilityErrorReporting && settings.FacilityErrorReportingRequireAuthorisation,
                HideUpcomingAppointmentDetails = settings.HideUpcomingAppointmentDetails,
                HideUpcomingAppointments = settings.HideUpcomingAppointments,
                LedStatusLightsEnabled = settings.LedStatusLightsEnabled,
                ShowAppointmentStartingStatus = settings.ShowAppointmentStartingStatus,
                ShowAppointmentStartingStatusMinutes = settings.ShowAppointmentStartingStatusMinutes,
                ShowParentEvent = settings.ShowParentEvent,
                ShowUpNext = settings.ShowUpNext,
            };
        }

        /// <summary>
        /// Internal utility class for bundling a set of rooms, groups and tags together
        /// </summary>
        private class ResourceInfo
        {
            /// <summary>
            /// In LegacyGetRoomLists this holds only rooms whose connection's connector was
            /// available.
            /// </summary>
            public IEnumerable<Room> Rooms { get; set; }

            public IEnumerable<Group> Groups { get; set; }

            public IEnumerable<Tag> Tags { get; set; }
        }
    }
}
