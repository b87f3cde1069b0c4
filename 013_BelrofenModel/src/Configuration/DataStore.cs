namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// One configured data store (dataStoreConfig:dataStores:&lt;key&gt;).
    /// </summary>
    public class DataStore
    {
        public DataStoreType DataStoreType { get; set; }

        public string DataStoreName { get; set; }
    }
}
