/*
 * JSON body for creating a booking on a resource, with camel-case names. The reference fields may
 * be absent, while Time, Duration and AutoConfirm take their value-type defaults when missing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Belrofen.Reserva.Model;

#nullable enable

namespace Belrofen.Reserva.Common
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class CreateBookingRequest
    {
        public string? ResourceId { get; set; }
        public DateTime Time { get; set; }
        public string? Subject { get; set; }
        public int Duration { get; set; }
        public bool AutoConfirm { get; set; }
        public List<Invitee>? Invitees { get; set; }
        public string? User { get; set; }
        public string? TimeZone { get; set; }
    }
}
