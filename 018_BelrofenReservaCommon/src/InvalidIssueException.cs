/*
 * Subtype of RoomFacilityException; its constructor forwards the message and optional inner
 * exception unchanged.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class InvalidIssueException : RoomFacilityException
    {
        public InvalidIssueException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
