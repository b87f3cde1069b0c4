/*
 * A RoomFacilityException subtype whose constructor passes the message and optional inner
 * exception up the chain.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class QuantityInvalidException:RoomFacilityException
    {
        public QuantityInvalidException(string message, Exception? innerException = null) : base(message, innerException) { }
    }
}
