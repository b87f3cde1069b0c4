namespace Belrofen.Reserva.Common
{
    /// <summary>
    /// Marker strings written onto events by the connector. The values are stored on external
    /// calendar items, so changing one stops existing bookings from being recognised.
    /// </summary>
    public static class Constants
    {

        /// <summary>
        /// Placed on eventdetail zimbraAppointment when we book the event from the connector
        /// </summary>
        public const string BookedByReserva = "BookedByReserva";

        /// <summary>
        /// Placed on eventdetail when we confirm the booking from the connector
        /// </summary>
        public const string ConfirmedByReserva = "ConfirmedByReserva";

        public const string PersistentIdReserva = "PersistentIdReserva";

        /// <summary>
        /// Placed on eventdetail zimbraAppointment when we book the event from the connector
        /// </summary>
        public const string LegacyBookedByDCE = "BookedByDCE";

        /// <summary>
        /// Placed on eventdetail when we confirm the booking from the connector
        /// </summary>
        public const string LegacyConfirmedByDCE = "ConfirmedByDCE";


        /// <summary>
        /// Legacy markers keep their old values so items written under the earlier naming are still
        /// matched alongside the current ones.
        /// </summary>
        public const string LegacyPersistentIdDCE = "PersistentIdentifierDCE";

        public const string ReservaGuid = "Reserva_24fcaf54-1332-4fd4-aed4-0a079fd772d0";
    }
}
