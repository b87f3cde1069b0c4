using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using Serilog;

namespace Belrofen.Reserva.Connectors.ExchangeEws.Ews
{
    internal static class EwsCommon
    {
        /// <summary>
        /// Attempts made in all before a busy reply is passed on.
        /// </summary>
        private const int MaxAttempts = 3;

        /// <summary>
        /// Runs the EWS call, and while the server replies that it is busy (throttling) waits the
        /// back-off it asks for and sends the call again; with failOnBusy the first busy reply is
        /// passed on.
        /// </summary>
        public static async Task<T> RetryBusy<T>(Func<Task<T>> action, string mailbox, bool failOnBusy, CancellationToken token)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await action();
                }
                catch (ServerBusyException ex) when (!failOnBusy && attempt < MaxAttempts)
                {
                    Log.Warning("Exchange server busy on mailbox {Mailbox}, retrying in {BackOff} ms", mailbox, ex.BackOffMilliseconds);
                    await Task.Delay(Math.Max(ex.BackOffMilliseconds, 100), token);
                }
            }
        }

        public static Task RetryBusy(Func<Task> action, string mailbox, bool failOnBusy, CancellationToken token)
        {
            return RetryBusy(async () =>
            {
                await action();
                return true;
            }, mailbox, failOnBusy, token);
        }

        /// <summary>
        /// The UTC time of an appointment time: a value of unspecified kind is a wall-clock time in
        /// the given zone (UTC when none).
        /// </summary>
        public static DateTime UtcTime(DateTime value, TimeZoneInfo timeZone)
        {
            switch (value.Kind)
            {
                case DateTimeKind.Utc:
                    return value;
                case DateTimeKind.Local:
                    return value.ToUniversalTime();
                default:
                    return TimeZoneInfo.ConvertTimeToUtc(value, timeZone ?? TimeZoneInfo.Utc);
            }
        }
    }
}
