/*
 * Serves theme responses for a room list and a media name and version, and registers media
 * packages with their thumbnail images. At startup Initialise reads JSON registration files and
 * passes each to RegisterMedia, which stores decoded thumbnails in the file store and adds the
 * mapped media to the room data store. GetThemeResponse builds a response from the matched
 * ThemeSettings and registered media through GetLegacyThemeResponse, keeps it in the shared app
 * cache and hands back a copy. Cached entries are evicted when the room data store's LastUpdate
 * moves. FetchImageData later fills an image's base64 data and MIME type from the file store.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutoMapper;
using LazyCache;
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Responses.v1;
using Belrofen.Reserva.Model.MediaThemes;
using Semver;
using Serilog;
using Media = Belrofen.Reserva.Model.MediaThemes.Media;
using MediaTheme = Belrofen.Reserva.Model.MediaThemes.Theme;
using Theme = Belrofen.Reserva.MediaAPI.Responses.v1.ThemeResponse;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class ThemesService
    {
        /// <summary>
        /// Matches one character outside word characters and the listed punctuation;
        /// FormatFileIdNamePart replaces each match with an underscore, so "Spa Resort" becomes
        /// "Spa_Resort", and a slash in a name also becomes an underscore instead of adding a
        /// segment to the file id.
        /// </summary>
        private static readonly Regex FileIdRegex = new Regex(@"[^\w|_|-|$|@|!|\+|%|;|\.]", RegexOptions.Compiled);
        /// <summary>
        /// Version 2.0.0; media below this precedence get their two-letter language codes expanded
        /// by FixLegacyLangs.
        /// </summary>
        private readonly Semver.SemVersion Mediav2 = new SemVersion(2);
        private readonly IRoomFacilitiesDataStore _roomData;
        private readonly IFileStore _fileStore;
        private readonly IMapper _mapper;
        private readonly IAppCache _cache;
        /// <summary>
        /// Per cache key, the room data store's LastUpdate value recorded when the key was last
        /// checked; CheckCacheState compares against it to decide on eviction.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _roomDataTimeStamp = new ConcurrentDictionary<string, DateTime>();

        public ThemesService(IRoomFacilitiesDataStore roomData, IFileStore fileStore, IMapper mapper, IAppCache cache)
        {
            _roomData = roomData;
            _fileStore = fileStore;
            _mapper = mapper;
            _cache = cache;
        }

        public void Initialise()
        {
            PreRegisterMedia();
        }

        private void PreRegisterMedia()
        {
            Log.Information("Pre-registering media...");

            // The folder sits beside the entry assembly and must exist, since GetFiles runs
            // outside the per-file try block and a failure there ends the whole pass.
            string mediaDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar + "media_registration";
            string[] files = Directory.GetFiles(mediaDir);

            foreach (string file in files)
            {
                Log.Information("Registering media file: {File}", file);

                string registration = "";
                using (StreamReader sr = File.OpenText(file))
                {
                    try
                    {
                        string s;
                        // The file is concatenated line by line with no separators, then parsed as
                        // one MediaDTO JSON document.
                        while ((s = sr.ReadLine()) != null)
                        {
                            registration += s;
                        }

                        MediaDTO media = JsonConvert.DeserializeObject<MediaDTO>(registration);
                        // Blocks on the async registration, so files are registered one at a time;
                        // a failure in one file is logged and the loop moves on to the next.
                        Log.Information("Registration status: {Status}", RegisterMedia(media).Result);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Error registering media: {Status}", e);
                    }
                }
            }

            Log.Information("Done pre-registering media.");
        }

        public ThemeSettings GetThemeSettings(string roomListId, string mediaName, SemVersion mediaVersion)
        {
            var themeSettings = _roomData.GetThemeSettings(null);
            // Lookup order is settings assigned to the room list, then default settings, then an
            // empty ThemeSettings, so callers never get null.
            return GetMatchingSettings(themeSettings.Where(s => s.IsAssignedRoomList(roomListId)), mediaName, mediaVersion) ??
                   GetMatchingSettings(themeSettings.Where(s => s.IsDefault), mediaName, mediaVersion) ?? new ThemeSettings();
        }

        /// <summary>
        /// Picks in three tiers: the highest-versioned entry for this media name whose version does
        /// not exceed the requested one, then an entry for the name with no version, then an entry
        /// with neither name nor version. E.g. entries for "Lobby" at 1.0.0 and 2.0.0 with a
        /// request for 1.5.0 give the 1.0.0 entry; a request for 0.9.0 falls to the name-only tier.
        /// Returns null when no tier matches.
        /// </summary>
        private ThemeSettings GetMatchingSettings(IEnumerable<ThemeSettings> settings, string mediaName, SemVersion mediaVersion)
        {
            var themeSetting = settings
                // Return settings if we match a specific media version
                .Where(s => !string.IsNullOrEmpty(s.MediaName) && s.MediaName.Equals(mediaName, StringComparison.OrdinalIgnoreCase) && 
                            s.MediaVersion != null && SemVersion.ComparePrecedence(s.MediaVersion, mediaVersion) <= 0)
                .OrderByDescending(s => s.MediaVersion, SemVersion.PrecedenceComparer)
                .FirstOrDefault();
            if (themeSetting != null)
            {
                return themeSetting;
            }

            themeSetting = settings
                // Return settings if we match a specific media name
                .Where(s => !string.IsNullOrEmpty(s.MediaName) && s.MediaName.Equals(mediaName, StringComparison.OrdinalIgnoreCase) && s.MediaVersion == null)
                .FirstOrDefault();
            if (themeSetting != null)
            {
                return themeSetting;
            }

            themeSetting = settings
                // Return settings if we don't have a searchable media name
                .Where(s => string.IsNullOrEmpty(s.MediaName) && s.MediaVersion == null)
                .FirstOrDefault();
            return themeSetting;
        }

        public Theme GetThemeResponse(string roomListId, string mediaName, SemVersion mediaVersion)
        {
            // the service isn't a singleton but the cache is and the config won't change, so we can cache these passive responses
            // Each caller gets its own copy, as the controller writes the checksum and image data into it.
            var cached = CacheGetOrAdd($"GetLegacyThemeResponse-{roomListId}-{mediaName}-{mediaVersion}", () => GetLegacyThemeResponse(roomListId, mediaName, mediaVersion));
            // The JSON round trip copies nested objects too, including the Images dictionary, so
            // nothing written to the result reaches the cached instance.
            return JsonConvert.DeserializeObject<Theme>(JsonConvert.SerializeObject(cached));
        }
        
        /// <summary>
        /// mediaVersion must be non-null when no media is found, since its ToString and precedence
        /// comparison are used below.
        /// </summary>
        private Theme GetLegacyThemeResponse(string roomListId, string mediaName, SemVersion mediaVersion)
        {
            string description = "";
            Media media = _roomData.FindMedia(mediaName, mediaVersion);
            if (media != null)
            {
                // fix up name case etc
                mediaName = media.Name;
                // When the media is registered, its stored name, version and description replace
                // the request values, and these are what the settings lookup and the response use.
                mediaVersion = media.Version;
                description = media.Description;
            }

            ThemeSettings settings = GetThemeSettings(roomListId, mediaName, mediaVersion);

            var themeResponse = new Theme
            {
                Api = "theme",
                ApiVersion = "1.0",
                Name = settings.Name,
                Media = new Theme.Detail
                {
                    Name = mediaName,
                    Version = mediaVersion.ToString(),
                    Description = description
                },
                Images = new Dictionary<string, Theme.ImageDetail>(),
                LastModified = settings.ModifiedDate
            };

            if (settings.HasLanguageSettings())
            {
                themeResponse.Language = new Theme.LanguageDetail();
                themeResponse.Language.PrimaryLanguage = settings.PrimaryLanguage;
                if (settings.Languages != null && settings.Languages.Any())
                {
                    // The list is sorted before the legacy fix-up, so the order follows the short
                    // codes.
                    themeResponse.Language.LanguageList = settings.Languages.OrderBy(l => l).ToList();
                }

                // old clients only understands the legacy language codes
                if (mediaVersion.ComparePrecedenceTo(Mediav2) < 0)
                {
                    // E.g. a 1.4.0 client gets "ja" as "ja-JP"; 2.0.0 and above keep the codes as
                    // stored.
                    FixLegacyLangs(themeResponse.Language);
                }
            }

            // Variables is set only when a clock position or status colours exist; otherwise it
            // stays unset.
            if (settings.ClockPosition.HasValue || settings.StatusColours != null)
            {
                themeResponse.Variables = new ThemeVariables
                {
                    ClockPosition = settings.ClockPosition,
                    StatusColours = settings.StatusColours
                };
            }

            Theme.ImageDetail imageDetail = new Theme.ImageDetail
            {
                Use = "use_media"
            };
            // Outcomes: empty LogoId or "use_media" keeps use_media, "no_logo" gives no_logo, an
            // id present in the file store gives use_supplied with its file id and date, and an id
            // missing from the store also ends as use_media.
            if (!string.IsNullOrEmpty(settings.LogoId) && settings.LogoId != "use_media")
            {
                if (settings.LogoId == "no_logo")
                {
                    imageDetail.Use = "no_logo";
                }
                else
                {
                    if (_fileStore.Exists(settings.LogoId))
                    {
                        // note: the 'supplied' filedata is in the filestore and will be added to the image via middleware

                        imageDetail.FileId = settings.LogoId;
                        imageDetail.ModifiedDate = _fileStore.GetLastModified(settings.LogoId);
                        imageDetail.Use = "use_supplied";
                    }
                }
            }
            themeResponse.Images.Add("logo", imageDetail);

            if (!string.IsNullOrEmpty(settings.SelectedTheme))
            {
                // With registered media that lists themes, the selected theme is emitted only when
                // a theme of that name exists, matched ignoring case, using the media's spelling
                // and description; without such a list the selected name is passed through as is.
                if (media?.Themes != null)
                {
                    MediaTheme theme = media.Themes.FirstOrDefault(t => t.Name.Equals(settings.SelectedTheme, StringComparison.OrdinalIgnoreCase));
                    if (theme != null)
                    {
                        themeResponse.Theme = new Theme.Detail
                        {
                            Name = theme.Name,
                            Description = theme.Description
                        };
                    }
                }
                else
                {
                    // NB legacy
                    themeResponse.Theme = new Theme.Detail { Name = settings.SelectedTheme };
                }
            }

            return themeResponse;
        }

        /// <summary>
        /// Rewrites "ja" and "pl" to their regional forms in both the primary language and the
        /// list, in place; other codes are left alone.
        /// </summary>
        private static void FixLegacyLangs(Theme.LanguageDetail lang)
        {
            switch (lang.PrimaryLanguage)
            {
                case "ja": lang.PrimaryLanguage = "ja-JP"; break;
                case "pl": lang.PrimaryLanguage = "pl-PL"; break;
            }

            if (lang.LanguageList != null)
            {
                for (int i = 0; i < lang.LanguageList.Count; ++i)
                {
                    switch (lang.LanguageList[i])
                    {
                        case "ja": lang.LanguageList[i] = "ja-JP"; break;
                        case "pl": lang.LanguageList[i] = "pl-PL"; break;
                    }
                }
            }
        }

        /// <summary>
        /// A duplicate name and version returns a status message instead of throwing; an unparsable
        /// version string throws from Parse.
        /// </summary>
        public async Task<string> RegisterMedia(MediaDTO media)
        {
            SemVersion version = SemVersion.Parse(media.Version, SemVersionStyles.Any);
            // The version is normalised before the duplicate check and the file ids, so "1.2" is
            // stored and matched as "1.2.0".
            media.Version = version.ToString();
            Media mediaMatch = _roomData.FindMedia(media.Name, version);
            if (mediaMatch != null)
            {
                return $"Media '{media.Name}', version '{media.Version}' already registered";
            }

            // Thumbnails are stored before AddMedia so the ThumbnailFileId set on each theme is
            // carried into the mapped Media.
            foreach (ThemeDTO theme in media.Themes)
            {
                // add the images to the filestore
                if (theme.Thumbnail != null && !string.IsNullOrEmpty(theme.Thumbnail.MimeType) && !string.IsNullOrEmpty(theme.Thumbnail.Base64Data))
                {
                    FileExtensionContentTypeProvider typeProvider = new FileExtensionContentTypeProvider();
                    // The extension comes from the first known mapping for the MIME type; with no
                    // match the key is null and the name is just "thumbnail_file".
                    string extension = typeProvider.Mappings.FirstOrDefault(m => m.Value.Equals(theme.Thumbnail.MimeType, StringComparison.OrdinalIgnoreCase)).Key;
                    string filename = "thumbnail_file" + extension;

                    // E.g. media "Spa Resort" 1.2.0 with theme "Blue" gives
                    // "$/media/Spa_Resort/1.2.0/Blue/thumbnail/thumbnail_file" followed by the
                    // extension.
                    string fileId = string.Join("/", "$", "media", FormatFileIdNamePart(media.Name), media.Version, FormatFileIdNamePart(theme.Name), "thumbnail", filename);
                    await StoreImageData(fileId, theme.Thumbnail.Base64Data).ConfigureAwait(false);
                    theme.ThumbnailFileId = fileId;
                }
            }

            _roomData.AddMedia(_mapper.Map<Media>(media));

            return $"Media '{media.Name}', version '{media.Version}' successfully registered";
        }

        /// <summary>
        /// Null or empty names are returned unchanged.
        /// </summary>
        private static string FormatFileIdNamePart(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return FileIdRegex.Replace(name, "_");
            }

            return name;
        }

        public async Task StoreImageData(string fileId, string base64data)
        {
            // Decoding is lazy: the decoded bytes are produced through the CryptoStream as the
            // file store reads it.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(base64data)))
            {
                using (FromBase64Transform fromBase64Transform = new FromBase64Transform())
                {
                    using (CryptoStream cs = new CryptoStream(ms, fromBase64Transform, CryptoStreamMode.Read))
                    {
                        await _fileStore.AddFile(fileId, cs).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// A null image or empty FileId returns without change; a read failure is logged and leaves
        /// the image without data.
        /// </summary>
        public async Task FetchImageData(Theme.ImageDetail image)
        {
            if (string.IsNullOrEmpty(image?.FileId))
            {
                return;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ToBase64Transform toBase64Transform = new ToBase64Transform())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, toBase64Transform, CryptoStreamMode.Write))
                        {
                            await _fileStore.GetFile(image.FileId, cs).ConfigureAwait(false);
                            await cs.FlushAsync().ConfigureAwait(false);
                            // FlushFinalBlock writes the last partial block with its padding;
                            // without it the base64 text would be cut short.
                            cs.FlushFinalBlock();

                            // Rewinds the buffer so the reader starts at the encoded text.
                            ms.Position = 0;
                            using (StreamReader sr = new StreamReader(ms))
                            {
                                FileExtensionContentTypeProvider mimeTypeProvider = new FileExtensionContentTypeProvider();
                                // The MIME type comes from the file id's extension; an id without
                                // a known one gets application/octet-stream.
                                if (!mimeTypeProvider.TryGetContentType(image.FileId, out string mimeType))
                                {
                                    mimeType = "application/octet-stream";
                                }

                                string base64Data = await sr.ReadToEndAsync().ConfigureAwait(false);

                                image.Base64Data = base64Data;
                                image.MimeType = mimeType;
                            }
                        }
                    }
                }
            }
            catch(FileNotFoundException fe)
            {
                Log.Error(fe, "File not found for {FileId}", image.FileId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Failed to fetch image file for {FileId}", image.FileId);
            }
        }

        private T CacheGetOrAdd<T>(string key, Func<T> addItemFactory)
        {
            CheckCacheState(key);
            return _cache.GetOrAdd(key, addItemFactory);
        }

        /// <summary>
        /// Records per key the LastUpdate value seen; when the store's value differs, the cached
        /// entry is removed and the new value recorded, while the first check of a key only records
        /// it. E.g. a key checked at update T1, then the store moves to T2: the next call removes
        /// the entry and stores T2.
        /// </summary>
        private void CheckCacheState(string key)
        {
            // If our timestamp hasn't been updated
            DateTime lastUpdate = _roomData.LastUpdate;

            if (_roomDataTimeStamp.TryGetValue(key, out DateTime cacheKeyLastUpdate))
            {
                if (cacheKeyLastUpdate != lastUpdate)
                {
                    _cache.Remove(key);
                    _roomDataTimeStamp.AddOrUpdate(key, lastUpdate, (c, val) => lastUpdate);
                }
            }
            else
            {
                // Cache key doesn't exist but we should add it
                _roomDataTimeStamp.AddOrUpdate(key, lastUpdate, (c, val) => lastUpdate);
            }
        }
    }
    
}
