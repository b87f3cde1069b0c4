/*
 * Date and time helpers built on DateTime, TimeSpan and the TimeZoneConverter library.
 * Working-hour totals walk a day-by-day range and add up the configured span for each weekday
 * found in a dictionary of StartEndHours. Time-zone helpers resolve an id through
 * TimeZoneConverter first and the system time-zone store second, returning null instead of
 * throwing; GetToday and GetDateTimeWithTimeZone build on that lookup with a local fallback. The
 * remaining truncation, comparison, range and day-boundary helpers stand alone, and their results
 * depend on the DateTimeKind of their inputs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Belrofen.Common;
using Serilog;
using TimeZoneConverter;

namespace Belrofen.Common
{
    public static class DateUtils
    {
        /// <summary>
        /// Cached tick length for TruncateSeconds.
        /// </summary>
        private static readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);

        /// <summary>
        /// One day's working window; both ends are serialised as hours and minutes by the shared
        /// converter.
        /// </summary>
        public struct StartEndHours
        {
            [JsonConverter(typeof(Common.JsonUtils.TimeSpanHoursMinutesConverter))]
            public TimeSpan Start { get; set; }
            [JsonConverter(typeof(Common.JsonUtils.TimeSpanHoursMinutesConverter))]
            public TimeSpan End { get; set; }
        }

        public static double GetSumWorkingHours(DateTime startDate, DateTime endDate, IDictionary<DayOfWeek, StartEndHours> workHours)
        {
            if (workHours != null && workHours.Any())
            {
                // Each date in the inclusive range adds End minus Start of its weekday, and
                // weekdays missing from the dictionary add nothing, so Monday to Friday
                // 09:00-17:00 over a full week gives 40.
                return DateRange(startDate, endDate)
                    .Where(d => workHours.ContainsKey(d.DayOfWeek))
                    .Select(d => new { date = d, hours = workHours[d.DayOfWeek] })
                    .Sum(a => (a.hours.End - a.hours.Start).TotalHours);
            }
            // No schedule means every calendar day counts whole; time of day is dropped, so a
            // three-day range gives 72 hours.
            return (endDate.Date.AddDays(1) - startDate.Date).TotalHours;
        }

        public static double GetSumWorkingHoursForMonth(int year, int month, IDictionary<DayOfWeek, StartEndHours> workHours)
        {
            var startDate = new DateTime(year, month, 1);
            // The last day comes from DaysInMonth, so the range covers every day of the month, a
            // leap February included.
            var endDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            return GetSumWorkingHours(startDate, endDate, workHours);
        }

        public static IEnumerable<DateTime> DateRange(DateTime startDate, DateTime endDate)
        {
            // Both ends are inclusive, and each element keeps startDate's time of day, so equal
            // dates give one element. Days counts whole 24-hour spans, so an end that is earlier
            // in its day than the start's time leaves out the last date.
            return Enumerable.Range(0, (endDate - startDate).Days + 1).Select(d => startDate.AddDays(d));
        }

        public static IEnumerable<DateTime> DateRangeByHours(DateTime startDate, DateTime endDate)
        {
            // Whole hours only, end exclusive: 10:00 to 13:30 is 3.5 hours, truncated to 3, giving
            // 10:00, 11:00 and 12:00.
            return Enumerable.Range(0, (int)(endDate - startDate).TotalHours).Select(d => startDate.AddHours(d));
        }

        /// <summary>
        /// The last colon always sits in the zzz offset, so +01:00 becomes +0100 while the colons
        /// of the time stay.
        /// </summary>
        public static string GetIso8601(DateTime dateTime)
        {
            // ReSharper disable once StringLiteralTypo
            string dateString = dateTime.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
            // remove the last ":"
            return dateString.Remove(dateString.LastIndexOf(':'), 1);
        }

        /// <summary>
        /// Truncate a DateTime to subsecond precision
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="timeSpan">Minimum precision, eg. 10 remove last digit of milliseconds, TimeSpan.FromMinutes(1) remove seconds</param>
        /// <returns></returns>
        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero)
            {
                throw new ArgumentException("timeSpan cannot be zero", nameof(timeSpan));
            }
            // Subtracts the remainder of the tick count, rounding down and keeping Kind: 10:07:45
            // with one minute gives 10:07:00.
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }

        // Truncate a DateTime to seconds
        public static DateTime TruncateSeconds(this DateTime dateTime)
        {
            return dateTime.AddTicks(-(dateTime.Ticks % OneSecond.Ticks));
        }

        // Truncate a DateTime to month
        public static DateTime TruncateMonth(this DateTime dateTime)
        {
            // First day of the month at midnight, with Kind kept.
            return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, dateTime.Kind);
        }

        // compare dates that may differ in seconds/milliseconds
        public static int CompareDates(DateTime date1, DateTime date2)
        {
            // Both sides go to UTC first so values of different kinds compare; minute truncation
            // then makes 10:07:01 and 10:07:59 equal, while 10:07:59 and 10:08:00 are not.
            var truncatedDate1 = Truncate(date1.ToUniversalTime(), TimeSpan.FromMinutes(1));
            var truncatedDate2 = Truncate(date2.ToUniversalTime(), TimeSpan.FromMinutes(1));
            if (truncatedDate1 == truncatedDate2)
            {
                return 0;
            }
            else if (truncatedDate1 < truncatedDate2)
            {
                return -1;
            }
            return 1;
        }

        public static DateTime MinDateTime(DateTime date1, DateTime date2)
        {
            return date1 <= date2 ? date1 : date2;
        }

        public static int CompareDates(DateTime? date1, DateTime? date2)
        {
            if (!date1.HasValue && !date2.HasValue)
            {
                return 0;
            }
            if (date1.HasValue && date2.HasValue)
            {
                return CompareDates(date1.Value, date2.Value);
            }
            // Exactly one side null gives -1, whichever side it is.
            return -1;
        }

        /// <summary>
        /// Both bounds are inclusive; every value is converted to UTC, where ToUniversalTime treats
        /// an Unspecified kind as local.
        /// </summary>
        public static bool WithinRangeUTC(DateTime dateTime, DateTime startDateTime, DateTime endDateTime)
        {
            var dateTimeUtc = dateTime.ToUniversalTime();
            return dateTimeUtc >= startDateTime.ToUniversalTime()
                   && dateTimeUtc <= endDateTime.ToUniversalTime();
        }

        /// <summary>
        /// Get TimeZoneInfo from Iana or Win TimeZoneId
        /// </summary>
        /// <param name="timeZoneId">IANA or Windows TimeZoneId</param>
        /// <returns>null if timeZoneId not found or invalid</returns>
        public static TimeZoneInfo GetTimeZoneInfoFromId(string timeZoneId)
        {
            if (string.IsNullOrEmpty(timeZoneId))
            {
                return null;
            }

            if (TZConvert.TryGetTimeZoneInfo(timeZoneId, out var tzi))   // IANA id
                return tzi;

            // Ids that TZConvert cannot resolve get one more try in the system store; the two
            // caught exceptions turn a failed lookup into null.
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);   // Windows id
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
            catch (InvalidTimeZoneException) //linux returns InvalidTimeZoneException for windows timezones
            {
                return null;
            }
        }

        public static string GetIanaTimeZoneId(string sourceTimeZoneId)
        {
            if (string.IsNullOrEmpty(sourceTimeZoneId))
            {
                return null;
            }

            // https://unicode.org/cldr/charts/34/supplemental/zone_tzid.html
            // https://unicode.org/cldr/charts/34/supplemental/metazone_mapping.html
            // https://github.com/aspnet/AspLabs/blob/master/src/TimeZone/IanaTimeZoneMapping.cs

            if (TZConvert.TryWindowsToIana(sourceTimeZoneId, out var tzi))
                return tzi;
            // Tried in order: Windows id mapping, Rails name mapping, then an already valid IANA
            // name returned unchanged; otherwise null.
            if (TZConvert.TryRailsToIana(sourceTimeZoneId, out tzi))
                return tzi;
            if (TZConvert.KnownIanaTimeZoneNames.Contains(sourceTimeZoneId))
                return sourceTimeZoneId;

            return null;
        }

        public static string GetWinTimeZoneId(string sourceTimeZoneId)
        {
            if (string.IsNullOrEmpty(sourceTimeZoneId))
            {
                return null;
            }

            // Mirror of GetIanaTimeZoneId: IANA mapping, Rails mapping, then an already valid
            // Windows id returned unchanged.
            if (TZConvert.TryIanaToWindows(sourceTimeZoneId, out var tzi))
                return tzi;
            if (TZConvert.TryRailsToWindows(sourceTimeZoneId, out tzi))
                return tzi;
            if (TZConvert.KnownWindowsTimeZoneIds.Contains(sourceTimeZoneId))
                return sourceTimeZoneId;

            return null;
        }

        public static DateTime GetToday(string timeZone)
        {
            var tzi = GetTimeZoneInfoFromId(timeZone);

            if (tzi == null)
            {
                // An unresolved zone falls back to the machine's local date.
                return DateTime.Today;
            }

            // The current UTC instant is converted into the zone and then cut to its date, so near
            // midnight this can differ from the machine's date.
            return TimeZoneInfo.ConvertTime(DateTime.UtcNow, tzi).Date;
        }

        // http://stackoverflow.com/a/232621/314291
        public static IEnumerable<TimeSpan> TimeIntervals(TimeSpan inclusiveStart, TimeSpan exclusiveEnd, TimeSpan increment)
        {
            // End is exclusive; increment must be positive for the loop to end.
            for (var time = inclusiveStart; time < exclusiveEnd; time += increment)
            {
                yield return time;
            }
        }

        // http://x-team.com/2012/08/an-opinionated-guide-to-c-datetime-and-timezones-part-5/
        public static DateTime StartOfDay(this DateTime dateTime, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            // Converts only when the requested kind differs from the input's, and an Unspecified
            // request keeps the wall-clock date. The result is midnight labelled with the
            // requested kind.
            if (kind == DateTimeKind.Utc && dateTime.Kind != DateTimeKind.Utc)
            {
                dateTime = dateTime.ToUniversalTime();
            }
            else if (kind == DateTimeKind.Local && dateTime.Kind != DateTimeKind.Local)
            {
                dateTime = dateTime.ToLocalTime();
            }
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, kind);
        }

        public static DateTime EndOfDay(this DateTime dateTime, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            // Converts for Utc and Local requests even when the input is already that kind, which
            // changes nothing then. The result is 23:59:59 with no fraction, so times later in
            // that last second fall after it.
            if (kind == DateTimeKind.Utc)
            {
                dateTime = dateTime.ToUniversalTime();
            }
            else if (kind == DateTimeKind.Local)
            {
                dateTime = dateTime.ToLocalTime();
            }
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, kind);
        }

        /// <summary>
        /// Change time represented for DateTimeKinds
        ///
        /// If DateTime is in UTC kind, convert from time in tzi time to corresponding time in UTC
        /// Always returns kind
        /// 
        /// To Get Start of day for some date:
        /// var d = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, DateTimeKind.Local);// always a local date/time
        /// dateTime = GetTimeRepresentedAsKind(d, TimeZone, DateTimeKind.Utc);// returns the UTC time that is 00:00 in the local timezone
        /// </summary>
        /// <param name="dateTime">Should always be a local date/time (start or end of day date)</param>
        /// <param name="tzi"></param>
        /// <param name="kind">The kind the time is to be represented as before conversion</param>
        /// <returns></returns>
        public static DateTime GetTimeRepresentedAsKind(this DateTime dateTime, TimeZoneInfo tzi, DateTimeKind kind)
        {
            // An Unspecified input, or a null tzi, is only relabelled; otherwise the value is
            // first converted into tzi, then relabelled as kind without shifting the clock.
            if (dateTime.Kind != DateTimeKind.Unspecified && tzi != null)
            {
                dateTime = TimeZoneInfo.ConvertTime(dateTime, tzi);
            }

            return DateTime.SpecifyKind(dateTime, kind);
        }

        public static bool IsSameDate(this DateTime thisDate, DateTime date)
        {
            return thisDate.Date == date.Date;
        }

        public static string ToShortName(this DayOfWeek dayOfWeek)
        {
            // First three letters of the enum name; Monday gives Mon.
            return dayOfWeek.ToString().Substring(0, 3);
        }

        public static TimeSpan EarliestWorkHour(this IDictionary<DayOfWeek, DateUtils.StartEndHours> workHours)
        {
            // An empty dictionary makes Min throw, and likewise Max below.
            return workHours.Values.Min(x => x.Start);
        }

        public static TimeSpan LatestWorkHour(this IDictionary<DayOfWeek, DateUtils.StartEndHours> workHours)
        {
            return workHours.Values.Max(x => x.End);
        }

        public static DateTime SetTime(this DateTime dateTime, int hours, int minutes = 0, int seconds = 0)
        {
            // Replaces the time of day rather than adding to it; Kind is kept.
            return dateTime.Date.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
        }

        public struct DateTimeWithTimeZone
        {
            public DateTime DateTime { get; set; }
            public string TimeZoneId { get; set; }
            public string WinTimeZoneId { get; set; }
        }

        public static DateTimeWithTimeZone GetDateTimeWithTimeZone(string timezone, DateTime dateTimeUtc)
        {
            // An unresolved id falls back to the local zone for the conversion, yet TimeZoneId
            // still stores the input as given. WinTimeZoneId uses the Windows id of the local zone
            // whenever the input yields none.
            var tzi = GetTimeZoneInfoFromId(timezone);
            if (tzi == null)
            {
                Log.Warning("TimeZoneInfo not found for {TimeZone}, using Local TimeZone", timezone);
                tzi = TimeZoneInfo.Local;
            }

            return new DateTimeWithTimeZone
            {
                DateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTimeUtc, tzi),
                TimeZoneId = timezone,
                WinTimeZoneId = GetWinTimeZoneId(timezone) ?? GetWinTimeZoneId(TimeZoneInfo.Local.Id)
            };
        }

        public static TimeSpan Min(params TimeSpan[] values)
        {
            // Empty input throws, as LINQ Min does on an empty sequence of values.
            return values.Min();
        }

        public static TimeSpan Max(params TimeSpan[] values)
        {
            return values.Max();
        }

        public static TimeSpan? TimeSpanFromNullableSeconds(int? seconds)
        {
            // Null passes through; any other value is read as whole seconds.
            if (seconds == null)
            {
                return null;
            }

            return TimeSpan.FromSeconds(seconds.Value);
        }
    }
}
