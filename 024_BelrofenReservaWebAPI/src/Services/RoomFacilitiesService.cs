/*
 * Exposes room, group, facility, issue, tag, media profile, media, and theme settings operations
 * to the Web API. Each operation maps between DTOs and domain objects with AutoMapper and
 * delegates storage to RoomFacilitiesData. Writes that name a connection or parent group are
 * checked or resolved against the stores first. Issue creation and resolution also drive
 * NotificationsService and IUpdateService. Theme logos are stored in the file store under a path
 * built from the settings id, and that path is recorded on the settings record. Media language
 * lists use a culture name map built once in the constructor.
 */
using AutoMapper;
using LazyCache;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.WebAPI.Controllers;
using Belrofen.Reserva.WebAPI.DTOs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.OpenApi.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper.Execution;
using System.Net.Http;
using Microsoft.Net.Http.Headers;
using Microsoft.AspNetCore.Authentication;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.StaticFiles;
using Belrofen.Reserva.Model.Analytics;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class RoomFacilitiesService
    {
        private readonly IConnectionDataStore _connectionData;
        private readonly IFileStore _fileStore;
        private readonly IMapper _mapper;
        private readonly IUpdateService _updateService;
        private readonly NotificationsService _notificationService;
        /// <summary>
        /// Maps each culture name to its display name; GetMediaLanguages uses it to label and sort
        /// language codes.
        /// </summary>
        private readonly Dictionary<string, string> _cultureNameMap;
        /// <summary>
        /// Used by GetMediaLanguages only when neither one media item nor all media declare any
        /// supported language.
        /// </summary>
        readonly IList<string> DefaultLanguages = new string[] { "ar-SA", "da-DK", "de-DE", "en-AU", "en-GB", "en-US", "es-ES", "fr-FR", "it-IT", "ja", "pl", "ru-RU", "sv-SE", "zh-Hans", "zh-Hant" };

        /// <summary>
        /// Every operation in this class reads or writes through this store, so replacing it after
        /// construction redirects them all.
        /// </summary>
        public IRoomFacilitiesDataStore RoomFacilitiesData { get; set; }

        public RoomFacilitiesService(IRoomFacilitiesDataStore dataStore, IMapper mapper, IConnectionDataStore connectionData, IFileStore fileStore, IUpdateService updateService, NotificationsService notificationService)
        {
            RoomFacilitiesData = dataStore;
            _mapper = mapper;
            _connectionData = connectionData;
            _updateService = updateService;
            _fileStore = fileStore;
            _notificationService = notificationService;
            // Built once per service instance from every culture the runtime knows, so later
            // lookups are plain dictionary reads.
            var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            _cultureNameMap = cultures.ToDictionary(c => c.Name, c => c.DisplayName);
        }

        #region Room

        public IEnumerable<RoomDTO> GetRooms(
            string connectionId = null,
            string parentGroupId = null,
            bool childGroups = false,
            string tag = null,
            bool includeDisabled = false,
            SortOptions? sortBy = SortOptions.Name,
            bool enabled = false,
            bool disabled = false)
        {
            // A caller can pass null explicitly despite the default, so null is coerced back to
            // Name before .Value is read.
            sortBy ??= SortOptions.Name;
            var rooms = RoomFacilitiesData.GetRooms(connectionId, parentGroupId, childGroups, tag, includeDisabled, sortBy.Value, enabled, disabled);
            return _mapper.Map<IEnumerable<RoomDTO>>(rooms);
        }

        public RoomDTO GetRoom(string id)
        {
            var room = RoomFacilitiesData.FindRoom(id);
            if (room == null) return null;
            // Effective properties are filled in on the domain object before mapping, so the
            // returned DTO carries them; GetRooms does not do this step.
            RoomFacilitiesData.PopulateRoomEffectiveProperties(room);
            return _mapper.Map<RoomDTO>(room);
        }

        /// <summary>
        /// Returns the new room id, or null when the store returns no room; throws
        /// ItemNotFoundException when the connection id is unknown.
        /// </summary>
        public string AddRoom(RoomDTO room)
        {
            if (_connectionData.GetConnection(room.ConnectionId) == null)
                throw new ItemNotFoundException("Room data specifies Connection ID that does not exist: " + room.ConnectionId);
            var domainObject = _mapper.Map<Room>(room);
            // The parent group is looked up by id with both FindGroup flags false and attached to
            // the domain object; with no ParentGroupId the mapped value is left as is.
            if (!string.IsNullOrEmpty(room.ParentGroupId))
                domainObject.ParentGroup = RoomFacilitiesData.FindGroup(room.ParentGroupId, false, false);
            var newRoom = RoomFacilitiesData.AddRoom(domainObject);
            return newRoom?.Id;
        }

        /// <summary>
        /// Uses the same connection check and parent group lookup as AddRoom; true means the store
        /// returned an updated room.
        /// </summary>
        public bool UpdateRoom(RoomDTO room)
        {
            if (_connectionData.GetConnection(room.ConnectionId) == null)
                throw new ItemNotFoundException("Room data specifies Connection ID that does not exist: " + room.ConnectionId);
            var domainObject = _mapper.Map<Room>(room);
            if (!string.IsNullOrEmpty(room.ParentGroupId))
                domainObject.ParentGroup = RoomFacilitiesData.FindGroup(room.ParentGroupId, false, false);
            var result = RoomFacilitiesData.UpdateRoom(domainObject);

            return result != null;
        }

        public bool UpdateRooms(List<RoomDTO> rooms)
        {
            // The index pairs each mapped Room with the DTO at the same position, because
            // ParentGroupId is read from the DTO; this relies on the mapped sequence keeping the
            // input order.
            int index = 0;
            var roomsToUpdate = _mapper.Map<IEnumerable<Room>>(rooms);
            foreach (var room in roomsToUpdate)
            {
                // An unknown connection throws partway through the loop, before UpdateRooms runs,
                // so no room in the batch is written.
                if (_connectionData.GetConnection(room.ConnectionId) == null)
                    throw new ItemNotFoundException("Room data specifies Connection ID that does not exist: " + rooms[index].ConnectionId);
                if (!string.IsNullOrEmpty(rooms[index].ParentGroupId))
                    room.ParentGroup = RoomFacilitiesData.FindGroup(rooms[index].ParentGroupId, false, false);
                index++;
            }
            RoomFacilitiesData.UpdateRooms(roomsToUpdate);
            // Returns true whenever no exception is thrown; the store call's outcome is not
            // inspected.
            return true;
        }

        public void DeleteRoom(string id)
        {
            RoomFacilitiesData.DeleteRoom(id);
        }

        public int DeleteRoomsForConnection(string connectionId)
        {
            // Materialized so the same ids are deleted and counted; the count returned is the
            // number of ids found, not a figure reported by the store.
            var roomIds = RoomFacilitiesData.GetRoomIds(connectionId, true).ToList();
            Log.Information("Deleting rooms in connection {ConnectionId}", connectionId);
            RoomFacilitiesData.DeleteRooms(roomIds);
            return roomIds.Count;
        }

        public IEnumerable<RoomDTO> PopulateRoomsSummary(IEnumerable<RoomDTO> rooms)
        {
            // Duplicate room ids in the input make ToDictionary throw. The DTOs are modified in
            // place, so callers holding the originals see the new summaries.
            var dictionary = rooms.ToDictionary(x => x.Id, x => x);
            var roomIds = rooms.Select(x => x.Id);
            var unresolvedIssuesCount = RoomFacilitiesData.RoomUnresolvedIssuesCount(roomIds);
            // Only rooms that appear in the unresolved-issue result are touched; others keep
            // whatever RoomSummary they had, including null.
            foreach(var id in unresolvedIssuesCount.Keys)
            {
                if (dictionary.ContainsKey(id))
                {
                    if (dictionary[id].RoomSummary == null)
                    {
                        dictionary[id].RoomSummary = new RoomSummaryDTO();
                    }
                    dictionary[id].RoomSummary.RoomId = id;
                    dictionary[id].RoomSummary.UnresolvedIssues = unresolvedIssuesCount[id];
                }
            }
            // Returns the dictionary's values rather than the input sequence.
            return dictionary.Values;
        }

        #endregion Room

        #region Group

        /// <summary>
        /// Pages are 1-based, as for rooms; page 0 turns paging off. For example, page 2 with 10
        /// items per page returns items 10–19.
        /// </summary>
        public IEnumerable<GroupDTO> GetGroups(string connectionId = null, string parentGroupId = null, bool asHierarchy = true, string query = "", int page = 0, int itemsPerPage = 0)
        {
            // All matching groups are fetched and mapped before paging, so paging does not reduce
            // store work.
            var groups = _mapper.Map<IEnumerable<GroupDTO>>(RoomFacilitiesData.GetGroups(connectionId, parentGroupId, asHierarchy, query));
            if (page > 0 && itemsPerPage > 0)
            {
                // With page 3 and 5 items per page this skips 10 and takes 5. A page or size of
                // zero or less leaves the list unpaged.
                groups = groups.Skip(itemsPerPage * (page - 1)).Take(itemsPerPage);
            }
            return groups;
        }

        public GroupDTO GetGroup(string id, bool asHierarchy = true)
        {
            // asHierarchy is passed for both FindGroup flags, so a flat request skips both kinds
            // of nested loading.
            var group = RoomFacilitiesData.FindGroup(id, asHierarchy, asHierarchy);
            if (group == null) return null;
            RoomFacilitiesData.PopulateGroupEffectiveProperties(group);
            return _mapper.Map<GroupDTO>(group);
        }

        /// <summary>
        /// Returns the new group id, or null when the store creates nothing; in that case room
        /// membership is not touched.
        /// </summary>
        public string AddGroup(GroupDTO group)
        {
            var domainModel = _mapper.Map<Group>(group);
            if (!string.IsNullOrEmpty(group.ParentGroupId))
                domainModel.ParentGroup = RoomFacilitiesData.FindGroup(group.ParentGroupId, false, false);
            var newGroup = RoomFacilitiesData.AddGroup(domainModel);
            if (newGroup != null)
            {
                if (group.Rooms != null)
                {
                    // Room ids are trimmed and blanks dropped. If nothing remains, no membership
                    // update is made, so a list of blanks assigns no rooms.
                    var roomIds = StringUtils.TrimAndRemoveEmpty(group.Rooms);
                    if (roomIds.Any())
                    {
                        RoomFacilitiesData.UpdateRoomsInGroup(roomIds, newGroup.Id);
                    }
                }
                return newGroup.Id;
            }
            return null;
        }

        public bool UpdateGroup(GroupDTO group)
        {
            var domainModel = _mapper.Map<Group>(group);
            if (!string.IsNullOrEmpty(group.ParentGroupId))
                domainModel.ParentGroup = RoomFacilitiesData.FindGroup(group.ParentGroupId, false, false);
            var updatedGroup = RoomFacilitiesData.UpdateGroup(domainModel);
            if (updatedGroup != null)
            {
                if (group.Rooms != null)
                {
                    // Unlike AddGroup, the cleaned list is passed on even when empty. A null Rooms
                    // list leaves membership out of the update entirely.
                    var roomIds = StringUtils.TrimAndRemoveEmpty(group.Rooms);
                    // Rooms are assigned to the id supplied by the caller, not to an id returned
                    // by the store.
                    RoomFacilitiesData.UpdateRoomsInGroup(roomIds, group.Id);
                }
                return true;
            }
            return false;
        }

        public void DeleteGroup(string id)
        {
            // Passes false as the second DeleteGroup flag, while DeleteGroupsForConnection passes
            // true.
            RoomFacilitiesData.DeleteGroup(id, false);
        }

        public int DeleteGroupsForConnection(string connectionId)
        {
            var groupsDeleted = 0;
            // Materialized first so the id list is fixed before the loop deletes groups.
            var groupIds = RoomFacilitiesData.GetGroupIds(connectionId).ToList();
            foreach (var groupId in groupIds)
            {
                Log.Debug("Deleting group in connection - {Id}", groupId);
                RoomFacilitiesData.DeleteGroup(groupId, true);
                groupsDeleted++;
            }
            // Counts one per DeleteGroup call made, whatever each call did in the store.
            return groupsDeleted;
        }

        /// <summary>
        /// Recursively fills each group's Rooms from a flat room list by matching ParentGroupId,
        /// visiting every level of ChildGroups.
        /// </summary>
        void PopulateRooms(GroupDTO group, IEnumerable<RoomDTO> allRooms)
        {
            group.Rooms = allRooms.Where(ro => ro.ParentGroupId == group.Id).Select(ro => ro.Id).ToList();
            if (group.ChildGroups != null)
                foreach (var cg in group.ChildGroups)
                    PopulateRooms(cg, allRooms);
        }

        #endregion Group

        #region Facility

        /// <summary>
        /// With includeAvailable, stored facilities are merged with default facility entries for
        /// types a room lacks. For example, if defaults cover types A, B and C and a room stores
        /// only A, B and C are added for that room.
        /// </summary>
        public IEnumerable<RoomFacilityDTO> GetFacilities(string roomId = null, bool includeAvailable = true)
        {
            var facilities = _mapper.Map<IEnumerable<RoomFacilityDTO>>(RoomFacilitiesData.GetFacilities(roomId, false, false)).ToList();
            if (includeAvailable)
            {
                // A room with no stored facilities gets its defaults directly. Without a roomId,
                // rooms with no stored facilities do not appear, because defaults are only added
                // per room found among stored facilities.
                if (roomId != null && facilities.Count == 0)
                {
                    return RoomFacilityDTO.GetDefaults(roomId);
                }
                var groups = facilities.GroupBy(f => f.RoomId).Select(g => g);
                foreach (var roomFacilities in groups)
                {
                    var types = roomFacilities.Select(f => f.Type);
                    IEnumerable<RoomFacilityDTO> availableFacilities = RoomFacilityDTO.GetDefaults(roomFacilities.Key).Where(f => !types.Contains(f.Type));
                    if (availableFacilities.Any())
                    {
                        facilities.AddRange(availableFacilities);
                    }
                }
            }

            // Sorted by room, then type, so stored and default entries for the same room are
            // interleaved by type.
            return facilities.OrderBy(f => f.RoomId).ThenBy( f => f.Type);
        }

        public RoomFacilityDTO GetFacility(string id)
        {
            return _mapper.Map<RoomFacilityDTO>(RoomFacilitiesData.FindFacility(id));
        }

        public string AddFacility(RoomFacilityDTO facility)
        {
            var domainModel = _mapper.Map<RoomFacility>(facility);
            var newFacility = RoomFacilitiesData.AddFacility(domainModel);
            return newFacility?.Id;
        }

        /// <summary>
        /// Treats an empty id or an id starting with "Temp-" as a facility that has never been
        /// stored. Enabling it creates a record, and disabling a stored one deletes it. Returns the
        /// resulting id, which can be null if the store adds nothing.
        /// </summary>
        public string UpdateFacility(RoomFacilityDTO facility)
        {
            if (facility == null)
            {
                throw new ArgumentNullException("facility");
            }

            if (string.IsNullOrEmpty(facility.Id) || facility.Id.StartsWith("Temp-"))
            {
                // A never-stored facility that is still disabled needs no record, so its temporary
                // id is handed back unchanged.
                if (!facility.Enabled)
                {
                    return facility.Id;
                }
                var domainModel = _mapper.Map<RoomFacility>(facility);
                // The temporary id is cleared so the store assigns a real one, which is then
                // returned in its place.
                domainModel.Id = null;
                var newFacility = RoomFacilitiesData.AddFacility(domainModel);
                return newFacility?.Id;
            }

            if (facility.Enabled)
            {
                var domainModel = _mapper.Map<RoomFacility>(facility);
                RoomFacilitiesData.UpdateFacility(domainModel);
            }
            else
            {
                // For a stored facility, disabling means deleting its record; the id is still
                // returned even though the record no longer exists.
                RoomFacilitiesData.DeleteFacility(facility.Id);
            }

            return facility.Id;
        }

        public void DeleteFacility(string id)
        {
            RoomFacilitiesData.DeleteFacility(id);
        }

        #endregion Facility

        #region Issue

        public IEnumerable<AssetIssue.IssueType> GetIssueTypes(string facilityId)
        {
            var facility = RoomFacilitiesData.FindFacility(facilityId);
            // Null here means the facility was not found, which callers can tell apart from a
            // facility with no issue types.
            if (facility == null) return null;
            return facility.ValidIssueTypes;
        }

        public IEnumerable<AssetIssueDTO> GetIssues(string roomId = null, string facilityId = null, bool includeResolved = false)
        {
            var issues = _mapper.Map<IEnumerable<AssetIssueDTO>>(RoomFacilitiesData.GetIssues(roomId, facilityId, null, includeResolved));
            // Each issue triggers one facility lookup and one room lookup to fill in its type and
            // room details.
            foreach (var issue in issues)
            {
                PopulateIssueWithRoomFacilityDetail(issue);
            }
            return issues;
        }

        public AssetIssueDTO GetIssue(string id)
        {
            var issue = _mapper.Map<AssetIssueDTO>(RoomFacilitiesData.FindIssue(id));
            // A missing issue maps to null, and the helper skips null, so null is returned.
            PopulateIssueWithRoomFacilityDetail(issue);
            return issue;
        }

        /// <summary>
        /// Copies the facility type and the owning room's id and name onto the DTO, and returns the
        /// facility for callers that need it. If the issue or facility is missing, nothing is
        /// filled and null is returned.
        /// </summary>
        RoomFacility PopulateIssueWithRoomFacilityDetail(AssetIssueDTO issue)
        {
            if (issue != null)
            {
                var facility = RoomFacilitiesData.FindFacility(issue.FacilityId);
                if (facility != null)
                {
                    var room = RoomFacilitiesData.FindRoom(facility.RoomId);
                    issue.FacilityType = facility.Type;
                    issue.RoomId = room.Id;
                    issue.RoomName = room.Name;
                    return facility;
                }
            }
            return null;
        }

        public async Task<string> AddIssue(AssetIssueDTO issue, CancellationToken cancellationToken = default)
        {
            // Both timestamps are set to one UTC instant on the DTO before mapping, so the stored
            // record and the DTO passed to notifications agree.
            issue.CreationDate = issue.ModifiedDate = DateTime.UtcNow;
            var domainModel = _mapper.Map<AssetIssue>(issue);
            var newIssue = RoomFacilitiesData.AddIssue(domainModel);
            issue.Id = newIssue?.Id;
            // The issue is enriched after the id is copied back, so the manager notification
            // receives the stored id, facility type and room name.
            var facility = PopulateIssueWithRoomFacilityDetail(issue);
            _notificationService.AddManagerNotification(issue, facility);
            // The update service is told last, after storage and notification, and is the only
            // awaited step.
            await _updateService.IssueRaised(issue.Id, cancellationToken).ConfigureAwait(false);
            return issue.Id;
        }

        public bool UpdateIssue(AssetIssueDTO issue)
        {
            // The stored state is read before updating so the unresolved-to-resolved change can be
            // detected by comparing the two versions.
            var previous = RoomFacilitiesData.FindIssue(issue.Id);
            if (previous == null) return false;
            var domainModel = _mapper.Map<AssetIssue>(issue);
            var result = RoomFacilitiesData.UpdateIssue(domainModel);
            if (result != null)
            {
                // Notifications are cleared only on that change; updating an issue that was
                // already resolved, or reopening one, leaves them alone.
                if (!previous.Resolved && result.Resolved)
                {
                    _notificationService.ClearNotificationsForIssue(result.Id);
                }
                return true;
            }
            return false;
        }

        public void DeleteIssue(string issueId)
        {
            RoomFacilitiesData.DeleteIssue(issueId);
        }

        #endregion Issue

        #region Tag

        public IEnumerable<TagDTO> GetTags()
        {
            return _mapper.Map<IEnumerable<TagDTO>>(RoomFacilitiesData.GetTags());
        }

        public TagDTO GetTag(string tagId)
        {
            return _mapper.Map<TagDTO>(RoomFacilitiesData.FindTagById(tagId));
        }

        public string AddTag(TagDTO tag)
        {
            var newTag = RoomFacilitiesData.AddTag(_mapper.Map<Tag>(tag));
            return newTag?.Id;
        }

        public bool UpdateTag(TagDTO tag)
        {
            return RoomFacilitiesData.UpdateTag(_mapper.Map<Tag>(tag)) != null;
        }

        public void DeleteTag(string tagId)
        {
            RoomFacilitiesData.DeleteTag(tagId);
        }

        #endregion Tag

        #region Profile

        public IEnumerable<MediaProfileDTO> GetProfiles()
        {
            // Passes null to the store's GetProfiles, which GetThemeSettings also does for its own
            // list.
            return _mapper.Map<IEnumerable<MediaProfileDTO>>(RoomFacilitiesData.GetProfiles(null));
        }

        public MediaProfileDTO GetProfile(string profileId)
        {
            return _mapper.Map<MediaProfileDTO>(RoomFacilitiesData.FindProfile(profileId));
        }

        public string AddProfile(MediaProfileDTO profile)
        {
            var newProfile = RoomFacilitiesData.AddProfile(_mapper.Map<MediaProfile>(profile));
            return newProfile?.Id;
        }

        public bool UpdateProfile(MediaProfileDTO profile)
        {
            return RoomFacilitiesData.UpdateProfile(_mapper.Map<MediaProfile>(profile)) != null;
        }

        public void DeleteProfile(string profileId)
        {
            // Passes false as the second DeleteProfile flag.
            RoomFacilitiesData.DeleteProfile(profileId, false);
        }

        public void ResetProfiles(bool all)
        {
            RoomFacilitiesData.ResetProfiles(all);
        }

        #endregion Profile

        #region Media

        public IEnumerable<MediaDTO> GetMedia()
        {
            return _mapper.Map<IEnumerable<MediaDTO>>(RoomFacilitiesData.GetMedia());
        }

        public MediaDTO GetMedia(string mediaId)
        {
            return _mapper.Map<MediaDTO>(RoomFacilitiesData.FindMedia(mediaId));
        }

        public string AddMedia(MediaDTO media)
        {
            var newMedia = RoomFacilitiesData.AddMedia(_mapper.Map<Media>(media));
            return newMedia?.Id;
        }

        public void DeleteMedia(string mediaId)
        {
            RoomFacilitiesData.DeleteMedia(mediaId);
        }

        /// <summary>
        /// Languages come from one media item, or from all media combined and de-duplicated when no
        /// id is given, and fall back to DefaultLanguages when the set is empty. Throws
        /// ItemNotFoundException for an unknown media id.
        /// </summary>
        public IEnumerable<Language> GetMediaLanguages(string mediaId)
        {
            IList<string> supportedLangs;
            if (!string.IsNullOrEmpty(mediaId))
            {
                var media = RoomFacilitiesData.FindMedia(mediaId);
                if (media == null)
                {
                    throw new ItemNotFoundException("Specified media ID not found: " + mediaId);
                }
                supportedLangs = media.SupportedLanguages;
            }
            else
            {
                supportedLangs = RoomFacilitiesData.GetMedia().SelectMany(m => m.SupportedLanguages, (m, l) => l).Distinct().ToList();
            }

            if (!supportedLangs.Any())
            {
                supportedLangs = DefaultLanguages;
            }

            // When both a neutral code and its region code are present, only the neutral one is
            // kept. For example, ja, ja-JP and fr-FR become ja and fr-FR.
            if (supportedLangs.Contains("ja") && supportedLangs.Contains("ja-JP"))
            {
                supportedLangs.Remove("ja-JP");
            }

            if (supportedLangs.Contains("pl") && supportedLangs.Contains("pl-PL"))
            {
                supportedLangs.Remove("pl-PL");
            }

            // Codes missing from the culture map get the display name "Unknown". Results are
            // ordered by display name, not by code.
            return supportedLangs.Select(l => new { l, name = (_cultureNameMap.ContainsKey(l) ? _cultureNameMap[l] : "Unknown") })
                .OrderBy(c => c.name)
                .Select(c => new Language()
            {
                Code = c.l,
                Name = c.name
            });
        }

        #endregion Media

        #region ThemeSettings

        public IEnumerable<ThemeSettingsDTO> GetThemeSettings()
        {
            return _mapper.Map<IEnumerable<ThemeSettingsDTO>>(RoomFacilitiesData.GetThemeSettings(null));
        }

        public ThemeSettingsDTO GetThemeSettings(string settingsId)
        {
            return _mapper.Map<ThemeSettingsDTO>(RoomFacilitiesData.FindThemeSettings(settingsId));
        }

        /// <summary>
        /// Writes every stored theme settings record back with IsDefault false, not only the ones
        /// currently marked default.
        /// </summary>
        private void ClearDefaultTheme()
        {
            var themeSettings = RoomFacilitiesData.GetThemeSettings(null);
            foreach (var setting in themeSettings)
            {
                setting.IsDefault = false;
                RoomFacilitiesData.UpdateThemeSettings(_mapper.Map<ThemeSettings>(setting));
            }
        }

        public string AddThemeSettings(ThemeSettingsDTO settings)
        {
            // Clearing before the add leaves the new settings as the only default.
            if (settings.IsDefault)
            {
                ClearDefaultTheme();
            }

            var newSettings = RoomFacilitiesData.AddThemeSettings(_mapper.Map<ThemeSettings>(settings));
            return newSettings?.Id;
        }

        public bool UpdateThemeSettings(ThemeSettingsDTO settings)
        {
            // Clearing also unsets this record's stored flag, but the update that follows writes
            // IsDefault true again from the DTO.
            if (settings.IsDefault)
            {
                ClearDefaultTheme();
            }
            else
            {
                // Don't allow a theme to unset IsDefault
                var existing = RoomFacilitiesData.FindThemeSettings(settings.Id);
                // Returns false without writing when the record is missing or currently default,
                // so the default flag can only move to another record, never be removed.
                if (existing == null || existing.IsDefault)
                    return false;
            }

            return RoomFacilitiesData.UpdateThemeSettings(_mapper.Map<ThemeSettings>(settings)) != null;
        }

        public void DeleteThemeSettings(string settingsId)
        {
            RoomFacilitiesData.DeleteThemeSettings(settingsId);
        }

       /// <summary>
       /// Throws ItemNotFoundException for an unknown settings id. Any existing logo file is
       /// deleted before the new one is written.
       /// </summary>
       public async Task<UploadItemResult> UploadThemeSettingLogo(Stream stream, string themeSettingId, FileType fileType, CancellationToken cancellationToken)
        {
            var setting = RoomFacilitiesData.FindThemeSettings(themeSettingId);
            if (setting == null)
            {
                throw new ItemNotFoundException("Theme setting not found: " + themeSettingId);
            }

            var extension = MimeUtils.GetExtension(fileType);
            if (!string.IsNullOrEmpty(setting.LogoId))
            {
                if (_fileStore.Exists(setting.LogoId))
                {
                    _fileStore.DeleteFile(setting.LogoId);
                }
            }
            // The path combines the settings id with the extension for the file type, so repeated
            // uploads of one type reuse the path, while a new type changes it.
            setting.LogoId = "$/themeSettings/logos/" + themeSettingId + extension;

            await _fileStore.AddFile(setting.LogoId, stream, cancellationToken).ConfigureAwait(false);
            // The settings record is updated only after the file has been added, so it is not
            // pointed at the new path if AddFile throws.
            RoomFacilitiesData.UpdateThemeSettings(setting);

            return new UploadItemResult()
            {
                Success = true,
                FileStorePath = setting.LogoId,
                Message = "File uploaded successfully"
            };
        }

        /// <summary>
        /// Throws for unknown settings, returns null when no logo path is recorded, and otherwise
        /// reads the whole file into memory.
        /// </summary>
        public async Task<FileData> GetThemeSettingLogo(string themeSettingId, CancellationToken cancellationToken)
        {
            var setting = RoomFacilitiesData.FindThemeSettings(themeSettingId);
            if (setting == null)
            {
                throw new ItemNotFoundException("Theme setting not found: " + themeSettingId);
            }

            if (string.IsNullOrEmpty(setting.LogoId))
            {
                return null;
            }

            using (var ms = new MemoryStream())
            {
                await _fileStore.GetFile(setting.LogoId, ms, cancellationToken).ConfigureAwait(false);
                (new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider()).TryGetContentType(setting.LogoId, out var contentType);
                // An unrecognized extension falls back to a generic binary type rather than
                // leaving the type null.
                contentType ??= "application/octet-stream";
                var image = ms.ToArray();
                return new FileData
                {
                    Data = image,
                    Size = image.Length,
                    Path = setting.LogoId,
                    Filename = Path.GetFileName(setting.LogoId),
                    MimeTye = contentType
                };
            }
        }

        public void ResetThemeSettings(bool all)
        {
            RoomFacilitiesData.ResetThemeSettings(all);
        }

        #endregion ThemeSettings

        /// <summary>
        /// An id counts as a valid room list if it names an existing group or tag; groups are
        /// checked first, so a tag lookup happens only when no group matches.
        /// </summary>
        public bool IsValidRoomList(string id)
        {
            if (RoomFacilitiesData.FindGroup(id, false, false) != null)
                return true;
            if (RoomFacilitiesData.FindTagById(id) != null)
                return true;
            return false;
        }

    }
}
