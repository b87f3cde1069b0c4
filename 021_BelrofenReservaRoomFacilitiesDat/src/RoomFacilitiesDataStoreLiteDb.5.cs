/*
 * CRUD and lookup helpers for media profiles, media items and theme settings stored in LiteDB,
 * plus tag resolution used before those records are written. Every method works on a LiteDatabase
 * passed in and opens its collection by name, so the caller decides the database's lifetime.
 * Profile and theme-settings writes first reject a case-insensitive name clash, then resolve tags
 * through ValidateTags and groups through ValidateGroups, then write. Adds and updates set the
 * timestamps here and return the entry read back from the collection. Making a profile default
 * clears the flag on another default profile found in the same collection.
 */
using LiteDB;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Semver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.RoomFacilities.Data
{
    internal partial class RoomFacilitiesDataStoreLiteDb : IRoomFacilitiesDataStore, IDisposable
    {
        #region media profile

        /// <summary>
        /// Returns null for null input and throws ItemExistsException when a stored profile has the
        /// same name ignoring case, so "Lobby" clashes with "LOBBY". Tags and groups are resolved
        /// before insert so the stored references carry IDs.
        /// </summary>
        static MediaProfile AddProfile(LiteDatabase db, MediaProfile profile)
        {
            if (profile == null)
                return null;
            var col = db.GetCollection<MediaProfile>(ProfileCollection);
            if (col.Exists(t => t.Name.Equals(profile.Name, StringComparison.OrdinalIgnoreCase)))
                throw new ItemExistsException("Profile already exists: " + profile.Name);
            profile.Tags = ValidateTags(db, profile);
            profile.Groups = ValidateGroups(db, profile);
            // Any Id the caller supplied is overwritten with a new ObjectId string, and both dates
            // below share one timestamp.
            profile.Id = ObjectId.NewObjectId().ToString();
            var timestamp = DateTime.UtcNow;
            profile.CreationDate = profile.ModifiedDate = timestamp;
            var profileId = col.Insert(profile);
            // Insert yields the new key; an empty key is treated as a failed insert and reaches
            // the exception at the end.
            if (!string.IsNullOrEmpty(profileId))
            {
                if (profile.IsDefault)
                {
                    // The new profile is already stored as default, so it is excluded by Id;
                    // FindOne clears only the first other default it finds, stamped with the same
                    // timestamp as the insert.
                    var def = col.FindOne(p => p.IsDefault && p.Id != profileId);
                    if (def != null)
                    {
                        def.IsDefault = false;
                        def.ModifiedDate = timestamp;
                        col.Update(def);
                    }
                }
                // Reading back returns the stored document rather than the caller's object.
                return col.FindById(profileId);
            }
            throw new RoomFacilitiesDataStoreException("Failed to add profile entry to database");
        }

        /// <summary>
        /// Looks the entry up by Id and throws ItemNotFoundException if it is absent.
        /// </summary>
        static MediaProfile UpdateProfile(LiteDatabase db, MediaProfile profile)
        {
            if (profile == null)
                return null;
            var col = db.GetCollection<MediaProfile>(ProfileCollection);
            var entry = col.FindOne(t => t.Id == profile.Id);
            if (entry == null)
                throw new ItemNotFoundException($"Profile not found {profile.Name} (ID: {profile.Id})");
            // The clash check runs only when the name changes ignoring case, so renaming "lobby"
            // to "Lobby" skips it and cannot collide with itself.
            if (!profile.Name.Equals(entry.Name, StringComparison.OrdinalIgnoreCase))
            {
                if (col.Exists(t => t.Name.Equals(profile.Name, StringComparison.OrdinalIgnoreCase)))
                    throw new ItemExistsException("Profile already exists: " + profile.Name);
            }
            // A default profile cannot be demoted directly; the flag only moves when another
            // profile is saved as default, which clears it here.
            if (entry.IsDefault && !profile.IsDefault)
                throw new InvalidOperationException("Can't unset profile as default. Assign another to default first");
            profile.Tags = ValidateTags(db, profile);
            profile.Groups = ValidateGroups(db, profile);
            // CreationDate always comes from the stored entry, so a caller cannot change it
            // through an update.
            profile.CreationDate = entry.CreationDate;
            profile.ModifiedDate = DateTime.UtcNow;
            var result = col.Update(profile);
            if (result)
            {
                // Same hand-over as in AddProfile: after this profile is saved as default, the
                // first other default profile found loses its flag.
                if (profile.IsDefault)
                {
                    var def = col.FindOne(p => p.IsDefault && p.Id != profile.Id);
                    if (def != null)
                    {
                        def.IsDefault = false;
                        def.ModifiedDate = DateTime.UtcNow;
                        col.Update(def);
                    }
                }
                return col.FindById(profile.Id);
            }
            throw new RoomFacilitiesDataStoreException("Failed to update profile entry in database");
        }

        /// <summary>
        /// Without force the default profile cannot be deleted; with force it is removed and no
        /// other profile is promoted here.
        /// </summary>
        static void DeleteProfile(LiteDatabase db, string profileId, bool force)
        {
            var col = db.GetCollection<MediaProfile>(ProfileCollection);
            var entry = col.FindById(profileId);
            if (entry == null)
                throw new ItemNotFoundException("Profile with specified ID not found");
            if (entry.IsDefault && !force)
                throw new InvalidOperationException("Cannot delete default profile");
            col.Delete(entry.Id);
        }

        static IEnumerable<MediaProfile> GetProfiles(LiteDatabase db, string parentGroupId = null)
        {
            var col = db.GetCollection<MediaProfile>(ProfileCollection);
            // Include loads the referenced tag and group documents, so returned profiles carry
            // full Tags and Groups rather than bare references.
            var query = col.Include(x => x.Tags).Include(x => x.Groups).Query();
            // A null or empty parentGroupId returns every profile; otherwise only profiles with a
            // group whose Id matches are kept.
            if (!string.IsNullOrEmpty(parentGroupId))
            {
                query = query.Where(p => p.Groups.Select(g => g.Id).Any(i => i == parentGroupId));
            }
            return query.ToList();
        }

        static MediaProfile FindProfile(LiteDatabase db, string profileId)
        {
            var col = db.GetCollection<MediaProfile>(ProfileCollection);
            return col.Include(x => x.Tags).Include(x => x.Groups).FindById(profileId);
        }

        #endregion

        #region media

        /// <summary>
        /// Uniqueness is the pair of name ignoring case and exact version: "Intro" 1.0.0 and
        /// "intro" 1.1.0 can both exist, but "intro" 1.0.0 clashes with "Intro" 1.0.0. Media has no
        /// tag or group resolution.
        /// </summary>
        static Media AddMedia(LiteDatabase db, Media media)
        {
            if (media == null)
                return null;
            var col = db.GetCollection<Media>(MediaCollection);
            if (col.Exists(m => m.Name.Equals(media.Name, StringComparison.OrdinalIgnoreCase) && m.Version == media.Version))
                throw new ItemExistsException($"Media already exists: {media.Name} - {media.Version}");
            media.Id = ObjectId.NewObjectId().ToString();
            media.CreationDate = media.ModifiedDate = DateTime.UtcNow;
            var mediaId = col.Insert(media);
            if (!string.IsNullOrEmpty(mediaId))
                return col.FindById(mediaId);
            throw new RoomFacilitiesDataStoreException("Failed to add media entry to database");
        }

        static Media UpdateMedia(LiteDatabase db, Media media)
        {
            if (media == null)
                return null;
            var col = db.GetCollection<Media>(MediaCollection);
            var entry = col.FindOne(m => m.Id == media.Id);
            if (entry == null)
                throw new ItemNotFoundException($"Media not found {media.Name} (ID: {media.Id})");
            // Name is compared with exact case here, unlike the insert check, so even a change of
            // case alone is rejected.
            if (media.Name != entry.Name)
                throw new ArgumentException("Cannot change Name");
            // Together with the name check, this keeps the name and version pair that AddMedia
            // made unique fixed after insert.
            if (media.Version != entry.Version)
                throw new ArgumentException("Cannot change Version");
            media.CreationDate = entry.CreationDate;
            media.ModifiedDate = DateTime.UtcNow;
            var result = col.Update(media);
            if (result)
                return col.FindById(media.Id);
            throw new RoomFacilitiesDataStoreException("Failed to update media entry in database");
        }

        static void DeleteMedia(LiteDatabase db, string mediaId)
        {
            var col = db.GetCollection<Media>(MediaCollection);
            var entry = col.FindById(mediaId);
            if (entry == null)
                throw new ItemNotFoundException("Media with specified ID not found");
            col.Delete(entry.Id);
        }

        static IEnumerable<Media> GetMedia(LiteDatabase db)
        {
            var col = db.GetCollection<Media>(MediaCollection);
            // Returns every media entry with no filter and no included references.
            return col.FindAll();
        }

        static Media FindMedia(LiteDatabase db, string mediaId)
        {
            var col = db.GetCollection<Media>(MediaCollection);
            return col.FindById(mediaId);
        }

        static Media FindMedia(LiteDatabase db, string name, SemVersion version)
        {
            var col = db.GetCollection<Media>(MediaCollection);
            // Matches the name ignoring case and the version exactly, the same pair AddMedia keeps
            // unique; returns null when nothing matches.
            return col.FindOne(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && m.Version == version);
        }

        #endregion

        #region theme settings

        /// <summary>
        /// Works like AddProfile (null in gives null out, case-insensitive name clash, tag and
        /// group resolution, new Id, shared timestamps) but has no default flag to hand over.
        /// </summary>
        static ThemeSettings AddThemeSettings(LiteDatabase db, ThemeSettings settings)
        {
            if (settings == null)
                return null;
            var col = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);
            if (col.Exists(t => t.Name.Equals(settings.Name, StringComparison.OrdinalIgnoreCase)))
                throw new ItemExistsException("Settings already exists: " + settings.Name);
            settings.Tags = ValidateTags(db, settings);
            settings.Groups = ValidateGroups(db, settings);
            settings.Id = ObjectId.NewObjectId().ToString();
            settings.CreationDate = settings.ModifiedDate = DateTime.UtcNow;
            var settingsId = col.Insert(settings);
            if (!string.IsNullOrEmpty(settingsId))
            {
                return col.FindById(settingsId);
            }
            throw new RoomFacilitiesDataStoreException("Failed to add theme settings entry to database");
        }

        static ThemeSettings UpdateThemeSettings(LiteDatabase db, ThemeSettings settings)
        {
            if (settings == null)
                return null;
            var col = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);
            // Missing IDs throw ItemNotFoundException; the rename clash check below only runs when
            // the name changes ignoring case.
            var entry = col.FindOne(m => m.Id == settings.Id);
            if (entry == null)
                throw new ItemNotFoundException("Settings not found ID: " + settings.Id);
            if (!settings.Name.Equals(entry.Name, StringComparison.OrdinalIgnoreCase))
            {
                if (col.Exists(t => t.Name.Equals(settings.Name, StringComparison.OrdinalIgnoreCase)))
                    throw new ItemExistsException("Settings already exists: " + settings.Name);
            }
            settings.Tags = ValidateTags(db, settings);
            settings.Groups = ValidateGroups(db, settings);
            // The stored creation date is kept and only the modified date moves forward.
            settings.CreationDate = entry.CreationDate;
            settings.ModifiedDate = DateTime.UtcNow;
            var result = col.Update(settings);
            if (result)
                return col.FindById(settings.Id);
            throw new RoomFacilitiesDataStoreException("Failed to update theme settings entry in database");
        }

        static void DeleteThemeSettings(LiteDatabase db, string settingsId)
        {
            var col = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);
            var entry = col.FindById(settingsId);
            if (entry == null)
                throw new ItemNotFoundException("Settings with specified ID not found");
            col.Delete(entry.Id);
        }

        static IEnumerable<ThemeSettings> GetThemeSettings(LiteDatabase db, string parentGroupId = null)
        {
            var col = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);
            // As in GetProfiles, tags and groups are loaded in full and an empty parentGroupId
            // returns everything.
            var query = col.Include(x => x.Tags).Include(x => x.Groups).Query();
            if (!string.IsNullOrEmpty(parentGroupId))
            {
                query = query.Where(t => t.Groups.Select(g => g.Id).Any(i => i == parentGroupId));
            }
            return query.ToList();
        }

        static ThemeSettings FindThemeSettings(LiteDatabase db, string settingsId)
        {
            var col = db.GetCollection<ThemeSettings>(ThemeSettingsCollection);
            return col.Include(x => x.Tags).Include(x => x.Groups).FindById(settingsId);
        }

        #endregion

        #region tag

        /// <summary>
        /// Returns null for null input. Drops null and empty names, removes duplicates ignoring
        /// case while keeping the first spelling, and creates a tag entry for each name not yet
        /// stored; ["Red", "red", "", "Blue"] yields ["Red", "Blue"].
        /// </summary>
        static IList<string> ValidateTags(LiteDatabase db, IEnumerable<string> tags)
        {
            if (tags == null)
                return null;
            var col = db.GetCollection<Tag>(TagCollection);
            var result = new List<string>();
            foreach (var tag in tags.Where(t => t != null && !string.IsNullOrEmpty(t)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(tag))
                {
                    if (!col.Exists(t => t.Name.Equals(tag, StringComparison.OrdinalIgnoreCase)))
                        AddTag(db, new() { Name = tag });
                }
                result.Add(tag);
            }
            return result;
        }

        /// <summary>
        /// Resolves tag objects to stored tags: a tag with an Id must already exist or
        /// ItemNotFoundException is thrown; a tag with only a name takes the Id of a stored tag
        /// with that name ignoring case, or of a newly added one.
        /// </summary>
        static IList<Tag> ValidateTags<T>(LiteDatabase db, T items) where T : ITagAssignedItem
        {
            if (items.Tags == null)
                return null;
            var col = db.GetCollection<Tag>(TagCollection);
            var result = new List<Tag>();
            foreach (var tag in items.Tags)
            {
                if (!string.IsNullOrEmpty(tag.Id))
                {
                    if (!col.Exists(t => t.Id == tag.Id))
                        throw new ItemNotFoundException("Tag ID does not exist: " + tag.Id);
                }
                else if (!string.IsNullOrEmpty(tag.Name))
                {
                    var entry = col.FindOne(t => t.Name.Equals(tag.Name, StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                        tag.Id = AddTag(db, tag)?.Id;
                    else
                        tag.Id = entry.Id;
                }
                // Tags with neither Id nor name are added unchanged, with an empty Id.
                result.Add(tag);
            }
            // Duplicates collapse by Id with the first kept: {Name "Red"} and {Name "red"} resolve
            // to the same stored Id and leave one entry, and tags without an Id collapse into one
            // as well.
            return result.DistinctBy(t => t.Id).ToList();
        }

        #endregion
    }
}
