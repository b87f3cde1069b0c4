/*
 * Event arguments that carry a sequence of event details, stored as the reference passed in.
 */
using System;
using System.Collections.Generic;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Common
{
    public class EventDetailsArgs : EventArgs
    {
        public IEnumerable<EventDetail> Events { get; set; }

        public EventDetailsArgs(IEnumerable<EventDetail> events)
        {
            Events = events;
        }
    }
}
