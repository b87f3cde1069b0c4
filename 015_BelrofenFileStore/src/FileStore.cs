using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Belrofen.Common;
using Belrofen.Model.Configuration;

namespace Belrofen.FileStore
{
    /// <summary>
    /// Wraps the store chosen by FileStoreFactory and forwards every call unchanged. Only AddFile
    /// adds anything, a debug log entry.
    /// </summary>
    public class FileStore : IFileStore
    {
        private readonly IFileStore _fileStore;

        public FileStore(DataStore dataStoreConfig)
        {
            // dataStoreConfig must not be null. For the folder store, DataStoreName becomes the
            // base directory, which is created here if it is missing.
            _fileStore = FileStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FileStore" /> class.
        /// </summary>
        /// <param name="dataStoreType">The type of data store to use.</param>
        /// <param name="name">Name of the collection to save in</param>
        public FileStore(DataStoreType dataStoreType = DataStoreType.FileStore, string name = default)
        {
            // A name is required in practice: with the default null, the folder store throws
            // ArgumentNullException, so calling this with no arguments fails.
            _fileStore = FileStoreFactory.Create(dataStoreType, name);

        }


        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <param name="fileId">The file identifier. This will be used as the unique identifyer </param>
        /// <param name="file">The stream containing the file contents.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns></returns>
        public async Task AddFile(string fileId, System.IO.Stream file, CancellationToken token = default)
        {
            
            // Only the id is logged; the stream's contents are not read here.
            Log.Debug("Adding {file} to file store", fileId);
            // With the folder store, an existing file with the same id is overwritten, and copying
            // starts at the stream's current position.
            await _fileStore.AddFile(fileId, file, token);
        }



        /// <summary>
        /// Gets the file.
        /// </summary>
        /// <param name="fileId">The file identifier.  This is the filename </param>
        /// <param name="stream">The stream to write the contents to.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public async Task<string> GetFile(string fileId, System.IO.Stream stream, CancellationToken token = default) =>
            await _fileStore.GetFile(fileId, stream, token).ConfigureAwait(false);


        /// <summary>
        /// Gets the file contents as string.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public async Task<string> GetFileAsString(string fileId, CancellationToken token = default) => 
            await _fileStore.GetFileAsString(fileId, token).ConfigureAwait(false);


        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified file exists; otherwise, <c>false</c>.
        /// </returns>
        public bool Exists(string fileId) => 
            _fileStore.Exists(fileId);


        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        public void DeleteFile(string fileId) => 
            _fileStore.DeleteFile(fileId);


        /// <summary>
        /// Gets the last modified.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns></returns>
        public DateTime GetLastModified(string fileId) =>
            _fileStore.GetLastModified(fileId);
    }


}
