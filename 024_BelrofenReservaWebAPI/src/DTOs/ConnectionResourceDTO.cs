/*
 * Room and group records for one connection. ConnectionResourcesDTO holds them as separate Rooms
 * and Groups sequences of the same ConnectionResourceDTO shape, and each entry can point to a
 * ParentGroupId.
 */
namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class ConnectionResourceDTO
    {
        public string Id { get; set; }
        public string SourceId { get; set; }
        public string ParentGroupId { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class ConnectionResourcesDTO
    {
        public IEnumerable<ConnectionResourceDTO> Rooms { get; set; }

        public IEnumerable<ConnectionResourceDTO> Groups { get; set; }
    }
}
