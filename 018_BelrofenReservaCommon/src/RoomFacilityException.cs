/*
 * Base of the HasChildren, InvalidChange, InvalidIssue, IssueAlreadyReported and QuantityInvalid
 * exceptions, so one handler catches all five.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class RoomFacilityException : Exception
    {
        public RoomFacilityException(string message, Exception? innerException = null) : base(message, innerException) { }
     }
}
