/*
 * Custom exception that passes a message and an optional inner exception to the base Exception.
 */
using System;

namespace Belrofen.UserAuth
{
    public class NoAuthenticatorConfiguredException : Exception
    {
        public NoAuthenticatorConfiguredException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
