/*
 * Holds an API user name and API key as nullable strings, with no validation.
 */
using Newtonsoft.Json;
using Serilog.Core;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;

namespace Belrofen.Reserva.Connectors.Facilitor
{
    public class Credentials
    {
        public string? APIUser { get; set; }
        public string? APIKey { get; set; }
    }
}
