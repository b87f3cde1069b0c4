using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Common
{
    public static class ZipUtils
    {
        public class ZipUtilsException : Exception
        {
            public ZipUtilsException(string message, Exception innerException = null) : base(message, innerException) { }
        }

        /// <summary>
        /// Writes a zip of the files to the stream (left open), each under its zip path. Files
        /// are read shared, so open databases and logs can be added; a file not yet created (a
        /// configured store nothing has opened) is left out.
        /// </summary>
        public static async Task ZipFiles(Stream output, List<(string filePath, string zipPath)> files, CancellationToken cancellationToken)
        {
            using var archive = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true);
            foreach (var (filePath, zipPath) in files.Where(f => File.Exists(f.filePath)))
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    var entry = archive.CreateEntry(zipPath.Replace('\\', '/'), CompressionLevel.Optimal);
                    entry.LastWriteTime = File.GetLastWriteTime(filePath);
                    using var source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                    using var target = entry.Open();
                    await source.CopyToAsync(target, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    throw new ZipUtilsException($"Unable to add {filePath} to zip", e);
                }
            }
        }

        /// <summary>
        /// The file entries under the folder ("dir/..."), not the folder entries themselves.
        /// </summary>
        public static List<ZipArchiveEntry> GetFilesInZippedDirectory(ZipArchive archive, string directory)
        {
            var prefix = directory.Replace('\\', '/').TrimEnd('/') + "/";
            return archive.Entries
                .Where(e => e.FullName.Replace('\\', '/').StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(e.Name))
                .ToList();
        }
    }
}
