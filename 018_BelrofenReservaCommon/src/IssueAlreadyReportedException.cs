/*
 * Derives from RoomFacilityException, so handlers for that type or for Exception catch it.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class IssueAlreadyReportedException: RoomFacilityException
    {
        public IssueAlreadyReportedException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
