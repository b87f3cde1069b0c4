/*
 * Backs up and restores the application's data under the configured app data path. CreateBackup
 * gathers the config file, the data-store files, the demo files and the licence files with
 * AssembleFileList, zips them through a temp file into the caller's stream, and records the backup
 * in backups.log. RestoreBackup reads the licence, demo, fileStore and config folders from an
 * archive and writes each one back with RestoreDirectory. It then clears the cache folder and asks
 * MaintenanceService to restart. The zip folder names used when building a backup are the ones
 * restore looks for.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Belrofen.Common;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Model;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Services
{
    /// <summary>
    /// Service processing backups of datastores, configuration and demo data
    /// </summary>
    public class BackupService
    {

        private readonly DataStoreConfiguration _dataStoreConfig;
        private readonly LicenceConfiguration _licenceConfig;
        private readonly IConfiguration _config;
        private readonly MaintenanceService _maintenanceService;

        /// <summary>
        /// appDataPath must be set, because an empty string makes Path.GetFullPath throw an
        /// ArgumentException.
        /// </summary>
        private string AppDataPath => Path.GetFullPath(_config["appDataPath"] ?? string.Empty);
        private string DemoPath => Path.GetFullPath(Path.Combine(AppDataPath, "demo"));
        private string LicencePath => Path.GetFullPath(_licenceConfig.LicencePath);
        /// <summary>
        /// Each read builds a new Serilog file logger that writes Debug level and above to
        /// backups.log in the app data folder.
        /// </summary>
        private Logger BackupLog => new LoggerConfiguration()
            .WriteTo.File(Path.Combine(AppDataPath, "backups.log"))
            .MinimumLevel.Debug()
            .CreateLogger();

        public BackupService(IOptions<DataStoreConfiguration> dataStoreConfig, IOptions<LicenceConfiguration> licenceConfig, IConfiguration config, MaintenanceService maintenanceService)
        {
            _dataStoreConfig = dataStoreConfig.Value;
            _licenceConfig = licenceConfig.Value;
            _config = config;
            _maintenanceService = maintenanceService;
        }

        public async Task CreateBackup(Stream outputStream, CancellationToken cancellationToken)
        {
            Log.Information("Creating backup");
            // This check is outside the try, so a cancellation here reaches the caller as-is;
            // OperationCanceledException derives from SystemException, so a cancellation inside
            // the try is wrapped in a BackupException.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // Create list of files to backup
                var files = AssembleFileList();
                if (Log.IsEnabled(Serilog.Events.LogEventLevel.Debug))
                    files.ForEach(f => Log.Debug("Backup file: {File}", f.filePath));

                // Write zip to a temp file
                using (var fs = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete, 4096, FileOptions.DeleteOnClose))
                {
                    await ZipUtils.ZipFiles(fs, files, cancellationToken);
                    // Rewind after zipping, or CopyToAsync would start at the end and copy
                    // nothing.
                    fs.Position = 0;

                    await fs.CopyToAsync(outputStream, cancellationToken);
                    // The backup is recorded only after the whole archive has been copied to the
                    // output.
                    LogBackup(DateTime.UtcNow, ProductInfo.VersionNumber);
                }

                return;
            }
            catch (SystemException systemException)
            {
                Log.Error(systemException, "Failed to create backup");
                throw new BackupException("Failed to create backup", systemException);
            }
            catch (ZipUtils.ZipUtilsException zipUtilsException)
            {
                Log.Error(zipUtilsException, "Failed to create backup");
                throw new BackupException("Failed to create backup", zipUtilsException);
            }
        }

        public async Task RestoreBackup(ZipArchive zip, CancellationToken cancellationToken)
        {
            if (zip == null) throw new ArgumentNullException(nameof(zip));
            Log.Information("Restoring backing to {AppDataPath}", AppDataPath);
            cancellationToken.ThrowIfCancellationRequested();

            var licenceFiles = ZipUtils.GetFilesInZippedDirectory(zip, "licence");
            var demoFiles = ZipUtils.GetFilesInZippedDirectory(zip, "demo");
            var fileStoreFiles = ZipUtils.GetFilesInZippedDirectory(zip, "fileStore");
            var configFiles = ZipUtils.GetFilesInZippedDirectory(zip, "config");

            // These names match the config entries AssembleFileList can write. They are dropped
            // from the restore set and also passed as wipe exclusions, so the live settings files
            // are neither overwritten nor deleted.
            var excludeConfigs = new List<string>
            {
                "config.json",
                "appsettings.json",
                "appsettings.Development.json"
            };

            // Exclude these files if present
            configFiles.RemoveAll(e => excludeConfigs.Contains(e.Name));

            cancellationToken.ThrowIfCancellationRequested();

            RestoreDirectory(licenceFiles, "licence", true);
            RestoreDirectory(demoFiles, "demo", true);
            RestoreDirectory(fileStoreFiles, "fileStore", true);
            RestoreDirectory(configFiles, "config", true, excludeConfigs);

            // The cache is cleared after every folder is written and before the restart.
            FileUtils.DeleteFolderRecursive(Path.Combine(AppDataPath, "cache"));

            await _maintenanceService.Restart(cancellationToken);
        }

        private void RestoreDirectory(List<ZipArchiveEntry> entries, string directory, bool wipeDirectory = false, List<string> excludeWipe = null)
        {
            // A section missing from the archive returns here before the wipe, so its existing
            // files on disk are kept.
            if (entries == null || !entries.Any()) return;

            if (string.IsNullOrEmpty(directory))
                throw new ArgumentNullException(nameof(directory));

            var path = Path.GetFullPath(Path.Combine(AppDataPath, directory));
            if (string.IsNullOrEmpty(path))
                throw new InvalidDataException("Restore path empty");

            if (FileUtils.IsSystemOrRootDirectory(path))
                throw new InvalidOperationException("Cannot restore to system or root folder");

            Log.Information("Restoring files to {Path} (wipeDirectory: {WipeDirectory})", path, wipeDirectory);

            try
            {
                if (wipeDirectory)
                {
                    // Wiping happens before any entry is extracted. A failure later in the loop
                    // can therefore leave the folder only partly restored.
                    FileUtils.DeleteFolderRecursive(path, excludeWipe);
                }


                foreach (var entry in entries)
                {
                    // The prefix test uses no separator, so a name such as "demoX/a" also passes
                    // this check; the full-path check below catches it.
                    if (!entry.FullName.StartsWith(directory))
                    {
                        Log.Error("Zip entry has wrong path for directory '{directory}': {zipPath}", directory, entry.FullName);
                        continue;
                    }

                    var target = Path.Combine(AppDataPath, entry.FullName);

                    // Resolved paths must lie inside the target folder. For path /app/demo, the
                    // entry demo/a.txt gives /app/demo/a.txt and passes, while demo/../x.txt
                    // resolves to /app/x.txt and is skipped.
                    if (!Path.GetFullPath(target).StartsWith(path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                    {
                        Log.Error("Zip entry has wrong path for directory '{directory}': {zipPath}", directory, entry.FullName);
                        continue;
                    }

                    var targetDirectory = Path.GetDirectoryName(target);
                    if (!Directory.Exists(targetDirectory))
                        Directory.CreateDirectory(targetDirectory);

                    Log.Debug("Restore file: {File}", target);

                    // ExtractToFile without overwrite throws if the file exists, so any existing
                    // file is deleted first.
                    if (File.Exists(target))
                        File.Delete(target);

                    entry.ExtractToFile(target);
                }
            }
            catch (SystemException systemException)
            {
                Log.Error(systemException, "Failed to restore backup");
                throw new BackupException("Failed to restore backup", systemException);
            }
        }


        /// <summary>
        /// Each tuple pairs a file on disk with its path inside the zip, and these zip paths decide
        /// where RestoreBackup puts the files.
        /// </summary>
        private List<(string filePath, string zipPath)> AssembleFileList()
        {
            var backupFiles = new List<(string filePath, string zipPath)>();
            var appDataPath = AppDataPath;

            // Config
            TryAddConfigFile(new[]
                {
                    Path.Combine(appDataPath, "config", "config.json"),
                    "appsettings.Development.json",
                    "appsettings.json"
                }, backupFiles);

            var dataStoreZipPath = "config";
            // Stores with an empty DataStoreName are skipped, and store types other than LiteDb
            // and FileStore add nothing.
            IEnumerable<KeyValuePair<string, DataStore>> localStores = _dataStoreConfig.DataStores.Where(i => !string.IsNullOrEmpty(i.Value.DataStoreName));
            foreach (var localStore in localStores)
            {
                var expandedStore = localStore.Value.ExpandPaths(appDataPath);
                switch (expandedStore.DataStoreType)
                {
                    case DataStoreType.LiteDb:
                        var file = expandedStore.DataStoreName;
                        // Only the file name is kept, so two LiteDB stores with the same name in
                        // different folders collide in the archive.
                        backupFiles.Add((file, Path.Combine(dataStoreZipPath, Path.GetFileName(file))));
                        break;
                    case DataStoreType.FileStore:
                        var fileStorePath = Path.GetFullPath(expandedStore.DataStoreName);
                        if (Directory.Exists(fileStorePath))
                        {
                            var subFiles = Directory.EnumerateFiles(fileStorePath, "*.*", SearchOption.AllDirectories)
                                .Select(f => (f, Path.Combine("fileStore", f.Replace($"{fileStorePath}{Path.DirectorySeparatorChar}", ""))));

                            backupFiles.AddRange(subFiles.Select(c => (c.f, c.Item2)));
                        }
                        break;
                }
            }

            // Demo and licence folders are listed without recursion, so only their top-level files
            // are backed up.
            if (Directory.Exists(DemoPath))
                backupFiles.AddRange(Directory.EnumerateFiles(DemoPath)
                    .Select(f => (f, Path.Combine("demo", Path.GetFileName(f)))));

            if (Directory.Exists(LicencePath))
                backupFiles.AddRange(Directory.EnumerateFiles(LicencePath)
                    .Select(f => (f, Path.Combine("licence", Path.GetFileName(f)))));

            return backupFiles;
        }

        /// <summary>
        /// Candidates are tried in order and only the first one that exists is added.
        /// </summary>
        private static void TryAddConfigFile(IList<string> configFiles, List<(string filePath, string zipPath)> files)
        {
            var addedConfig = false;
            for (var i = 0; i < configFiles.Count && !addedConfig; i++)
            {
                var file = configFiles[i];
                if (File.Exists(file))
                {
                    // The first candidate, matched by string value, is stored as
                    // config/config.json. Any other candidate keeps its relative name, so
                    // "appsettings.json" becomes config/appsettings.json.
                    if (file == configFiles[0])
                    {
                        files.Add((file, Path.Combine("config", "config.json")));
                    }
                    else
                    {
                        files.Add((file, Path.Combine("config", file)));
                    }

                    addedConfig = true;
                }
            }
        }

        public string GetFilename(TimeZoneInfo timeZone)
        {
            // A null time zone falls back to local time.
            var backupTime = TimeZoneInfo.ConvertTime(DateTime.Now, timeZone ?? TimeZoneInfo.Local);
            // K adds the UTC offset, and colons are replaced so the name is valid on Windows. For
            // example, +02:00 becomes +02.00.
            var time = backupTime.ToString("yyyy-MM-dd_HH.mmK").Replace(":", ".");
            // Spaces become hyphens and the name is lower-cased, so "A B" gives "a-b".
            var product = ProductInfo.ProductName.Replace(' ', '-').ToLower();

            // Invariant formatting keeps the version and time text independent of the current
            // culture.
            return FormattableString.Invariant($"{product}-{ProductInfo.VersionNumber}-{time}-backup.zip");
        }

        private void LogBackup(DateTime backupTime, string productVersion)
        {
            var backupLog = new BackupLog
            {
                BackupTime = backupTime,
                Version = productVersion
            };

            // The log entry is the BackupLog object as JSON, encoded as UTF-8 and then Base64,
            // written as one property.
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(backupLog));
            var logData = Convert.ToBase64String(bytes);
            BackupLog.Information("Log object: {Log}", logData);
        }

        public class BackupException : Exception
        {
            public BackupException() { }
            public BackupException(string message) : base(message) { }
            public BackupException(string message, Exception innerException) : base(message, innerException) { }
        }
    }
}
