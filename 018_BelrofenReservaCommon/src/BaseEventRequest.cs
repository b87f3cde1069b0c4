/*
 * Base for JSON requests that target an existing event by its Uid, using camel-case property
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

#nullable enable

namespace Belrofen.Reserva.Common
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public abstract class BaseEventRequest
    {
        public string? Uid { get; set; }
    }
}
