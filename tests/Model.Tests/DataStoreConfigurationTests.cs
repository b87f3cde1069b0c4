/*
 * Binds an in-memory dataStoreConfig section to DataStoreConfiguration. It checks which
 * DataStoreType each type text maps to, and that store keys are found without regard to their
 * case.
 */
using Belrofen.Model.Configuration;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;

namespace Model.Tests
{
    public class DataStoreConfigurationTests
    {
        /// <summary>
        /// Builds a configuration with one store under the given key and a fixed store name, so
        /// each test varies only the key or the type text.
        /// </summary>
        private static DataStoreConfiguration Bind(string key, string type)
        {
            var config = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    [$"dataStoreConfig:dataStores:{key}:dataStoreType"] = type,
                    [$"dataStoreConfig:dataStores:{key}:dataStoreName"] = "store.db"
                })
                .Build();
            return config.GetSection("dataStoreConfig").Get<DataStoreConfiguration>();
        }

        /// <summary>
        /// File binds to LiteDb and LiteDbMemory binds to Memory, so two different texts give the
        /// LiteDb kind.
        /// </summary>
        [Theory]
        [InlineData("LiteDb", DataStoreType.LiteDb)]
        [InlineData("File", DataStoreType.LiteDb)]
        [InlineData("LiteDbMemory", DataStoreType.Memory)]
        [InlineData("FileStore", DataStoreType.FileStore)]
        public void DataStoreTypeText_BindsToOneKindOfStore(string text, DataStoreType expected)
        {
            var store = Bind("users", text).DataStores["users"];

            Assert.Equal(expected, store.DataStoreType);
            Assert.Equal("store.db", store.DataStoreName);
        }

        [Fact]
        public void DataStoreKeys_AreFoundWhateverTheirCase()
        {
            var stores = Bind("RoomFacilities", "LiteDb").DataStores;

            // The store is bound as RoomFacilities but looked up with a lower-case first letter,
            // so the bound dictionary has to compare keys without regard to case.
            Assert.True(stores.TryGetValue("roomFacilities", out var store));
            Assert.Equal(DataStoreType.LiteDb, store.DataStoreType);
        }
    }
}
