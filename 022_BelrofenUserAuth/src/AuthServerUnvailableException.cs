/*
 * Custom exception that passes a message and an optional inner exception, null by default,
 * straight to Exception.
 */
using System;

namespace Belrofen.UserAuth
{
    public class AuthServerUnvailableException : Exception
    {
        public AuthServerUnvailableException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
