using System;

namespace Belrofen.Reserva.Model
{
    /// <summary>
    /// Default query window of a ReservaConnectionBase around now.
    /// </summary>
    public static class ReservaConnectionConstants
    {
        public static readonly TimeSpan DefaultStartOffset = TimeSpan.FromDays(2);
        public static readonly TimeSpan DefaultEndOffset = TimeSpan.FromDays(14);
    }
}
