/*
 * A RoomFacilityException subtype whose inner exception defaults to null when the caller omits it.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class InvalidChangeException : RoomFacilityException
    {
        public InvalidChangeException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
