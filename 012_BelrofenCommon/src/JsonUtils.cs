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
            // The output depends on the property order and on JsonConvert's global default
            // settings. Changing either changes every checksum, even for equal content.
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
                    // Whole hours, so the end of a day is "24:00".
                    writer.WriteValue(string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", (int)ts.TotalHours, ts.Minutes));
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
                    // A null read into a non-nullable TimeSpan becomes zero instead of failing. An
                    // empty or blank string does the same.
                    return objectType == typeof(TimeSpan?) ? null : (object)TimeSpan.Zero;
                }

                var text = reader.Value?.ToString();
                if (string.IsNullOrWhiteSpace(text))
                {
                    return objectType == typeof(TimeSpan?) ? null : (object)TimeSpan.Zero;
                }

                var parts = text.Split(':');
                // NumberStyles.None rejects signs and spaces, and minutes must be below 60.
                // Anything else, such as "-1:00" or "10:75", goes to TimeSpan.TryParse. Hours have
                // no upper limit, so "24:00" reads as one day.
                if (parts.Length == 2
                    && int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var hours)
                    && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var minutes)
                    && minutes < 60)
                {
                    return new TimeSpan(hours, minutes, 0);
                }

                if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var result))
                {
                    return result;
                }

                throw new JsonSerializationException($"Invalid time '{text}', expected HH:mm");
            }
        }
    }
}
