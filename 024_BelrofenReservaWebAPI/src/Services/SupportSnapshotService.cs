/*
 * Builds a support archive. It writes a system info file into the app data folder and collects
 * pairs of source path and archive path for config, data store, demo, licence and log files. It
 * then zips those files into a temporary file and copies that file to the caller's stream.
 * AssembleFileList decides what goes in and where it goes. CreateSnapshot writes sysinfo.json
 * first because the list always includes it. Failures from file access or zipping reach callers as
 * SupportSnapshotException, and GetFilename supplies a name for the download.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class SupportSnapshotService
    {
        private readonly DataStoreConfiguration _dataStoreConfig;
        private readonly LicenceConfiguration _licenceConfig;
        private readonly IConfiguration _config;

        /// <summary>
        /// Folder roots come from configuration keys and are made absolute, so relative settings
        /// resolve against the process's current directory.
        /// </summary>
        private string AppDataPath => Path.GetFullPath(_config["appDataPath"] ?? "");

        private string LogPath => Path.GetFullPath(_config["logPath"] ?? "");

        /// <summary>
        /// The demo folder always sits directly under the app data folder.
        /// </summary>
        private string DemoPath => Path.GetFullPath(Path.Combine(AppDataPath, "demo"));

        private string LicencePath => Path.GetFullPath(_licenceConfig.LicencePath);

        public SupportSnapshotService(IOptions<DataStoreConfiguration> dataStoreConfig,
            IOptions<LicenceConfiguration> licenceConfig,
            IConfiguration config)
        {
            _dataStoreConfig = dataStoreConfig.Value;
            _licenceConfig = licenceConfig.Value;
            _config = config;
        }

        public async Task CreateSnapshot(Stream outputStream,
            CancellationToken cancellationToken)
        {
            Log.Information("Creating support snapshot");

            try
            {
                // System configuration
                var sysInfoFile = Path.Combine(AppDataPath, "sysinfo.json");
                // This must run before the list is built, because AssembleFileList adds
                // sysinfo.json without checking that it exists.
                SystemInfo.GenerateSystemInfoFile(sysInfoFile);

                var files = AssembleFileList();

                // The archive is staged in a temp file opened with DeleteOnClose, so the file is
                // removed when this using block disposes the stream, including when zipping or
                // copying throws.
                using (var tempFile = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete, 4096, FileOptions.DeleteOnClose))
                {
                    await ZipUtils.ZipFiles(tempFile, files, cancellationToken);

                    // Stream the content to the request
                    tempFile.Position = 0;
                    // The position is rewound just before this copy so the output starts at the
                    // first byte of the archive rather than where writing left off.
                    await tempFile.CopyToAsync(outputStream, cancellationToken);
                }
            }
            catch (SystemException ex)
            {
                // SystemException covers IO and access errors and also OperationCanceledException,
                // so a cancelled request surfaces as SupportSnapshotException too.
                Log.Error(ex, "Failed to create support snapshot");
                throw new SupportSnapshotException("Failed to create support snapshot", ex);
            }
            catch (ZipUtils.ZipUtilsException ex)
            {
                Log.Error(ex, "Failed to create support snapshot");
                throw new SupportSnapshotException("Failed to create support snapshot", ex);
            }
        }

        /// <summary>
        /// Returns pairs of an absolute source path and a path relative to the archive root. A
        /// section whose folder is missing adds nothing. Only the config candidates are checked for
        /// existence; single-file stores and sysinfo.json are added unchecked.
        /// </summary>
        private List<(string sourcePath, string destinationPath)> AssembleFileList()
        {
            var result = new List<(string sourcePath, string destinationPath)>();
            var supportFilesFolderRoot = AppDataPath;

            // Add system config files
            TryAddConfigFile(new string[] {
                Path.Combine(supportFilesFolderRoot, "config", "config.json"),
                "appsettings.Development.json",
                "appsettings.json"
            }, result);
            result.Add((Path.Combine(supportFilesFolderRoot, "sysinfo.json"), "sysinfo.json"));

            // Stores whose key matches this list, in any casing, are left out of the archive, as
            // are stores with no DataStoreName.
            var excludeStores = new[]
            {
                "users",
                "credentials"
            };

            // Stores
            var dataStores = _dataStoreConfig.DataStores
                .Where(i => !excludeStores.Contains(i.Key.ToLowerInvariant()) && !string.IsNullOrEmpty(i.Value.DataStoreName));
            foreach (var storeConfig in dataStores)
            {
                // The file cases below read DataStoreName from the settings that ExpandPaths
                // returns for the app data root, not from the raw configuration entry.
                var dataStore = storeConfig.Value.ExpandPaths(supportFilesFolderRoot);

                // Only File and FileStore stores contribute files; stores of any other type are
                // skipped.
                switch (dataStore.DataStoreType)
                {
                    case DataStoreType.File:
                        {
                            var filename = dataStore.DataStoreName;
                            // A single-file store keeps its file name. It goes under cache when
                            // its key is events in any casing, and under config otherwise.
                            var destDir = IsCacheStore(storeConfig.Key) ? "cache" : "config";
                            result.Add((filename, Path.Combine(destDir, Path.GetFileName(filename))));
                            break;
                        }
                    case DataStoreType.FileStore:
                        {
                            var fileStorePath = Path.GetFullPath(dataStore.DataStoreName);
                            if (Directory.Exists(fileStorePath))
                            {
                                // Archive paths keep the layout below the store root. For root
                                // /data/fs, the file /data/fs/a/b.txt becomes fileStore/a/b.txt on
                                // a system whose separator is /.
                                result.AddRange(Directory.EnumerateFiles(fileStorePath, "*.*", SearchOption.AllDirectories)
                                    .Select(f => (f, Path.Combine("fileStore", f.Replace($"{fileStorePath}{Path.DirectorySeparatorChar}", ""))))
                                    .Select(c => (c.f, c.Item2)));
                            }

                            break;
                        }
                }
            }

            // Demo contents
            var demoRoot = DemoPath;
            if (Directory.Exists(demoRoot))
            {
                // The demo and licence folders are read one level deep only, so subfolders are not
                // included.
                result.AddRange(Directory.EnumerateFiles(demoRoot)
                        .Select(f => (f, Path.Combine("demo", Path.GetFileName(f)))));
            }

            // Licence files
            var sourceFilePath = LicencePath;
            if (Directory.Exists(sourceFilePath))
            {
                result.AddRange(Directory.EnumerateFiles(sourceFilePath)
                        .Select(f => (f, Path.Combine("licence", Path.GetFileName(f)))));
            }

            // Logs
            var sourceLogFilePath = LogPath;
            if (Directory.Exists(sourceLogFilePath))
            {
                // The *.log* pattern picks up both app.log and rolled names such as app.log.1.
                result.AddRange(Directory.EnumerateFiles(sourceLogFilePath, "*.log*")
                        .Select(f => (f, Path.Combine("logs", Path.GetFileName(f)))));
            }

            return result;
        }

        /// <summary>
        /// Tries the candidates in order and adds only the first one that exists, always stored as
        /// config/config.json. If none exists, nothing is added. In the call above, the app data
        /// config wins over appsettings.Development.json, which wins over appsettings.json; those
        /// two are resolved against the current directory.
        /// </summary>
        private static void TryAddConfigFile(IList<string> configFiles, List<(string sourcePath, string destinationPath)> files)
        {
            var added = false;
            for (int i = 0; i < configFiles.Count && !added; i++)
            {
                var file = configFiles[i];
                if (File.Exists(file))
                {
                    files.Add((file, Path.Combine("config", "config.json")));
                    added = true;
                }
            }
        }

        /// <summary>
        /// Builds the download name from the product name, the version and the current time in the
        /// given zone, falling back to the local zone when the zone is null. For the product "My
        /// Product" the name reads my-product-{version}-{timestamp}-support-snap-shot.zip.
        /// </summary>
        public string GetFilename(TimeZoneInfo timeZone)
        {
            var snapshotTime = TimeZoneInfo.ConvertTime(DateTime.Now, timeZone ?? TimeZoneInfo.Local);

            // K writes an offset such as +01:00 for the local zone and Z for UTC. Converting to
            // any other zone gives an unspecified kind, so no offset appears. Colons become dots,
            // so +01:00 turns into +01.00.
            var snapshotTimestamp = snapshotTime.ToString("yyyy-MM-dd_HH.mmK").Replace(":", ".");
            var productName = ProductInfo.ProductName.Replace(' ', '-').ToLower();
            return FormattableString.Invariant($"{productName}-{ProductInfo.VersionNumber}-{snapshotTimestamp}-support-snap-shot.zip");
        }

        private static bool IsCacheStore(string storeName) => storeName.ToLowerInvariant() == "events";

        /// <summary>
        /// Wraps the underlying failure as InnerException, so callers catch a single type whatever
        /// failed.
        /// </summary>
        public class SupportSnapshotException : Exception
        {
            public SupportSnapshotException()
            { }

            public SupportSnapshotException(string message) : base(message)
            { }

            public SupportSnapshotException(string message, Exception innerException) : base(message, innerException)
            { }
        }
    }
}
