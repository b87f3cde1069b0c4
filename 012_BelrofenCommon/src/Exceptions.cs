using System;

namespace Belrofen.Common
{
    /// <summary>
    /// Each type derives straight from Exception with no shared base, so a handler must catch each
    /// one by name.
    /// </summary>
    public class ItemExistsException : Exception
    {
        /// <summary>
        /// innerException is optional; when it is left out, InnerException stays null.
        /// </summary>
        public ItemExistsException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class ItemEditNotAllowedException : Exception
    {
        public ItemEditNotAllowedException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class NotInitialisedException : Exception
    {
        public NotInitialisedException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class ConnectorInitialiseException : Exception
    {
        public ConnectorInitialiseException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
