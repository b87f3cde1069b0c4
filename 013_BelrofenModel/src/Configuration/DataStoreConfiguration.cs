using System;
using System.Collections.Generic;

namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Section dataStoreConfig: the data stores by key (roomFacilities, connections, users, ...).
    /// </summary>
    public class DataStoreConfiguration
    {
        public Dictionary<string, DataStore> DataStores { get; set; } = new Dictionary<string, DataStore>(StringComparer.OrdinalIgnoreCase);
    }
}
