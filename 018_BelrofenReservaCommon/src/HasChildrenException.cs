/*
 * Derives from RoomFacilityException, so a handler for that type also catches this one.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class HasChildrenException : RoomFacilityException
    {
        public HasChildrenException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
