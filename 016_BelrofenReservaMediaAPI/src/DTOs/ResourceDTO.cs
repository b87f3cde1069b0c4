/*
 * A room or group reduced to ID, name and access, filled by AutoMapper.
 */
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    public class ResourceDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public ResourceAccess Access { get; set; }
    }
}
