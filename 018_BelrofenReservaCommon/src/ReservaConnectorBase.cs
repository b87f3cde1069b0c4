using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Belrofen.Common.Connections;
using Belrofen.Reserva.Model;
using Serilog;

#nullable enable

namespace Belrofen.Reserva.Common
{
    /// <summary>
    /// Requires ConnectionData to be a ReservaConnectionBase; Start and End throw
    /// InvalidCastException otherwise.
    /// </summary>
    public abstract class ReservaConnectorBase : ConnectorBase
    {
        /// <summary>
        /// Gets the time to do the interval fetch from.
        /// </summary>
        /// <value>The start.</value>
        public DateTime Start
        {
            get
            {
                var now = DateTime.UtcNow;
                now = now.Add(-((ReservaConnectionBase)ConnectionData).StartOffset);
                // Truncated to midnight UTC, so a StartOffset of 1 day at 15:30 on the 10th gives
                // the 9th at 00:00.
                return now.Date; // don't need any times
            }
        }

        /// <summary>
        /// Gets the time to do the interval fetch to.
        /// </summary>
        /// <value>The end.</value>
        public DateTime End
        {
            get
            {
                var now = DateTime.UtcNow;
                now = now.Add(((ReservaConnectionBase)ConnectionData).EndOffset);
                // Truncated to midnight UTC, so an EndOffset of 2 days at 15:30 on the 10th gives
                // the 12th at 00:00.
                return now.Date; // don't need any times
            }
        }

        public event EventHandler<EventDetailsArgs>? NewEvents;

        protected virtual void RaiseNewEvents(IEnumerable<EventDetail> newEvents)
        {
            NewEvents?.Invoke(this, new EventDetailsArgs(newEvents));
        }
    }
}
