/*
 * Parses loosely formatted input strings into a list of trimmed values and a UTC calendar date.
 */
using System;
using System.Collections.Generic;
using Belrofen.Common;

namespace Belrofen.Reserva.WebAPI
{
    public static class Utils
    {
        /// <summary>
        /// Returns null rather than an empty sequence for null input, so callers can tell a missing
        /// list from an empty one; otherwise the input is split on ','.
        /// </summary>
        public static IEnumerable<string> ParseStringList(string values)
        {
            if (values == null)
            {
                return null;
            }

            return values.SplitAndTrim(',');
        }

        /// <summary>
        /// Null or whitespace input gives null, and unparseable text makes DateTime.Parse throw
        /// FormatException. Text with no zone is read as UTC, and the UTC day is returned with the
        /// time cleared. For example, 01:00 at offset +02:00 gives the previous UTC day.
        /// </summary>
        public static DateTime? ParseDate(string date)
        {
            if (!string.IsNullOrWhiteSpace(date))
            {
                date = date.Trim();
                if (!date.EndsWith('Z') && DateTime.Parse(date).Kind == DateTimeKind.Unspecified)
                {
                    // Try to parse UTC time
                    date += "Z";
                }
                var dateTime = DateTime.Parse(date);
                return dateTime.ToUniversalTime().Date;
            }

            return null;
        }
    }
}
