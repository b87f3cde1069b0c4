using Belrofen.Model.Configuration;

namespace Belrofen.Common
{
    public static class DataStoreExtensions
    {
        /// <summary>
        /// Expand the DataStoreName with AppDataPath for LiteDB files
        /// </summary>
        /// <param name="storeConfig">instance this config extends</param>
        /// <param name="appDataPath">Absolute LiteDB file path, expanded or :memory: or relative path using appDataPath for base
        /// ':memory:' will result in a temporary in-memory database
        /// Tilde expansion will give absolute paths
        /// Relative paths will be relative to executable not working directory</param>
        /// <returns></returns>
        public static DataStore ExpandPaths(this DataStore storeConfig, string appDataPath)
        {
            // Only the file and folder stores get their name expanded; other types pass through
            // unchanged. The given instance is changed and then returned for chaining.
            // LiteDb is a database file; FileStore is a folder of files.
            if (storeConfig.DataStoreType == DataStoreType.LiteDb || storeConfig.DataStoreType == DataStoreType.FileStore)
            {
                storeConfig.DataStoreName = FileUtils.ExpandPath(appDataPath, storeConfig.DataStoreName);
            }
            return storeConfig;
        }
    }
}
