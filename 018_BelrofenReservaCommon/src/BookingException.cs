/*
 * Exception type that forwards a message and an optional inner exception, defaulting to null, to
 * Exception.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class BookingException : Exception
    {
        public BookingException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
