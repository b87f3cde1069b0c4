using System;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Derives from BelrofenLicensingException, so a handler that catches that base type also
    /// catches this one.
    /// </summary>
    public class LicenceAlreadyAppliedException : BelrofenLicensingException
    {
        public LicenceAlreadyAppliedException(string message) : base(message) { }
    }

    public class LicenceInvalidException : BelrofenLicensingException
    {
        public LicenceInvalidException(string message) : base(message) { }
    }

    public class LicenceNotFoundException : BelrofenLicensingException
    {
        public LicenceNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// A feature was used that no valid licence grants.
    /// </summary>
    public class FeatureNotLicensedException : Exception
    {
        /// <summary>
        /// Derives from Exception, not BelrofenLicensingException, so handlers that catch the
        /// licensing base type miss it. innerException defaults to null.
        /// </summary>
        public FeatureNotLicensedException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
