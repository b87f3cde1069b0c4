/*
 * Derives directly from Exception, not RoomFacilityException, so handlers for
 * RoomFacilityException do not catch it.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class RoomFacilitiesDataStoreException:Exception
    {
        public RoomFacilitiesDataStoreException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
