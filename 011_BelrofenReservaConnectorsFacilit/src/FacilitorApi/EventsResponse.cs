/*
 * Result holder that bundles reservations with a success flag, an error text and an exception.
 */
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
	public class EventsResponse
	{
		public IEnumerable<Reservation> Events { get; set; }
		public bool Success { get; set; }
		public string Error { get; set; }
		public Exception Exception { get; set; }
	}
}
