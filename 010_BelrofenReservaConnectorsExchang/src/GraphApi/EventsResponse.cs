/*
 * Plain holder for the outcome of an events query: Graph events, a success flag, and an error
 * message with its exception.
 */
using Microsoft.Graph.Models;
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.Connectors.ExchangeGraph.GraphApi
{
    public class EventsResponse
    {
        public IEnumerable<Event> Events { get; set; }
        public Boolean Success { get; set; }
        public string Error { get; set; }
        public Exception Exception { get; set; }
    }
}
