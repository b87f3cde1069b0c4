/*
 * Gathers product name and version, runtime, OS, architecture, machine, memory, time zone, culture
 * and MAC address details into one anonymous object, then writes it as indented JSON to the given
 * path after creating its folder. IsWindows only wraps the runtime's platform check.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Belrofen.Common
{
    public static class SystemInfo
    {
        public static bool IsWindows() => OperatingSystem.IsWindows();

        /// <summary>
        /// Writes a JSON snapshot of the machine and product (for support snapshots).
        /// </summary>
        public static void GenerateSystemInfoFile(string path)
        {
            // Members given without a name take their property names, so the JSON keys are
            // MachineName and ProcessorCount.
            var info = new
            {
                Product = ProductInfo.ProductName,
                Version = ProductInfo.VersionNumberAndBuild,
                GeneratedUtc = DateTime.UtcNow,
                OS = RuntimeInformation.OSDescription,
                OSArchitecture = RuntimeInformation.OSArchitecture.ToString(),
                ProcessArchitecture = RuntimeInformation.ProcessArchitecture.ToString(),
                Framework = RuntimeInformation.FrameworkDescription,
                System.Environment.MachineName,
                System.Environment.ProcessorCount,
                WorkingSetBytes = System.Environment.WorkingSet,
                TotalAvailableMemoryBytes = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes,
                TimeZone = TimeZoneInfo.Local.Id,
                Culture = CultureInfo.CurrentCulture.Name,
                UICulture = CultureInfo.CurrentUICulture.Name,
                MacAddresses = NetUtils.GetAllAvailableMacAddresses(),
            };

            // Resolving the full path first means a bare file name yields the current directory
            // instead of an empty folder name. CreateDirectory does nothing when the folder
            // already exists.
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonConvert.SerializeObject(info, Formatting.Indented));
        }
    }
}
