/*
 * Signals an invalid activation code; as it derives from the shared licensing exception, a handler
 * catching that base type also catches this one.
 */
using System;
using System.Runtime.Serialization;

namespace Belrofen.Common.Licensing
{
    public class ActivationCodeInvalidException : BelrofenLicensingException
    {
        public ActivationCodeInvalidException() { }
        public ActivationCodeInvalidException(string message) : base(message) { }
        public ActivationCodeInvalidException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Rebuilds the exception from serialized data by passing it to the base constructor.
        /// </summary>
        protected ActivationCodeInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
