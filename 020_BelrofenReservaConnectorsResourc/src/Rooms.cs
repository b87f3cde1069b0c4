using Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;
using Belrofen.Reserva.Model.RoomFacilities;
using Resource = Belrofen.Model.Resource;

namespace Belrofen.Reserva.Connectors.ResourceScheduler
{
    /// <summary>
    /// Lists the Resource Scheduler's resources as rooms of a connection.
    /// </summary>
    class Rooms
    {
        /// <summary>
        /// A room's SourceId is this prefix followed by the integer resource id, e.g. "rs-12".
        /// </summary>
        public const string RESOURCE_PREFIX = "rs-";

        private readonly ResourceSchedulerServiceSoapClient rs;
        private readonly RSCredentials creds;

        public Rooms(ResourceSchedulerServiceSoapClient rs, RSCredentials creds)
        {
            this.rs = rs;
            this.creds = creds;
        }

        public async Task<IEnumerable<Resource>> ListRooms(string connectionId, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // An empty description matches every resource.
            var response = await rs.GetResourceSummariesByDescriptionAsync(creds, new ResourcesByDescriptionRequest { Description = "" });

            return (response.GetResourceSummariesByDescriptionResult ?? Array.Empty<ResourceSummaryData>())
                .Select(r => new Room
                {
                    SourceId = RESOURCE_PREFIX + r.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    ConnectionId = connectionId,
                    Name = r.Description,
                    EmailAddress = r.EmailAddress,
                    IsCombo = r.IsCombo
                })
                .ToList<Resource>();
        }
    }
}
