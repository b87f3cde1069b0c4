/*
 * Holds analytics settings that Json.NET reads and writes with camelCase property names. The copy
 * constructor carries over only CustomerId.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.Model.Configuration;

[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
public class AnalyticsConfiguration
{
    public AnalyticsConfiguration() { }

    public AnalyticsConfiguration(AnalyticsConfiguration other)
    {
        CustomerId = other.CustomerId;
    }

    public string CustomerId { get; set; }

    public string UseDemoStore { get; set; }
}
