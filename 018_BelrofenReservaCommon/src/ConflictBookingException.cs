/*
 * Derives from BookingException, so any handler catching BookingException also catches this type.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class ConflictBookingException : BookingException
    {
        public ConflictBookingException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
