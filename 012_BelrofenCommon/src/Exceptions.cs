/*
 * Declares exception types that carry only a message and an optional inner exception, with no
 * fields or behaviour of their own. Every class here passes both constructor arguments unchanged
 * to its base, so callers tell failures apart only by catching the specific type. Three of them
 * derive from CredentialsException rather than Exception, which forms a small hierarchy that one
 * catch clause can handle together.
 */
using System;

namespace Belrofen.Common
{
    public class ItemExistsException : Exception
    {
        /// <summary>
        /// Leaving innerException at its null default gives an exception with no InnerException.
        /// Passing a caught exception keeps its original stack trace reachable when wrapping it.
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
    public class TagAssignedException : Exception
    {
        public TagAssignedException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class UsersDataStoreException : Exception
    {
        public UsersDataStoreException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class DeviceDataStoreException : Exception
    {
        public DeviceDataStoreException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// A catch for CredentialsException also catches the three subclasses below. Any catch for a
    /// subclass must come before a catch for this type, because C# rejects a derived catch placed
    /// after its base.
    /// </summary>
    public class CredentialsException : Exception
    {
        public CredentialsException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class CredentialsExistsException : CredentialsException
    {
        public CredentialsExistsException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class CredentialsNotFoundException : CredentialsException
    {
        public CredentialsNotFoundException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class CredentialsDataStoreException : CredentialsException
    {
        public CredentialsDataStoreException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
