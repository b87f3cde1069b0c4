namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Kind of data store, bound from configuration text (names are matched ignoring case).
    /// The tree names the same three kinds in several ways; the aliases share one value.
    /// </summary>
    public enum DataStoreType
    {
        /// <summary>In-memory database, nothing written to disk.</summary>
        Memory = 0,
        InMemory = Memory,
        LiteDbMemory = Memory,
        LiteDbShared = Memory,
        MongoDb = Memory,
        Sql = Memory,

        /// <summary>One database file, named by DataStoreName.</summary>
        LiteDb = 1,
        LiteDB = LiteDb,
        LiteDbFile = LiteDb,
        File = LiteDb,
        LevelDb = LiteDb,
        Sqlite = LiteDb,
        SqliteDb = LiteDb,
        SQLite = LiteDb,

        /// <summary>Folder of files, named by DataStoreName.</summary>
        FileStore = 2
    }
}
