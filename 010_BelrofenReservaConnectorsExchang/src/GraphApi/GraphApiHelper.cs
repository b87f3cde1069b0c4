/*
 * Maps Graph call failures and converts Graph date-time values for the connector.
 * RunApiActionAsync wraps each Graph call so that Azure Identity sign-in failures become
 * ConnectorActionUnauthorizedException, whether raised bare or inside a ServiceException.
 * ToDateTimeUtc turns a Graph DateTimeTimeZone into a UTC DateTime. It relies on the private
 * ToDateTimeOffset to settle wall-clock times that daylight-saving changes make ambiguous or skip.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Azure.Identity;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Belrofen.Common;
using Belrofen.Reserva.Common;

namespace Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi
{
    public static class GraphApiHelper
    {
        /// <summary>
        /// ParseExact needs exactly seven fractional-second digits here, and K reads a trailing "Z"
        /// or numeric offset.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffffK";

        /// <summary>
        /// Only Azure Identity sign-in failures become an unauthorised-action error; every other
        /// exception passes through unchanged. The Graph client raises them unwrapped.
        /// </summary>
        public static async Task<T> RunApiActionAsync<T>(Func<Task<T>> action)
        {
            try
            {
                return await action();
            }
            catch (ServiceException e) when (e.InnerException is AuthenticationFailedException)
            {
                throw new ConnectorActionUnauthorizedException("Authentication failure in Azure Identity", e);
            }
            catch (AuthenticationFailedException e)
            {
                throw new ConnectorActionUnauthorizedException("Authentication failure in Azure Identity", e);
            }
        }

        /// <summary>
        /// Same mapping for calls that return no result.
        /// </summary>
        public static async Task RunApiActionAsync(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (ServiceException e) when (e.InnerException is AuthenticationFailedException)
            {
                throw new ConnectorActionUnauthorizedException("Authentication failure in Azure Identity", e);
            }
            catch (AuthenticationFailedException e)
            {
                throw new ConnectorActionUnauthorizedException("Authentication failure in Azure Identity", e);
            }
        }

        public static DateTime ToDateTimeUtc(this DateTimeTimeZone dateTimeTimeZone)
        {
            // AssumeUniversal gives a string with no zone designator an offset of zero, so its
            // clock reading stays unchanged in dto.DateTime.
            var dto = DateTimeOffset.ParseExact(dateTimeTimeZone.DateTime, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            // A nonzero offset or a trailing Z already fixes the instant, so TimeZone is ignored.
            if (dto.Offset != TimeSpan.Zero || dateTimeTimeZone.DateTime.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
            {
                // already converted
                return dto.UtcDateTime;
            }

            // Otherwise the clock time is read as local time in the named zone.
            var sourceTimeZoneInfo = DateUtils.GetTimeZoneInfoFromId(dateTimeTimeZone.TimeZone);
            return ToDateTimeOffset(dto.DateTime, sourceTimeZoneInfo).UtcDateTime;
        }

        private static DateTimeOffset ToDateTimeOffset(this DateTime dateTime, TimeZoneInfo timeZoneInfo)
        {
            TimeSpan offset;

            // The larger offset wins: if 02:30 exists at both +02:00 and +01:00, +02:00 is used,
            // giving 00:30 UTC.
            if (timeZoneInfo.IsAmbiguousTime(dateTime))
            {
                var offsets = timeZoneInfo.GetAmbiguousTimeOffsets(dateTime);
                offset = TimeSpan.FromMinutes(Math.Max(offsets[0].TotalMinutes, offsets[1].TotalMinutes));
            }
            else if (timeZoneInfo.IsInvalidTime(dateTime))
            {
                // A skipped time moves forward by the gap between the offsets a day either side.
                // With +01:00 before and +02:00 after, 02:30 becomes 03:30 at +02:00, which is
                // 01:30 UTC.
                var offsetBefore = timeZoneInfo.GetUtcOffset(dateTime.AddDays(-1));
                var offsetAfter = timeZoneInfo.GetUtcOffset(dateTime.AddDays(1));

                var offsetDiff = offsetAfter - offsetBefore;
                dateTime = dateTime.Add(offsetDiff);
                offset = offsetAfter;
            }
            else
            {
                offset = timeZoneInfo.GetUtcOffset(dateTime);
            }

            return new DateTimeOffset(dateTime, offset);
        }
    }
}
