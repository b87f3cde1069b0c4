using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Belrofen.Common
{
    public static class JsonUtils
    {
        /// <summary>
        /// Checksum of the object's JSON (hex SHA-256), used as ETag: equal content gives an
        /// equal checksum.
        /// </summary>
        public static string GenerateChecksum(this object value)
        {
            var json = JsonConvert.SerializeObject(value);
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json))).ToLowerInvariant();
        }

        /// <summary>
        /// Writes a TimeSpan as "HH:mm" and reads "HH:mm" (or any TimeSpan text) back.
        /// </summary>
        public class TimeSpanHoursMinutesConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value is TimeSpan ts)
                {
                    writer.WriteValue(ts.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
                }
                else
                {
                    writer.WriteNull();
                }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return objectType == typeof(TimeSpan?) ? null : (object)TimeSpan.Zero;
                }

                var text = reader.Value?.ToString();
                if (string.IsNullOrWhiteSpace(text))
                {
                    return objectType == typeof(TimeSpan?) ? null : (object)TimeSpan.Zero;
                }

                if (TimeSpan.TryParseExact(text, new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture, out var result)
                    || TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }

                throw new JsonSerializationException($"Invalid time '{text}', expected HH:mm");
            }
        }
    }
}
