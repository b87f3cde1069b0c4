/*
 * Lists the Graph cloud instances a connector can target; JSON writes each by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CloudInstance
    {
        Global,
        China,
        Germany,
        US_GOV,
        US_GOV_DOD
    }
}
