using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Common
{
    /// <summary>
    /// Interface for file
    /// </summary>
    public interface IFileStore
    {
        /// <summary>
        /// Save the file
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="file"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task AddFile(string fileId, Stream file, CancellationToken token = default);
        /// <summary>
        /// Get a file
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        Task<string> GetFile(string fileId, Stream stream, CancellationToken token = default);
        /// <summary>
        /// Get file as a string
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task<string> GetFileAsString(string fileId, CancellationToken token = default);
        /// <summary>
        /// Does the file exist
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        bool Exists(string fileId);
        /// <summary>
        /// Delete the file
        /// </summary>
        /// <param name="fileId"></param>
        void DeleteFile(string fileId);
        /// <summary>
        /// Get a file's last modified date
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        DateTime GetLastModified(string fileId);
    }
}
