/*
 * Custom exception that forwards a message and an optional inner exception to Exception, adding
 * nothing else.
 */
using System;

namespace Belrofen.UserAuth
{
    public class UnableToAuthenticateException : Exception
    {
        public UnableToAuthenticateException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
