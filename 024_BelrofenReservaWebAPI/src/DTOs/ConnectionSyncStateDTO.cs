/*
 * Records when a connection's resource and event synchronisations last succeeded and the last
 * error of each, plus an overall last error. Every timestamp is nullable, so an unset time stays
 * null.
 */
namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class ConnectionSyncStateDTO
    {
        public string Id { get; set; }
        public DateTime? LastResourceSyncSuccess { get; set; }
        public DateTime? LastEventSyncSuccess { get; set; }
        public string LastResourceSyncError { get; set; }
        public string LastEventSyncError { get; set; }
        public string LastError { get; set; }
        public DateTime? LastErrorTime { get; set; }
        public DateTime? LastIntialised { get; set; }
    }
}
