/*
 * Adds the same eight optional player headers to every operation in the generated Swagger
 * document, so the Swagger UI offers input fields for them on each endpoint. Swashbuckle calls
 * Apply once per operation when this filter is registered. PlayerDeviceMiddleware reads all eight
 * headers, and BasicAuthenticationHandler also reads the serial number and capabilities headers.
 * The examples only prefill the UI and change no request handling.
 */
using System.Collections.Generic;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Belrofen.Reserva.MediaAPI.Middleware
{
    public class DefaultRequestHeaderFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            // Operations without parameters of their own may have a null list, so one is created
            // before adding.
            if (operation.Parameters == null)
                operation.Parameters = new List<OpenApiParameter>();

            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-serial-number",
                In = ParameterLocation.Header,
                Description = "Serial number of player device",
                Example = new OpenApiString("12345"),
                Required = false
            });

            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-timezone",
                In = ParameterLocation.Header,
                Description = "Timezone string of the player device if known",
                Example = new OpenApiString("Europe/London"),
                Required = false
            });

            // The example reads as 132 days, 12 hours, 52 minutes and 10 seconds. The middleware
            // stores the string as given without parsing it.
            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-uptime",
                In = ParameterLocation.Header,
                Description = "Uptime of the device as time interval in dd:hh:mm:ss format",
                Example = new OpenApiString("132:12:52:10"),
                Required = false
            });

            // This must be a JSON object of boolean values. The middleware deserializes it into a
            // string-to-bool dictionary, and the auth handler looks in it for a deviceAuth flag.
            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-capabilities",
                In = ParameterLocation.Header,
                Description = "Capabilities of player device media",
                Example = new OpenApiString("{\"themes\":true,\"logos\":true,\"languages\":true}"),
                Required = false
            });

            // The middleware stores the whole value as one string in DeviceDTO.Media and does not
            // split it into media, version and theme.
            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-current-media",
                In = ParameterLocation.Header,
                Description = "Current player device media of format: {media}/{media_version}/{media_theme}",
                Example = new OpenApiString("OutsideRoom/3.0/Dark"),
                Required = false
            });

            // When absent, the middleware falls back to the address of the remote connection.
            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-ip-address",
                In = ParameterLocation.Header,
                Description = "IP address on the device where known",
                Example = new OpenApiString("10.0.0.1"),
                Required = false
            });

            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-mac-address",
                In = ParameterLocation.Header,
                Description = "Mac address of the device where known",
                Example = new OpenApiString("01:02:03:04:05:06"),
                Required = false
            });

            // When present, this value becomes the device type directly and User-Agent detection
            // is skipped.
            operation.Parameters.Add(new OpenApiParameter()
            {
                Name = "x-player-hardware",
                In = ParameterLocation.Header,
                Description = "Device hardware (NTB, EDGE, Android etc)",
                Example = new OpenApiString("Reserva-Edge-W"),
                Required = false
            });
        }
    }
}
