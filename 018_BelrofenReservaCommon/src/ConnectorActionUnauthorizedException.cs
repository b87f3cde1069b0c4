/*
 * Derives directly from Exception rather than BookingException, so BookingException handlers miss
 * it; the message-only constructor sets no inner exception.
 */
using System;

namespace Belrofen.Reserva.Common
{
    public class ConnectorActionUnauthorizedException : Exception
    {
        public ConnectorActionUnauthorizedException(string message) : base(message) { }

        public ConnectorActionUnauthorizedException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
