/*
 * Public entry points of a LiteDB-backed room facilities store, each delegating to a private
 * overload of the same name that takes an open database. Every write method validates its
 * argument, then takes the shared Lock, opens a database with GetDatabase, and wraps the overload
 * call in BeginTrans and Commit. Read and count methods call GetDatabase(true) without taking the
 * lock, and copy their results into lists before the database is disposed. Any LiteException is
 * rethrown as a RoomFacilitiesDataStoreException that carries the original message and keeps it as
 * the inner exception. Resetting profiles or theme settings is refused here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using LiteDB;

namespace Belrofen.Reserva.RoomFacilities.Data
{
	internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
		#region Profile

		/// <summary>
		/// Validation runs before any database work, so bad input never opens a database. A profile
		/// that already has an Id is rejected with ArgumentException, and a missing Name is
		/// rejected. Callers should use the returned profile, which comes from the database
		/// overload, rather than the object they passed in.
		/// </summary>
		public MediaProfile AddProfile(MediaProfile profile)
		{
			if (profile == null)
				throw new ArgumentNullException(nameof(profile));
			if (!string.IsNullOrEmpty(profile.Id))
				throw new ArgumentException("Id cannot be specified on add", nameof(profile.Id));
			if (string.IsNullOrEmpty(profile.Name))
				throw new ArgumentNullException(nameof(profile.Name));

			MediaProfile p;
			try
			{
				// The using variable is scoped inside the lock block, so the database is disposed
				// before Lock is released. This serializes every writer in this class from open
				// through commit.
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					// If the overload throws, Commit is skipped and the exception leaves the lock
					// block before anything is committed.
					p = AddProfile(db, profile);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				// Only LiteException is wrapped here. Argument exceptions from the checks above,
				// and any other exception type, reach the caller unchanged.
				throw new RoomFacilitiesDataStoreException("Failed to add profile entry to database: " + e.Message,e);
			}
			return p;
		}

		/// <summary>
		/// Unlike the add path, an Id is required here, and a missing Id or Name both raise
		/// ArgumentNullException.
		/// </summary>
		public MediaProfile UpdateProfile(MediaProfile profile)
		{
			if (profile == null)
				throw new ArgumentNullException(nameof(profile));
			if (string.IsNullOrEmpty(profile.Id))
				throw new ArgumentNullException(nameof(profile.Id));
			if (string.IsNullOrEmpty(profile.Name))
				throw new ArgumentNullException(nameof(profile.Name));

			MediaProfile p;
			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					p = UpdateProfile(db, profile);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to update profile entry in database: " + e.Message, e);
			}
			return p;
		}

		/// <summary>
		/// The force flag is passed through unchanged; what it permits is decided entirely by the
		/// database overload.
		/// </summary>
		public void DeleteProfile(string profileId, bool force = false)
		{
			if (string.IsNullOrEmpty(profileId))
				throw new ArgumentNullException(nameof(profileId));

			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					DeleteProfile(db, profileId, force);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to delete profile entry in database: " + e.Message, e);
			}
		}



		/// <summary>
		/// The system profiles are seeded by RoomFacilitiesData, which wraps this store and resets them itself.
		/// </summary>
		public void ResetProfiles(bool all) => throw new NotSupportedException("Reset profiles through RoomFacilitiesData");

		#endregion

		#region Media

		/// <summary>
		/// Follows the same validate, lock, transaction and commit sequence as AddProfile, but for
		/// media entries.
		/// </summary>
		public Media AddMedia(Media media)
		{
			if (media == null)
				throw new ArgumentNullException(MediaCollection);
			if (!string.IsNullOrEmpty(media.Id))
				throw new ArgumentException("Id cannot be specified on add", nameof(media.Id));
			if (string.IsNullOrEmpty(media.Name))
				throw new ArgumentNullException(nameof(media.Name));

			Media p;
			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					p = AddMedia(db, media);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to add media entry to database: " + e.Message, e);
			}
			return p;
		}

		/// <summary>
		/// An update needs both an Id and a Name. The entry returned by the overload is what
		/// callers should keep.
		/// </summary>
		public Media UpdateMedia(Media media)
		{
			if (media == null)
				throw new ArgumentNullException(MediaCollection);
			if (string.IsNullOrEmpty(media.Id))
				throw new ArgumentNullException(nameof(media.Id));
			if (string.IsNullOrEmpty(media.Name))
				throw new ArgumentNullException(nameof(media.Name));

			Media p;
			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					p = UpdateMedia(db, media);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to update media entry in database: " + e.Message, e);
			}
			return p;
		}

		/// <summary>
		/// Removes one media entry by id inside its own transaction; an empty or null id is
		/// rejected before the database is opened.
		/// </summary>
		public void DeleteMedia(string mediaId)
		{
			if (string.IsNullOrEmpty(mediaId))
				throw new ArgumentNullException(nameof(mediaId));

			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					DeleteMedia(db, mediaId);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to delete media entry in database: " + e.Message, e);
			}
		}



		#endregion

		#region ThemeSettings

		/// <summary>
		/// Theme settings are added like profiles and media: the Id must be empty on input, and the
		/// Name is required.
		/// </summary>
		public ThemeSettings AddThemeSettings(ThemeSettings settings)
		{
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));
			if (!string.IsNullOrEmpty(settings.Id))
				throw new ArgumentException("Id cannot be specified on add", nameof(settings.Id));
			if (string.IsNullOrEmpty(settings.Name))
				throw new ArgumentNullException(nameof(settings.Name));

			ThemeSettings p;
			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					p = AddThemeSettings(db, settings);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to add theme settings entry to database: " + e.Message, e);
			}
			return p;
		}

		/// <summary>
		/// Fails before any database access if the Id or Name is null or empty.
		/// </summary>
		public ThemeSettings UpdateThemeSettings(ThemeSettings settings)
		{
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));
			if (string.IsNullOrEmpty(settings.Id))
				throw new ArgumentNullException(nameof(settings.Id));
			if (string.IsNullOrEmpty(settings.Name))
				throw new ArgumentNullException(nameof(settings.Name));

			ThemeSettings p;
			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					p = UpdateThemeSettings(db, settings);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to update theme settings entry in database: " + e.Message, e);
			}
			return p;
		}

		/// <summary>
		/// Deletes one theme settings entry by id, wrapping any LiteDB failure in the store's own
		/// exception type.
		/// </summary>
		public void DeleteThemeSettings(string settingsId)
		{
			if (string.IsNullOrEmpty(settingsId))
				throw new ArgumentNullException(nameof(settingsId));

			try
			{
				lock (Lock)
				{
					using var db = GetDatabase();
					db.BeginTrans();
					DeleteThemeSettings(db, settingsId);
					db.Commit();
				}
			}
			catch (LiteException e)
			{
				throw new RoomFacilitiesDataStoreException("Failed to delete theme settings entry in database: " + e.Message, e);
			}
		}

		/// <summary>
		/// The default theme is seeded by RoomFacilitiesData, which wraps this store and resets it itself.
		/// </summary>
		public void ResetThemeSettings(bool all) => throw new NotSupportedException("Reset theme settings through RoomFacilitiesData");



		#endregion

		#region Getters

		/// <summary>
		/// ToList materializes the ids while db is still open. The using declaration disposes db as
		/// soon as the method returns, so a deferred sequence would be read too late.
		/// </summary>
		public IEnumerable<string> GetGroupIds(string connectionId = null)
        {
            try
            {
                using var db = GetDatabase(true); 
                return GetGroupIds(db, connectionId).ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get groups in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// Groups are sorted by DisplayName with AlphaNumericComparator under the current UI
        /// culture, and each one gets its effective properties filled in. With asHierarchy false,
        /// the flat sorted list is returned. With asHierarchy true, each top-level group is handed
        /// to PopulateChildren with its GroupNamePath, and only top-level groups are returned. For
        /// example, group A at top level with child B yields [A, B] when flat and [A] when
        /// hierarchical.
        /// </summary>
        public IEnumerable<Group> GetGroups(string connectionId = null, string parentGroupId = null, bool asHierarchy = false, string query = "")
        {
            try
            {
                using var db = GetDatabase(true);
                var groups = GetGroups(db,connectionId, parentGroupId, query).OrderBy(g => g.DisplayName, new AlphaNumericComparator(CultureInfo.CurrentUICulture)).ToList();

                // An empty result returns at once and skips the per-group population.
                if (!groups.Any())
                    return groups;

                foreach (var g in groups)
                {
                    // The same open db is passed to each call, so every group is filled through
                    // one connection rather than one per group.
                    PopulateGroupEffectiveProperties(db,g);
                }

                if (!asHierarchy)
                {
                    return groups;
                }

                // A group counts as top-level when its ParentGroup is null. This Where is deferred
                // and is enumerated once by the loop below.
                var topLevelGroups = groups.Where(g => g.ParentGroup == null);
                foreach (var g in topLevelGroups)
                {
                    PopulateChildren(db, g, g.GroupNamePath);
                }

                // The returned sequence is a deferred filter over the in-memory list. Enumerating
                // it after db is disposed needs no database.
                return groups.Where(g => g.ParentGroup == null);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get groups in database: " + e.Message, e);
            }

        }

        /// <summary>
        /// Replaces each group's ParentGroup with the instance in the same sequence whose Id
        /// matches, or with null when none matches. For example, if B's ParentGroup has Id 7 and A
        /// in the sequence has Id 7, B.ParentGroup becomes that A object. The sequence is
        /// enumerated once per group with a parent.
        /// </summary>
        private static void SetParentGroups(IEnumerable<Group> groups)
        {
            foreach (var group in groups.Where(g => g.ParentGroup!=null))
            {
                group.ParentGroup = groups.FirstOrDefault(g => g.Id == group.ParentGroup.Id);
            }
        }

        public IEnumerable<Tag> GetTags()
        {
            try
            {
                using var db = GetDatabase(true);
                // Tags come back ordered by Name using the same culture-aware alphanumeric
                // comparison as groups.
                return GetTags(db).OrderBy(t => t.Name, new AlphaNumericComparator(CultureInfo.CurrentUICulture)).ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get tags in database: " + e.Message, e);
            }
        }

        public IEnumerable<MediaProfile> GetProfiles(string parentGroupId = null)
        {
            try
            {
                using var db = GetDatabase(true);
                // The parentGroupId filter is applied by the overload; only the Name ordering
                // happens here.
                return GetProfiles(db, parentGroupId).OrderBy(p => p.Name, new AlphaNumericComparator(CultureInfo.CurrentUICulture)).ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get profiles in database: " + e.Message, e);
            }
        }

        public IEnumerable<Media> GetMedia()
        {
            try
            {
                using var db = GetDatabase(true);
                // No ordering is applied. If the overload returns null, the null-conditional makes
                // this method return null rather than an empty list.
                return GetMedia(db)?.ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get media in database: " + e.Message, e);
            }
        }

        public IEnumerable<ThemeSettings> GetThemeSettings(string parentGroupId = null)
        {
            try
            {
                using var db = GetDatabase(true);
                // As with media, the result is unsorted, and it is null when the overload yields
                // null.
                return GetThemeSettings(db, parentGroupId)?.ToList();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get theme settings in database: " + e.Message, e);
            }
        }



        public void PopulateRoomEffectiveProperties(Room room)
        {
            try
            {
                using var db = GetDatabase(true);
                // Each call opens its own database. GetGroups instead uses the db overload so that
                // all its groups share one connection.
                PopulateRoomEffectiveProperties(db,room);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get populate effective properties from database: " + e.Message,e);
            }
        }

        public void PopulateGroupEffectiveProperties(Group group)
        {
            try
            {
                using var db = GetDatabase(true);
                PopulateGroupEffectiveProperties(db, group);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get populate effective properties from database: " + e.Message, e);
            }
        }

        public int RoomsCount(bool includeDisabled = false)
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<Room>(RoomCollection);
                // Disabled rooms are excluded unless includeDisabled is true.
                return includeDisabled ? col.Count() : col.Count(r => r.Enabled);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of rooms in database: " + e.Message, e);
            }
        }

        public int GroupsCount()
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<Group>(GroupCollection);
                return col.Count();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of groups in database: " + e.Message, e);
            }
        }

        public int UngroupedRoomsCount(bool includeDisabled = false)
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<Room>(RoomCollection);
                // A room counts as ungrouped when its ParentGroup is null. Enabled filtering
                // follows the same flag as RoomsCount.
                return includeDisabled ? col.Count(r => r.ParentGroup == null) : col.Count(r => r.ParentGroup == null && r.Enabled);
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of ungrouped rooms in database: " + e.Message, e);
            }
        }

        public int FacilitiesCount()
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<RoomFacility>(FacilityCollection);
                return col.Count();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of facilities in database: " + e.Message, e);
            }
        }

        public int IssuesCount(bool includeResolved=false)
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<AssetIssue>(IssuesCollection);
                // The unresolved count reads every issue document and counts in memory. The
                // includeResolved path uses the collection's own Count.
                return includeResolved ? col.Count() : col.Query().ToEnumerable().Count(i => !i.Resolved); 
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of issues in database: " + e.Message, e);
            }
        }

        public Dictionary<string, int> RoomUnresolvedIssuesCount(IEnumerable<string> roomIds)
        {
            try
            {
                using var db = GetDatabase(true);
                // Loads facilities with their Issues included, keeps those whose RoomId is in
                // roomIds, and counts each facility's unresolved issues, using 0 when Issues is
                // null. It then groups by RoomId and sums the counts. For example, room r1 with
                // facilities holding 2 and 1 unresolved issues maps to 3.
                var unresolvedCounts = db.GetCollection<RoomFacility>(FacilityCollection).Query().Include(x => x.Issues)
                    .Where(x => roomIds.Contains(x.RoomId)).Select(x =>new { RoomId = x.RoomId,UnresolvedCount= x.Issues !=null? x.Issues.Count(i=>!i.Resolved):0}).ToEnumerable().GroupBy(x => x.RoomId)
                    .ToDictionary(t => t.Key, t => t.Sum(x => x.UnresolvedCount));
                // Requested rooms with no matching facility are added with 0, so every requested
                // id has a key. Repeated ids are harmless because the indexer overwrites.
                foreach (var roomId in roomIds)
                {
                    if(!unresolvedCounts.ContainsKey(roomId))
                        unresolvedCounts[roomId] = 0;
                }
                return unresolvedCounts;
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of issues in rooms in database: " + e.Message, e);
            }
        }

        public int ProfilesCount()
        {
            try
            {
                using var db = GetDatabase(true);
                // Returns the document count of the profile collection with no filtering.
                var col = db.GetCollection<MediaProfile>(ProfileCollection);
                return col.Count();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of profiles in database: " + e.Message, e);
            }
        }

        public int TagsCount()
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<Tag>(TagCollection);
                return col.Count();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of tags in database: " + e.Message, e);
            }
        }

        public int MediaCount()
        {
            try
            {
                using var db = GetDatabase(true);
                // Counts every stored media entry, with no filter applied.
                var col = db.GetCollection<Media>(MediaCollection);
                return col.Count();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of media in database: " + e.Message, e);
            }
        }

        public int ThemeSettingsCount()
        {
            try
            {
                using var db = GetDatabase(true);
                var col = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);
                return col.Count();
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to get count of theme settings in database: " + e.Message, e);
            }
        }

        /// <summary>
        /// When the in-memory database _dbMem exists, its LastModifiedUtc is used. Otherwise this
        /// falls back to the UTC last write time of DbFile on disk.
        /// </summary>
        public DateTime LastUpdate => _dbMem?.LastModifiedUtc ?? File.GetLastWriteTimeUtc(DbFile);

        /// <summary>
        /// Runs under Lock like the other writes, and commits whatever the database overload
        /// changed. A LiteException is wrapped in the store's own exception type.
        /// </summary>
        public void TidyIssues()
        {
            try
            {
                lock (Lock)
                {
                    using var db = GetDatabase();
                    TidyIssues(db);
                    db.Commit();
                }
            }
            catch (LiteException e)
            {
                throw new RoomFacilitiesDataStoreException("Failed to Tidy Asset Issues in database: " + e.Message, e);
            }
        }


        #endregion
    }
}
