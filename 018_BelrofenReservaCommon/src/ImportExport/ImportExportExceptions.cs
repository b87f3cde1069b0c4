using System;

namespace Belrofen.Common
{
    /// <summary>
    /// A user import that failed on the file or the store.
    /// </summary>
    public class ImportUserException : Exception
    {
        public ImportUserException(string message, Exception? innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// Derives from ImportUserException, so the import unwraps it like any other import failure.
    /// </summary>
    public class ImportUserInvalidHeaderException : ImportUserException
    {
        public ImportUserInvalidHeaderException(string message, Exception? innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// A user import that clashes with stored users or tags.
    /// </summary>
    public class ImportUserConflictException : Exception
    {
        public ImportUserConflictException(string message, Exception? innerException = null) : base(message, innerException) { }
    }

    public class ExportUserException : Exception
    {
        public ExportUserException(string message, Exception? innerException = null) : base(message, innerException) { }
    }

    public class ImportDevicesException : Exception
    {
        public ImportDevicesException(string message, Exception? innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// Derives from ImportDevicesException, so the import unwraps it like any other import failure.
    /// </summary>
    public class ImportDeviceInvalidHeaderException : ImportDevicesException
    {
        public ImportDeviceInvalidHeaderException(string message, Exception? innerException = null) : base(message, innerException) { }
    }

    public class ExportDevicesException : Exception
    {
        public ExportDevicesException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
