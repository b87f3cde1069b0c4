/*
 * Exception types for analytics data store failures: a base type and two subtypes, one for an
 * invalid customer id and one for an unavailable store. Each passes its message and optional inner
 * exception straight to the base, so catching the base type catches both subtypes.
 */
using System;

namespace Belrofen.Reserva.Analytics.Data
{
    public class AnalyticsDataStoreException : Exception
    {
        public AnalyticsDataStoreException(string message, Exception? innerException = null) :
            base(message, innerException)
        {
        }
    }

    public class AnalyticsDataStoreInvalidCustomerIdException : AnalyticsDataStoreException
    {
        public AnalyticsDataStoreInvalidCustomerIdException(string message, Exception? innerException = null) :
            base(message, innerException)
        {
        }
    }

    public class AnalyticsDataStoreUnavailableException : AnalyticsDataStoreException
    {
        public AnalyticsDataStoreUnavailableException(string message, Exception? innerException = null) :
            base(message, innerException)
        {
        }
    }
}
