/*
 * Describes an available connector type: its names, Guid id, how many connections it has and
 * allows, and its configuration fields, each given as a name, description and type string.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ConnectorDTO
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Guid Id { get; set; }

        /// <summary>
        /// Nullable, so the limit can be left as null, while NumberOfActiveConnections always holds
        /// a value and defaults to 0.
        /// </summary>
        public int? MaxNumberOfConnectionsAllowed { get; set; }

        public int NumberOfActiveConnections { get; set; }

        public IEnumerable<MetadataDTO> ConfigurationFields { get; set; }
    }

    public class MetadataDTO
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }
    }
}
