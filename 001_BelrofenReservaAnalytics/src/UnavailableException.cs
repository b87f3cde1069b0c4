/*
 * Thrown by the Analytics import methods when the module is unavailable. The parameterless
 * constructor uses the message "Analytics Unavailable".
 */
using System;

namespace Belrofen.Reserva.Analytics
{
    public class UnavailableException : Exception
    {
        public UnavailableException() : base("Analytics Unavailable")
        {
        }

        public UnavailableException(string message) : base(message) { }

        public UnavailableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
