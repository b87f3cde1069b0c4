/*
 * Exception type that takes a message and an optional inner exception and passes both to the base.
 */
using System;

namespace Belrofen.Model
{
    public class ConnectionNotEnabledException : Exception
    {
        public ConnectionNotEnabledException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
