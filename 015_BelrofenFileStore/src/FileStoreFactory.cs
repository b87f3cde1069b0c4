using System;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;

namespace Belrofen.FileStore
{
    /// <summary>
    /// Picks the IFileStore implementation from DataStoreType. Both FileStore and File give the
    /// folder store, with name as its base directory; any other type throws ArgumentException.
    /// </summary>
    internal static class FileStoreFactory
    {
        /// <summary>
        /// Creates the specified dataStore type.
        /// </summary>
        /// <param name="dataStoreType">Type of the dataStore.</param>
        /// <param name="name"></param>
        /// <param name="readOnly">readonly flag.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">invalid dataStore type</exception>
        public static IFileStore Create(DataStoreType dataStoreType, string name, bool readOnly= false) =>
            dataStoreType switch
            {
                // FileStore is the folder store's own name (web API backup and snapshot); File is kept
                // for configurations that name it so.
                DataStoreType.FileStore or DataStoreType.File => new FileStoreFileFolder(name),
                _ => throw new ArgumentException("invalid data store type", nameof(dataStoreType))
            };
    }
}
