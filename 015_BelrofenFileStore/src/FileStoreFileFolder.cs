using System;
using System.IO;
using System.Threading.Tasks;
using Belrofen.Common;
using System.Threading;

namespace Belrofen.FileStore
{


    /// <summary>
    /// Keeps each file under one base directory, using the file id as a relative path. Ids that
    /// resolve outside that directory are rejected.
    /// </summary>
    internal class FileStoreFileFolder : IFileStore
    {

        /// <summary>
        /// The base path for the drive
        /// </summary>
        private readonly string _basePath;


        /// <summary>
        /// Initializes a new instance of the <see cref="FileStoreFileFolder" /> class.
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <exception cref="System.ArgumentNullException">basePath</exception>
        public FileStoreFileFolder(string basePath)
        {

            if (string.IsNullOrEmpty(basePath))
                throw new ArgumentNullException(nameof(basePath));

            // Kept absolute so later changes to the working directory do not move the store;
            // CreateDirectory below resolves the same relative path at this moment.
            _basePath = Path.GetFullPath(basePath);

            Directory.CreateDirectory(basePath);
        }



        /// <summary>
        /// Adds the file contents to the drive with the identifyer as the file name.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="file">The file stream to write from.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns></returns>
        public async Task AddFile(string fileId, Stream file, CancellationToken token = default)
        {

            var path = GetFullPathFromFileId(fileId);

            var dir = Path.GetDirectoryName(path);

            // Nested ids such as "test/file.mpeg" need their subdirectories created first.
            Directory.CreateDirectory(dir);
            
            // FileMode.Create truncates an existing file, so adding an id twice replaces its
            // contents.
            await using var fs = new FileStream(path, FileMode.Create);

            await file.CopyToAsync(fs, token).ConfigureAwait(false);

            try
            {
                await file.FlushAsync(token).ConfigureAwait(false);
            }
            catch (NotSupportedException)
            {
                // This stream doesn't need flushing
            }

        }


        /// <summary>
        /// Gets the file.  Used to actually read the file.
        /// </summary>
        /// <param name="fileId">The file id or file name.</param>
        /// <param name="stream">The stream to be written to.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>
        /// string containing the file name
        /// </returns>
        /// <exception cref="System.IO.FileNotFoundException">File not found in store: '" + fileId + "'</exception>
        public async Task<string> GetFile(string fileId, Stream stream, CancellationToken token = default)
        {
            var fullPath = GetFullPathFromFileId(fileId);

            if (!File.Exists(fullPath))
                throw new FileNotFoundException($"File not found in store: '{fileId}'");


            // FileShare.Read lets other readers open the file while it is being copied.
            await using var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            // Copies into the caller's stream at its current position; that stream is neither
            // rewound nor disposed.
            await fs.CopyToAsync(stream, token).ConfigureAwait(false);

            // Only the file name is returned, e.g. "$/test/file.mpeg" gives "file.mpeg".
            return Path.GetFileName(fullPath);

        }


        /// <summary>
        /// Gets the file from the drive.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        /// <exception cref="System.IO.FileNotFoundException">File not found in store: '" + fileId + "'</exception>
        public async Task<string> GetFileAsString(string fileId, CancellationToken token = default)
        {
            var fullPath = GetFullPathFromFileId(fileId);

            if (!File.Exists(fullPath))
                throw new FileNotFoundException($"File not found in store: '{fileId}'");


            // The encoding is detected from a byte order mark, defaulting to UTF-8.
            return await File.ReadAllTextAsync(fullPath, token).ConfigureAwait(false);


        }



        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified file exists; otherwise, <c>false</c>.
        /// </returns>
        public bool Exists(string fileId) => 
            File.Exists(GetFullPathFromFileId(fileId));


        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        public void DeleteFile(string fileId)
        {
            var fullPath = GetFullPathFromFileId(fileId);

            if (!File.Exists(fullPath))
                throw new FileNotFoundException($"File not found in store: '{fileId}'");


            File.Delete(fullPath);
        }


        /// <summary>
        /// Gets the last modified.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        public DateTime GetLastModified(string fileId)
        {
            var fullPath = GetFullPathFromFileId(fileId);

            return !File.Exists(fullPath) ? throw new FileNotFoundException($"File not found in store: '{fileId}'")
                : File.GetLastWriteTimeUtc(fullPath);
        }


        /// <summary>
        /// Gets the full path from file identifier.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">The file identifier resolves outside the base path.</exception>
        private string GetFullPathFromFileId(string fileId)
        {
            // FileId is a virtual path, could be $\test\file.mpeg we need to translate this into combining the basepath with the viretual path
            fileId = fileId.TrimStart('$', '/', '\\');

            // The trim above must come first: a leading separator makes the id rooted, and
            // Path.Combine would then drop _basePath. GetFullPath resolves ".." segments before
            // the check below.
            var fullPath = Path.GetFullPath(Path.Combine(_basePath, fileId));

            // Example: base "/data/store" and id "../x" give "/data/x" and relative "../x", which
            // is rejected; "a/../b" gives "b" and passes. A rooted result means the paths share no
            // root, e.g. another drive.
            var relative = Path.GetRelativePath(_basePath, fullPath);
            if (relative == ".."
                || relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                || relative.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal)
                || Path.IsPathRooted(relative))
                throw new ArgumentException($"File id is outside the store: '{fileId}'", nameof(fileId));

            return fullPath;
        }

    }
}
