using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Serilog;

namespace Belrofen.Common
{
    public class CreateDirectoryException : Exception
    {
        public CreateDirectoryException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public static class FileUtils
    {
        private const string MemoryDatabase = ":memory:";

        /// <summary>
        /// Absolute paths and ':memory:' are kept, '~' is the user's home folder, and a relative
        /// path is taken under basePath (under the executable folder when basePath is empty).
        /// </summary>
        public static string ExpandPath(string basePath, string path)
        {
            if (string.IsNullOrEmpty(path) || path == MemoryDatabase)
            {
                return path;
            }

            if (path == "~" || path.StartsWith("~/") || path.StartsWith("~\\"))
            {
                var home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                return Path.GetFullPath(Path.Combine(home, path.Substring(1).TrimStart('/', '\\')));
            }

            if (Path.IsPathRooted(path))
            {
                return Path.GetFullPath(path);
            }

            if (string.IsNullOrEmpty(basePath))
            {
                basePath = AssemblyUtils.GetAssemblyFolderPath(AssemblyUtils.GetAssembly());
            }

            return Path.GetFullPath(Path.Combine(basePath, path));
        }

        /// <summary>
        /// Creates the folder (and its parents) when missing.
        /// </summary>
        /// <param name="path">folder to create</param>
        /// <param name="throwIfExists">true to fail when the folder already exists</param>
        /// <param name="log">optional extra logger</param>
        /// <exception cref="CreateDirectoryException">the folder can't be created</exception>
        public static void CreateDirectory(string path, bool throwIfExists, ILogger log)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    if (throwIfExists)
                    {
                        throw new CreateDirectoryException("Directory already exists: " + path);
                    }
                    return;
                }

                Directory.CreateDirectory(path);
                (log ?? Log.Logger).Debug("Created directory {Path}", path);
            }
            catch (CreateDirectoryException)
            {
                throw;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                throw new CreateDirectoryException($"Unable to create directory {path}: {e.Message}", e);
            }
        }

        /// <summary>
        /// The name with the characters a file name can't hold replaced by '_'.
        /// </summary>
        public static string GetValidFilename(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "_";
            }

            // Windows' set, so a name is valid wherever the file is copied to.
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToHashSet();
            var chars = name.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray();
            return new string(chars).Trim();
        }

        /// <summary>
        /// Deletes the folder's files and subfolders, then the folder itself; files and folders
        /// named in exclude (by name) are kept, and so is a folder that still holds them.
        /// </summary>
        public static void DeleteFolderRecursive(string path, List<string> exclude = null)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            bool IsExcluded(string p) => exclude != null && exclude.Contains(Path.GetFileName(p), StringComparer.OrdinalIgnoreCase);

            foreach (var file in Directory.GetFiles(path).Where(f => !IsExcluded(f)))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (var folder in Directory.GetDirectories(path).Where(d => !IsExcluded(d)))
            {
                DeleteFolderRecursive(folder, exclude);
            }

            if (!Directory.EnumerateFileSystemEntries(path).Any())
            {
                Directory.Delete(path);
            }
        }

        /// <summary>
        /// True for a drive or file-system root and for the operating system's own folders.
        /// </summary>
        public static bool IsSystemOrRootDirectory(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return true;
            }

            var full = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
            var root = Path.TrimEndingDirectorySeparator(Path.GetPathRoot(full) ?? string.Empty);
            if (string.IsNullOrEmpty(full) || string.Equals(full, root, StringComparison.OrdinalIgnoreCase) || full.Length <= 1)
            {
                return true;
            }

            var systemFolders = new[]
                {
                    System.Environment.SpecialFolder.Windows,
                    System.Environment.SpecialFolder.System,
                    System.Environment.SpecialFolder.SystemX86,
                    System.Environment.SpecialFolder.ProgramFiles,
                    System.Environment.SpecialFolder.ProgramFilesX86,
                    System.Environment.SpecialFolder.UserProfile,
                }
                .Select(System.Environment.GetFolderPath)
                .Concat(OperatingSystem.IsWindows() ? Array.Empty<string>() : new[] { "/bin", "/boot", "/dev", "/etc", "/lib", "/proc", "/root", "/sbin", "/sys", "/usr", "/var", "/home", "/tmp" })
                .Where(f => !string.IsNullOrEmpty(f))
                .Select(Path.TrimEndingDirectorySeparator);

            return systemFolders.Any(f => string.Equals(full, f, StringComparison.OrdinalIgnoreCase));
        }
    }
}
