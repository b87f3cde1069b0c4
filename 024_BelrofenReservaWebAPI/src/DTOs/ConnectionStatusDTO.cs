/*
 * Reports one connection's identity, type, enabled flag and status, along with a finer status
 * detail and the text of its last error.
 */
namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class ConnectionStatusDTO
    {
        public string Id { get; set; }
        public string ConnectionType { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public ConnectionStatus Status { get; set; }
        public ConnectionStatusDetail StatusDetail { get; set; }
        public string LastError { get; set; }
    }
}
