using System;
using Belrofen.Model.Configuration;

namespace Belrofen.Reserva.Analytics.Data
{
    public static class AnalyticsDataStoreFactory
    {
        public static IAnalyticsDataStore Create(DataStoreType dataStoreType, string customerId, bool readOnly, string name)
        {
            switch (dataStoreType)
            {
                case DataStoreType.LiteDb:
                    return new AnalyticsDataStoreLiteDb(customerId, readOnly, name);
                case DataStoreType.Memory:
                    // The in-memory store takes only the customer id. readOnly and name are not passed on.
                    return new AnalyticsDataStoreLiteDb(customerId);
            }

            // Reached for any enum value without a case above.
            throw new ArgumentException("invalid data store type", nameof(dataStoreType));
        }
    }
}
