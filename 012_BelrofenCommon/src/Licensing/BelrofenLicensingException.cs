/*
 * Provides the base exception for licensing failures, so one handler for this type also catches
 * derived errors such as an invalid activation code.
 */
using System;
using System.Runtime.Serialization;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Lets the type take part in runtime serialization, which the protected constructor restores
    /// from.
    /// </summary>
    [Serializable]
    public class BelrofenLicensingException : Exception
    {
        public BelrofenLicensingException() { }
        public BelrofenLicensingException(string message) : base(message) { }
        public BelrofenLicensingException(string message, Exception innerException) : base(message, innerException) { }
        protected BelrofenLicensingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
