using System;

namespace Belrofen.Reserva.WebAPI.Services
{
    /// <summary>
    /// Same as <see cref="ConnectionSynchronizer.ConnectionSyncInProgressException"/>. Needed sol the the WebAPI ExceptionHandlingFilter to identify it
    /// </summary>
    internal class ConnectionSyncInProgressException : Exception
    {
        /// <summary>
        /// innerException defaults to null, so a message alone leaves InnerException null.
        /// </summary>
        public ConnectionSyncInProgressException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
