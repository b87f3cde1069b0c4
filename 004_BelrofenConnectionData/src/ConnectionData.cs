using System;

namespace Belrofen.Connection.Data
{
    public class ConnectionDataStoreException : Exception
    {
        public ConnectionDataStoreException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Like ConnectionNotFoundException, this derives from Exception directly, so catching
    /// ConnectionDataStoreException does not catch either.
    /// </summary>
    public class ConnectionExistsException : Exception
    {
        public ConnectionExistsException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }

    public class ConnectionNotFoundException : Exception
    {
        public ConnectionNotFoundException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }
}
