/*
 * Wraps a room facilities data store chosen by RoomFacilitiesDataStoreFactory. It forwards add,
 * update, delete, find and count calls to that store and logs the public add, update and delete
 * calls at debug level. List queries are served through an optional LazyCache IAppCache: each
 * query builds a key from its arguments, and CacheGetOrAdd compares the store's LastUpdate with
 * the timestamp kept for that key in _roomDataTimeStamp, evicting the entry when they differ, so
 * writes never touch the cache directly. CheckData is the startup step: after the store's own
 * check it seeds a root group, the Standard, Education and Hospitality media profiles and a
 * Default theme where these are missing. ResetProfiles and ResetThemeSettings delete and re-create
 * the seeded records, keeping their group and tag assignments.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LazyCache;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;
using Semver;

namespace Belrofen.Reserva.RoomFacilities.Data
{
    /// <summary>
    /// Class for accessing room related data
    /// Abstracts various connectors in order to obtain information from different systems
    /// and aggregate information about rooms
    /// </summary>
    public class RoomFacilitiesData : IRoomFacilitiesDataStore, IDisposable
    {
        /// <summary>
        /// The underlying store that does the real work; every public member of this class except
        /// the reset and seeding helpers ends in a single call on it.
        /// </summary>
        private readonly IRoomFacilitiesDataStore _roomFacilitiesData;
        /// <summary>
        /// Optional cache; when null, CacheGetOrAdd runs the store query on every call and no
        /// timestamps are recorded.
        /// </summary>
        private readonly IAppCache _cache;
        /// <summary>
        /// Maps each cache key, possibly hashed, to the store's LastUpdate value seen when that key
        /// was last checked. CheckCacheState compares against it to decide whether a cached list is
        /// stale. Being concurrent, it tolerates parallel readers touching the same keys.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _roomDataTimeStamp = new ConcurrentDictionary<string, DateTime>();

        /// <summary>
        /// Room data constructor
        /// </summary>
        /// <param name="dataStoreType">Type of data store</param>
        /// <param name="name">Name of the data store or database (without file extension if appropriate)</param>
        /// <param name="readOnly">Set true for read-only access</param>
        /// <param name="cache">Cache to use</param>
        public RoomFacilitiesData(DataStoreType dataStoreType = DataStoreType.Memory, string name = null, bool readOnly = false, IAppCache cache = null)
        {
            // The factory picks the store implementation from the type, name and read-only flag;
            // this class adds no behaviour of its own on top of what it returns.
            _roomFacilitiesData = RoomFacilitiesDataStoreFactory.Create(dataStoreType, name, readOnly);
            _cache = cache;
        }

        /// <summary>
        /// Room data constructor
        /// </summary>
        /// <param name="dataStoreConfig">Data store configuration</param>
        /// <param name="readOnly">Set true for read-only access</param>
        /// <param name="cache">Cache to use</param>
        public RoomFacilitiesData(DataStore dataStoreConfig, bool readOnly = false, IAppCache cache = null)
        {
            // Reads the type and name from the configuration object, so a null dataStoreConfig
            // throws a NullReferenceException here before any store is created.
            _roomFacilitiesData = RoomFacilitiesDataStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName, readOnly);
            _cache = cache;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing is forwarded to the wrapped store; the cache is not disposed here.
            _roomFacilitiesData?.Dispose();
        }

        /// <inheritdoc />
        public void CheckData(IEnumerable<string> validConnectionIds = null)
        {
            // The store's own check runs first so that the seeding below works against data that
            // has already been checked against the given connection IDs.
            _roomFacilitiesData.CheckData(validConnectionIds);
            // A store with no groups at all gets one root group; a store with one or more groups
            // is left alone, even when none of them carries the default root name.
            if (_roomFacilitiesData.GroupsCount() == 0)
            {
                AddGroup(new Group
                {
                    Name = Constants.DefaultRootRoomGroup
                });
            }

            // Profiles are seeded before themes; both helpers read their lists through the cache,
            // so seeing earlier writes depends on LastUpdate changing after each write.
            DefaultMediaProfiles();
            DefaultThemeSettings();
        }

        /// <inheritdoc />
        public Room AddRoom(Room room)
        {
            // The null-conditional operators keep the log call from throwing on a null room; the
            // null is still passed on to the store, which decides how to handle it.
            Log.Debug("Adding room {Room} (ID: {Id}) to room facilities data store", room?.Name, room?.Id);
            return _roomFacilitiesData.AddRoom(room);
        }

        /// <inheritdoc />
        public void AddRooms(IEnumerable<Room> rooms)
        {
            // rooms?.Count() enumerates the sequence once just for the log, and the store then
            // enumerates it again, so a lazily built sequence is evaluated twice.
            Log.Debug("Adding {Count} rooms to room facilities data store", rooms?.Count());
            _roomFacilitiesData.AddRooms(rooms);
        }

        /// <inheritdoc />
        public RoomFacility AddFacility(RoomFacility roomFacility)
        {
            // As with rooms, a null facility is logged as empty values and forwarded unchanged;
            // the cache is not touched, and cached facility lists refresh only when LastUpdate
            // moves.
            Log.Debug("Adding facility {Facility} for room ID {RoomId} to room facilities data store", roomFacility?.Type, roomFacility?.RoomId);
            return _roomFacilitiesData.AddFacility(roomFacility);
        }

        /// <inheritdoc />
        public AssetIssue AddIssue(AssetIssue issue)
        {
            // Issues follow the same pattern: log with null-safe access, then forward; any
            // validation of FacilityId is left to the store.
            Log.Debug("Adding issue {Issue} for facility ID {Id} to room facilities data store", issue?.Type, issue?.FacilityId);
            return _roomFacilitiesData.AddIssue(issue);
        }

        /// <inheritdoc />
        public RoomFacility UpdateFacility(RoomFacility roomFacility)
        {
            Log.Debug("Updating facility {Facility} (ID: {Id}) in room facilities data store", roomFacility?.Type, roomFacility?.Id);
            return _roomFacilitiesData.UpdateFacility(roomFacility);
        }

        /// <inheritdoc />
        public AssetIssue UpdateIssue(AssetIssue issueToUpdate)
        {
            Log.Debug("Updating issue {Issue} (ID: {Id}) in room facilities data store", issueToUpdate?.Type, issueToUpdate?.Id);
            return _roomFacilitiesData.UpdateIssue(issueToUpdate);
        }

        /// <inheritdoc />
        public Room UpdateRoom(Room room)
        {
            Log.Debug("Updating Room {Room} (ID: {Id}) in room facilities data store", room?.Name, room?.Id);
            return _roomFacilitiesData.UpdateRoom(room);
        }

        /// <inheritdoc />
        public void UpdateRooms(IEnumerable<Room> rooms)
        {
            // The count for the log enumerates the sequence an extra time before the store sees
            // it.
            Log.Debug("Updating {Count} rooms in room facilities data store", rooms?.Count());
            _roomFacilitiesData.UpdateRooms(rooms);
        }

        /// <inheritdoc />
        public void DeleteRoom(string roomId)
        {
            Log.Debug("Deleting room ID: {Id} in room facilities data store", roomId);
            // Deletes carry only the ID into the log, since no object is loaded here to read a
            // name from.
            _roomFacilitiesData.DeleteRoom(roomId);
        }

        /// <inheritdoc />
        public void DeleteRooms(IEnumerable<string> roomIds)
        {
            // roomIds?.Count() enumerates the ID sequence once before the store enumerates it
            // again.
            Log.Debug("Deleting {Count} rooms in room facilities data store", roomIds?.Count());
            _roomFacilitiesData.DeleteRooms(roomIds);
        }

        /// <inheritdoc />
        public void DeleteFacility(string facilityId)
        {
            Log.Debug("Deleting facility ID: {Id} in room facilities data store", facilityId);
            _roomFacilitiesData.DeleteFacility(facilityId);
        }

        /// <inheritdoc />
        public void DeleteIssue(string issueId)
        {
            Log.Debug("Deleting issue ID: {IssueId} in room facilities data store", issueId);
            _roomFacilitiesData.DeleteIssue(issueId);
        }

        /// <inheritdoc />
        public IEnumerable<Room> GetRooms(string connectionId = null, string parentGroupId = null, bool childGroups = false, string tag = null, bool includeDisabled = false,
            SortOptions sortBy = SortOptions.None,
            bool enabled = false, bool disabled = false)
        {
            // Every parameter is part of the key, so each argument combination is cached
            // separately. Null and empty strings format the same way, so they share an entry. With
            // all defaults the key is "getRooms---False--False-None-False-False", which is 40
            // characters, so CacheGetOrAdd replaces it with its hash.
            var key = $"getRooms-{connectionId}-{parentGroupId}-{childGroups}-{tag}-{includeDisabled}-{sortBy}-{enabled}-{disabled}";
            // ToList materialises the query so the cache holds a finished list rather than a
            // deferred query that would run against the store again on each enumeration.
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetRooms(connectionId, parentGroupId, childGroups, tag, includeDisabled, sortBy, enabled, disabled).ToList());
        }
        
        /// <summary>
        /// Get a list of room IDs from the data store
        /// </summary>
        /// <param name="connectionId">Connection ID. Only rooms whose connection ID matches will be included. To be considered for matching, the field must be set (ie: null values are not included)</param>
        /// <param name="includeDisabled">Include disabled rooms</param>
        /// <returns>List of matching room IDs</returns>
        public IEnumerable<string> GetRoomIds(string connectionId = null, bool includeDisabled = false)
        {
            var key = $"getRoomIds-{connectionId}-{includeDisabled}";
            // With defaults the key is "getRoomIds--False", 17 characters, short enough to be used
            // as is.
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetRoomIds(connectionId, includeDisabled).ToList());
        }

        /// <inheritdoc />
        public Group AddGroup(Group group)
        {
            Log.Debug("Adding group {Group} to room facilities data store", group?.Name);
            return _roomFacilitiesData.AddGroup(group);
        }

        /// <inheritdoc />
        public void AddGroups(IEnumerable<Group> groups)
        {
            Log.Debug("Adding {Count} groups to room facilities data store", groups?.Count());
            _roomFacilitiesData.AddGroups(groups);
        }

        /// <inheritdoc />
        public Group UpdateGroup(Group group)
        {
            Log.Debug("Updating group {Group} (ID: {Id}) in room facilities data store", group?.Name, group?.Id);
            return _roomFacilitiesData.UpdateGroup(group);
        }

        /// <inheritdoc />
        public void DeleteGroup(string groupId, bool ignoreChildren = false)
        {
            Log.Debug("Deleting group ID: {Id} in room facilities data store", groupId);
            // ignoreChildren is passed straight through; what happens to child groups and rooms is
            // decided entirely by the store.
            _roomFacilitiesData.DeleteGroup(groupId, ignoreChildren);
        }
        
        /// <inheritdoc />
        public void UpdateRoomsInGroup(IEnumerable<string> roomIds, string groupId)
        {
            Log.Debug("Updating rooms in group ID {Id}", groupId);
            // Only the group ID is logged; the room ID sequence is handed to the store without
            // being enumerated here.
            _roomFacilitiesData.UpdateRoomsInGroup(roomIds, groupId);
        }

        /// <inheritdoc />
        public Tag AddTag(Tag tag)
        {
            Log.Debug("Adding tag '{Name}' to room facilities data store", tag?.Name);
            return _roomFacilitiesData.AddTag(tag);
        }

        /// <inheritdoc />
        public Tag UpdateTag(Tag tag)
        {
            Log.Debug("Updating tag '{Name}' in room facilities data store", tag?.Name);
            return _roomFacilitiesData.UpdateTag(tag);
        }

        /// <inheritdoc />
        public void DeleteTag(string tagId)
        {
            Log.Debug("Deleting tag ID: {Id} in room facilities data store", tagId);
            _roomFacilitiesData.DeleteTag(tagId);
        }

        /// <inheritdoc />
        public MediaProfile AddProfile(MediaProfile profile)
        {
            Log.Debug("Adding profile '{Name}' to room facilities data store", profile?.Name);
            return _roomFacilitiesData.AddProfile(profile);
        }

        /// <inheritdoc />
        public MediaProfile UpdateProfile(MediaProfile profile)
        {
            Log.Debug("Updating profile '{Name}' in room facilities data store", profile?.Name);
            return _roomFacilitiesData.UpdateProfile(profile);
        }

        /// <inheritdoc />
        public void DeleteProfile(string profileId, bool force = false)
        {
            Log.Debug("Deleting profile ID: {Id} in room facilities data store", profileId);
            // force is forwarded as given; ResetProfiles bypasses this wrapper and always calls
            // the store with force set to true.
            _roomFacilitiesData.DeleteProfile(profileId, force);
        }

        /// <inheritdoc />
        public Media AddMedia(Media media)
        {
            Log.Debug("Adding media '{Name}' to room facilities data store", media?.Name);
            return _roomFacilitiesData.AddMedia(media);
        }

        /// <inheritdoc />
        public Media UpdateMedia(Media media)
        {
            Log.Debug("Updating media '{Name}' in room facilities data store", media?.Name);
            return _roomFacilitiesData.UpdateMedia(media);
        }

        /// <inheritdoc />
        public void DeleteMedia(string mediaId)
        {
            Log.Debug("Deleting media ID: {Id} in room facilities data store", mediaId);
            _roomFacilitiesData.DeleteMedia(mediaId);
        }

        /// <inheritdoc />
        public ThemeSettings AddThemeSettings(ThemeSettings settings)
        {
            Log.Debug("Adding theme settings to room facilities data store");
            return _roomFacilitiesData.AddThemeSettings(settings);
        }

        /// <inheritdoc />
        public ThemeSettings UpdateThemeSettings(ThemeSettings settings)
        {
            Log.Debug("Updating theme settings ID: {Id}' in room facilities data store", settings?.Id);
            return _roomFacilitiesData.UpdateThemeSettings(settings);
        }

        /// <inheritdoc />
        public void DeleteThemeSettings(string id)
        {
            Log.Debug("Deleting theme settings ID: {Id} in room facilities data store", id);
            _roomFacilitiesData.DeleteThemeSettings(id);
        }

        /// <inheritdoc />
        public IEnumerable<Group> GetGroups(string connectionId = null, string parentGroupId = null, bool asHierarchy = false, string query = "")
        {
            // The key lists asHierarchy before parentGroupId, unlike the parameter order; this is
            // harmless because the same template is used for every lookup. An empty query and a
            // null query format the same way.
            var key = $"getGroups-{connectionId}-{asHierarchy}-{parentGroupId}-{query}";
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetGroups(connectionId, parentGroupId, asHierarchy, query).ToList());
        }
        
        /// <summary>
        /// Get all group IDs from the data store
        /// </summary>
        /// <param name="connectionId">Connection ID. Only rooms whose connection ID matches will be included. To be considered for matching, the field must be set (ie: null values are not included)</param>
        /// <returns>List of matching group IDs</returns>
        public IEnumerable<string> GetGroupIds(string connectionId = null)
        {
            // A null connectionId gives the key "getGroupIds-", which is the same key an empty
            // string would give.
            var key = "getGroupIds-" + connectionId;
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetGroupIds(connectionId).ToList());
        }
        
        /// <inheritdoc />
        public IEnumerable<Tag> GetTags()
        {
            // A fixed key, so there is only one cached tag list; it is refreshed whenever
            // LastUpdate moves.
            return CacheGetOrAdd("getTags", () => _roomFacilitiesData.GetTags().ToList());
        }
        
        /// <inheritdoc />
        public IEnumerable<MediaProfile> GetProfiles(string parentGroupId = null)
        {
            var key = "getProfiles-" + parentGroupId;
            // A null parentGroupId gives "getProfiles-", the key used by the parameterless calls
            // in ResetProfiles and DefaultMediaProfiles.
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetProfiles(parentGroupId).ToList());
        }

        /// <inheritdoc />
        public IEnumerable<Media> GetMedia()
        {
            return CacheGetOrAdd("getMedia", () => _roomFacilitiesData.GetMedia().ToList());
        }

        /// <inheritdoc />
        public IEnumerable<ThemeSettings> GetThemeSettings(string parentGroupId = null)
        {
            var key = "getThemeSettings-" + parentGroupId;
            // A null parentGroupId gives "getThemeSettings-", the key shared by ResetThemeSettings
            // and DefaultThemeSettings.
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetThemeSettings(parentGroupId).ToList());
        }

        /// <inheritdoc />
        public IEnumerable<RoomFacility> GetFacilities(string roomId = null, bool enabledRoomsOnly = false, bool includeResolvedIssues = false)
        {
            var key = $"getFacilities-{roomId}-{enabledRoomsOnly}-{includeResolvedIssues}";
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetFacilities(roomId, enabledRoomsOnly, includeResolvedIssues).ToList());
        }
        
        /// <inheritdoc />
        public IEnumerable<AssetIssue> GetIssues(string roomId = null, string facilityId = null, DateTime? fromDate = null, bool includeResolved = false)
        {
            // fromDate is formatted with the current culture's DateTime.ToString, so the same date
            // can produce different keys under different cultures; with a date present the key
            // usually exceeds 32 characters and is hashed.
            var key = $"getIssues-{roomId}-{facilityId}-{fromDate}-{includeResolved}";
            return CacheGetOrAdd(key, () => _roomFacilitiesData.GetIssues(roomId, facilityId, fromDate, includeResolved).ToList());
        }

        /// <inheritdoc />
        public Room FindRoom(string roomId)
        {
            // Single-item lookups skip the cache and always read from the store, so they reflect
            // writes immediately.
            return _roomFacilitiesData.FindRoom(roomId);
        }

        /// <inheritdoc />
        public Room FindRoomBySourceId(string sourceId, string connectionId)
        {
            return _roomFacilitiesData.FindRoomBySourceId(sourceId, connectionId);
        }
        
        /// <inheritdoc />
        public Room FindRoomByEmail(string email, string connectionId)
        {
            return _roomFacilitiesData.FindRoomByEmail(email, connectionId);
        }

        /// <inheritdoc />
        public Group FindGroup(string groupId, bool populateChildren = false, bool populateAllParents = false)
        {
            return _roomFacilitiesData.FindGroup(groupId, populateChildren, populateAllParents);
        }

        /// <inheritdoc />
        public Group FindGroupBySourceId(string sourceId, string connectionId)
        {
            return _roomFacilitiesData.FindGroupBySourceId(sourceId, connectionId);
        }

        /// <inheritdoc />
        public Group FindGroupByName(string name, bool populateChildren = false)
        {
            return _roomFacilitiesData.FindGroupByName(name, populateChildren);
        }

        /// <inheritdoc />
        public Tag FindTagById(string tagId)
        {
            return _roomFacilitiesData.FindTagById(tagId);
        }
        
        /// <inheritdoc />
        public Tag FindTagByName(string tagName)
        {
            return _roomFacilitiesData.FindTagByName(tagName);
        }
        
        /// <inheritdoc />
        public RoomFacility FindFacility(string facilityId)
        {
            return _roomFacilitiesData.FindFacility(facilityId);
        }

        /// <inheritdoc />
        public AssetIssue FindIssue(string issueId)
        {
            return _roomFacilitiesData.FindIssue(issueId);
        }

        /// <inheritdoc />
        public MediaProfile FindProfile(string profileId)
        {
            return _roomFacilitiesData.FindProfile(profileId);
        }

        /// <inheritdoc />
        public Media FindMedia(string mediaId)
        {
            return _roomFacilitiesData.FindMedia(mediaId);
        }
        
        /// <inheritdoc />
        public Media FindMedia(string name, SemVersion version)
        {
            return _roomFacilitiesData.FindMedia(name, version);
        }

        /// <inheritdoc />
        public ThemeSettings FindThemeSettings(string id)
        {
            return _roomFacilitiesData.FindThemeSettings(id);
        }

        /// <inheritdoc />
        public void PopulateRoomEffectiveProperties(Room room)
        {
            // Fills in the room's effective properties in place on the instance the caller passes;
            // nothing is cached.
            _roomFacilitiesData.PopulateRoomEffectiveProperties(room);
        }

        /// <inheritdoc />
        public void PopulateGroupEffectiveProperties(Group group)
        {
            _roomFacilitiesData.PopulateGroupEffectiveProperties(group);
        }
        
        /// <inheritdoc />
        public int RoomsCount(bool includeDisabled = false)
        {
            // Counts are read straight from the store and never cached.
            return _roomFacilitiesData.RoomsCount(includeDisabled);
        }

        /// <inheritdoc />
        public Dictionary<string, int> RoomUnresolvedIssuesCount(IEnumerable<string> roomIds)
        {
            return _roomFacilitiesData.RoomUnresolvedIssuesCount(roomIds);
        }

        /// <inheritdoc />
        public int GroupsCount()
        {
            return _roomFacilitiesData.GroupsCount();
        }
        
        /// <inheritdoc />
        public int UngroupedRoomsCount(bool includeDisabled = false)
        {
            return _roomFacilitiesData.UngroupedRoomsCount(includeDisabled);
        }
        
        /// <inheritdoc />
        public int FacilitiesCount()
        {
            return _roomFacilitiesData.FacilitiesCount();
        }

        /// <inheritdoc />
        public int IssuesCount(bool includeResolved = false)
        {
            return _roomFacilitiesData.IssuesCount(includeResolved);
        }

        /// <inheritdoc />
        public int ProfilesCount()
        {
            return _roomFacilitiesData.ProfilesCount();
        }

        /// <inheritdoc />
        public int MediaCount()
        {
            return _roomFacilitiesData.MediaCount();
        }

        /// <inheritdoc />
        public int TagsCount()
        {
            return _roomFacilitiesData.TagsCount();
        }

        /// <inheritdoc />
        public int ThemeSettingsCount()
        {
            return _roomFacilitiesData.ThemeSettingsCount();
        }

        /// <inheritdoc />
        public DateTime LastUpdate => _roomFacilitiesData.LastUpdate;

        /// <inheritdoc />
        public void TidyIssues()
        {
            // Not logged and does not touch the cache; any cached issue lists refresh only if the
            // store moves LastUpdate.
            _roomFacilitiesData.TidyIssues();
        }

        /// <summary>
        /// Remove profiles and add new 'system' profiles
        /// </summary>
        /// <param name="all">If true, remove all profiles. If false, reset only the system profiles</param>
        public void ResetProfiles(bool all)
        {
            // Reads the cached profile list with no group filter; every profile must have a
            // non-null Name for the lookups below.
            var profiles = GetProfiles().ToList();
            // A profile named "Corporate" is treated as the Standard profile when no "Standard"
            // exists. For example, with profiles {Corporate, Education}, standardProfile is
            // Corporate, and it is deleted and replaced by a new "Standard".
            var standardProfile = profiles.FirstOrDefault(p => p.Name.Equals("Standard", StringComparison.OrdinalIgnoreCase)) ?? 
                                  profiles.FirstOrDefault(p => p.Name.Equals("Corporate", StringComparison.OrdinalIgnoreCase));
            var educationProfile = profiles.FirstOrDefault(p => p.Name.Equals("Education", StringComparison.OrdinalIgnoreCase));
            var hospitalityProfile = profiles.FirstOrDefault(p => p.Name.Equals("Hospitality", StringComparison.OrdinalIgnoreCase));
            
            // When all is false, the list is narrowed to the three system profiles found above.
            // Custom profiles survive, and if names are duplicated only the first match of each
            // name is deleted.
            if (!all)
            {
                // Only reset the system profiles
                profiles = new List<MediaProfile>();
                if (standardProfile != null)
                {
                    profiles.Add(standardProfile);
                }
                if (educationProfile != null)
                {
                    profiles.Add(educationProfile);
                }
                if (hospitalityProfile != null)
                {
                    profiles.Add(hospitalityProfile);
                }
            }
            
            foreach (var profile in profiles)
            {
                // The force flag is always set so that deletion goes ahead regardless of what the
                // store would otherwise refuse; these calls go to the store directly and are not
                // logged.
                _roomFacilitiesData.DeleteProfile(profile.Id, true);
            }
            
            // All three system profiles are re-created even if some did not exist before, with the
            // old group and tag assignments where a profile was found and nulls otherwise. The new
            // Standard profile always gets isDefault true, since no value is passed.
            AddStandardProfile(standardProfile?.Groups, standardProfile?.Tags);
            AddEducationProfile(educationProfile?.Groups, educationProfile?.Tags);
            AddHospitalityProfile(hospitalityProfile?.Groups, hospitalityProfile?.Tags);
        }
        
        /// <summary>
        /// Remove theme settings and add the 'system' default theme
        /// </summary>
        /// <param name="all">If true, remove all theme settings. If false, reset only the default theme</param>
        public void ResetThemeSettings(bool all)
        {
            // The lookup by name throws if any theme has a null Name.
            var themes = GetThemeSettings().ToList();
            // If several themes are named "Default", only the first is treated as the system
            // theme.
            var defaultTheme = themes.FirstOrDefault(p => p.Name.Equals("Default", StringComparison.OrdinalIgnoreCase));
            
            if (!all)
            {
                // When no theme named "Default" exists, there is nothing to delete.
                if (defaultTheme != null)
                    _roomFacilitiesData.DeleteThemeSettings(defaultTheme.Id);
            }
            else
            {
                // Removes every theme, custom ones included; only a new "Default" is added back
                // afterwards.
                foreach (var theme in themes)
                {
                    _roomFacilitiesData.DeleteThemeSettings(theme.Id);
                }
            }
            
            // A new Default theme is added in both branches, marked as default because isDefault
            // keeps its default of true, and it carries over the groups and tags of the theme that
            // was found.
            AddDefaultTheme(defaultTheme?.Groups, defaultTheme?.Tags);
        }
        
        /// <summary>
        /// Seed the "Default" theme if it does not exist
        /// </summary>
        private void DefaultThemeSettings()
        {
            // The list comes from the cache and is enumerated twice below; because CacheGetOrAdd
            // stores a List, the store is not queried a second time.
            var themes = GetThemeSettings();
            if (themes.Any(p => p.Name.Equals("Default", StringComparison.OrdinalIgnoreCase)))
            {
                // Exists
                return;
            }

            // The seeded theme becomes the default only when no existing theme is. For example, if
            // the only theme is "Dark" with IsDefault true, "Default" is added with IsDefault
            // false.
            AddDefaultTheme(isDefault: !themes.Any(t => t.IsDefault));
        }
        
        /// <summary>
        /// Helper function to add the "Default" (or factory default) theme
        /// </summary>
        private void AddDefaultTheme(IList<Group> groups = null, IList<Tag> tags = null, bool isDefault = true)
        {
            // Both seeding and reset go through the public AddThemeSettings, so these inserts are
            // logged like any other.
            AddThemeSettings(new ThemeSettings
            {
                Name = "Default",
                Description = "Default theme",
                SelectedTheme = "Light",
                PrimaryLanguage = "en-GB",
                ClockPosition = ThemeSettingsDefaults.DefaultClockPosition,
                StatusColours = ThemeSettingsDefaults.DefaultStatusColors,
                IsDefault = isDefault,
                Groups = groups,
                Tags = tags
            });
        }
        
        /// <summary>
        /// Seed the system profiles that do not exist
        /// </summary>
        private void DefaultMediaProfiles()
        {
            // Each system profile is checked by name on its own, so a store missing only
            // Hospitality gains just that one profile.
            var profiles = GetProfiles().ToList();
            if (!profiles.Any(p => p.Name.Equals("Standard", StringComparison.OrdinalIgnoreCase)))
            {
                // Only Standard can be seeded as the default, and only when no existing profile is
                // marked default; Education and Hospitality are added without setting IsDefault.
                AddStandardProfile(isDefault: !profiles.Any(p => p.IsDefault));
            }
            if (!profiles.Any(p => p.Name.Equals("Education", StringComparison.OrdinalIgnoreCase)))
            {
                AddEducationProfile();
            }
            if (!profiles.Any(p => p.Name.Equals("Hospitality", StringComparison.OrdinalIgnoreCase)))
            {
                AddHospitalityProfile();
            }
        } 
        
        /// <summary>
        /// Helper function to add the "Standard" (or factory default) profile
        /// </summary>
        private void AddStandardProfile(IList<Group> groups = null, IList<Tag> tags = null, bool isDefault = true)
        {
            // Standard enables every booking action, check-in and facility error reporting. It
            // uses 15-minute default bookings, extensions up to 360 minutes, booking up to 7 days
            // ahead and a 5-minute time resolution.
            AddProfile(new MediaProfile
            {
                Name = "Standard",
                Description = "Standard environment profile",
                Settings = new MediaSettings
                {
                    Create = true,
                    Cancel = true,
                    EndNow = true,
                    Extend = true,
                    CheckInEnabled = true,
                    DefaultDurationMinutes = 15,
                    MaximumExtensionMinutes = 360,
                    MaximumAdvancedBookingDays = 7,
                    ConfirmBeforeMinutes = 5,
                    ConfirmAfterMinutes = 10,
                    TimeResolutionMinutes = 5,
                    FindFreeRoomEnabled = true,
                    FacilityErrorReporting = true,
                    FacilityErrorReportingRequireAuthorisation = false,
                    HideUpcomingAppointments = false,
                    HideUpcomingAppointmentDetails = false,
                    UpcomingMeetingsDays = 7,
                    ShowOrganiser = true,
                    ShowParentEvent = false,
                    LedStatusLightsEnabled = true,
                    ShowUpNext = false,
                    ShowSettingsAction = true,
                    ShowAppointmentStartingStatus = true,
                    ShowAppointmentStartingStatusMinutes = 5
                },
                IsDefault = isDefault,
                Groups = groups,
                Tags = tags
            });
        }
        
        /// <summary>
        /// Helper function to add the "Education" (or factory default) profile
        /// </summary>
        private void AddEducationProfile(IList<Group> groups = null, IList<Tag> tags = null)
        {
            // Education shares Standard's timings but turns off create, cancel, end now, extend,
            // check-in and facility error reporting, leaving find free room on.
            AddProfile(new MediaProfile
            {
                Name = "Education",
                Description = "Education environment profile",
                Settings = new MediaSettings
                {
                    Create = false,
                    Cancel = false,
                    EndNow = false,
                    Extend = false,
                    CheckInEnabled = false,
                    DefaultDurationMinutes = 15,
                    MaximumExtensionMinutes = 360,
                    MaximumAdvancedBookingDays = 7,
                    ConfirmBeforeMinutes = 5,
                    ConfirmAfterMinutes = 10,
                    TimeResolutionMinutes = 5,
                    FindFreeRoomEnabled = true,
                    FacilityErrorReporting = false,
                    FacilityErrorReportingRequireAuthorisation = false,
                    HideUpcomingAppointments = false,
                    HideUpcomingAppointmentDetails = false,
                    UpcomingMeetingsDays = 7,
                    ShowOrganiser = true,
                    ShowParentEvent = false,
                    LedStatusLightsEnabled = true,
                    ShowUpNext = false,
                    ShowSettingsAction = true,
                    ShowAppointmentStartingStatus = true,
                    ShowAppointmentStartingStatusMinutes = 5
                },
                Groups = groups,
                Tags = tags
            });
        }
        
        /// <summary>
        /// Helper function to add the "Hospitality" (or factory default) profile
        /// </summary>
        private void AddHospitalityProfile(IList<Group> groups = null, IList<Tag> tags = null)
        {
            // Hospitality goes further than Education: it also disables find free room and the
            // status LEDs, hides upcoming appointments with 0 upcoming days, and shows the parent
            // event and the up-next item.
            AddProfile(new MediaProfile
            {
                Name = "Hospitality",
                Description = "Hospitality environment profile",
                Settings = new MediaSettings
                {
                    Create = false,
                    Cancel = false,
                    EndNow = false,
                    Extend = false,
                    CheckInEnabled = false,
                    DefaultDurationMinutes = 15,
                    MaximumExtensionMinutes = 360,
                    MaximumAdvancedBookingDays = 7,
                    ConfirmBeforeMinutes = 5,
                    ConfirmAfterMinutes = 10,
                    TimeResolutionMinutes = 5,
                    FindFreeRoomEnabled = false,
                    FacilityErrorReporting = false,
                    FacilityErrorReportingRequireAuthorisation = false,
                    HideUpcomingAppointments = true,
                    HideUpcomingAppointmentDetails = false,
                    UpcomingMeetingsDays = 0,
                    ShowOrganiser = true,
                    ShowParentEvent = true,
                    LedStatusLightsEnabled = false,
                    ShowUpNext = true,
                    ShowSettingsAction = true,
                    ShowAppointmentStartingStatus = true,
                    ShowAppointmentStartingStatusMinutes = 5
                },
                Groups = groups,
                Tags = tags
            });
        }

        /// <summary>
        /// Get the specified object from the data store.
        /// If no cache service is available the object will always be fetched from the data store.
        /// </summary>
        /// <typeparam name="T">Type of object to return</typeparam>
        /// <param name="key">Key of object to retrieve</param>
        /// <param name="addItemFactory">Function to invoke in the event that the object is not cached</param>
        /// <returns>Object from cache or data store</returns>
        private T CacheGetOrAdd<T>(string key, Func<T> addItemFactory)
        {
            // Without a cache the factory runs directly; no key hashing or timestamp tracking
            // takes place.
            if (_cache == null)
            {
                // No cache has been configured
                return addItemFactory();
            }

            // Keys over 32 characters are replaced by StringUtils.GetMd5Hash of the key. For
            // example, "getTags" stays as it is, while the 40-character default GetRooms key is
            // hashed. The timestamp dictionary and the cache both use the resulting key.
            if (key.Length > 32)
            {
                // Hash the key if its long (could be multiple date params)
                key = StringUtils.GetMd5Hash(key);
            }
            
            // The staleness check must run before GetOrAdd so that an outdated entry is removed
            // and the factory is called to refill it in the same request.
            CheckCacheState(key);
            
            // LazyCache returns the stored value for the key or runs the factory and stores its
            // result; expiry beyond the LastUpdate check is left to the cache's own settings.
            return _cache.GetOrAdd(key, addItemFactory);
        }

        /// <summary>
        /// Check the cached state of a key
        /// 
        /// Every time a cached object is requested, we check whether the data store's last update
        /// differs from the timestamp recorded for the key; if so the cached entry is invalidated.
        /// In the event that the key has not been seen before, the lastUpdate timestamp is added
        /// to the dictionary of key/pairs
        /// </summary>
        /// <param name="key">Key of the cached object</param>
        private void CheckCacheState(string key)
        {
            // LastUpdate is read once so that the comparison and the value stored afterwards are
            // the same instant, even if the store updates in between.
            var lastUpdate = LastUpdate;
            // Worked case: the first request for key K at LastUpdate T1 records T1 and the cache
            // is filled. A later write moves LastUpdate to T2, so the next request finds T1 != T2,
            // removes K, records T2, and GetOrAdd reloads from the store.
            if (_roomDataTimeStamp.TryGetValue(key, out var cachedDate))
            {
                // Any difference triggers invalidation, whether LastUpdate moved forward or
                // backward.
                if (cachedDate != lastUpdate)
                {
                    // The last update date is different to what we previously expected so therefore the objects in the data store
                    // must have changed or been replaced, or last update has reset to a date/time way in the past.
                    // We need to invalidate the cache
                    _cache.Remove(key);
                    // AddOrUpdate sets the key to the current value whether or not another thread
                    // has already changed it, so both branches leave the dictionary holding
                    // lastUpdate.
                    _roomDataTimeStamp.AddOrUpdate(key, lastUpdate, (c, val) => lastUpdate);
                }
            }
            else
            {
                // Data not in cache
                _roomDataTimeStamp.AddOrUpdate(key, lastUpdate, (g, val) => lastUpdate);
            }
        }
    }
}
