/*
 * Wraps a SOAP scheduling client and its credentials to list, read, create, shorten, resize and
 * cancel room reservations, turning the service's reservation data into EventDetail objects. Room
 * ids must be the resource prefix followed by an integer, and event ids must parse as integers.
 * When an id does not fit, the method returns an empty, null or false result without calling the
 * service. Reads pass through ConvertReservation, which turns the service's local wall-clock
 * schedule into UTC. Updates go through FetchAndModify: fetch, check rules, change in place,
 * submit. CheckAndLogRules judges every write result and logs each broken rule.
 */
using Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;
using Belrofen.Reserva.Model.RoomFacilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Belrofen.Model;
using Belrofen.Reserva.Model;
using System.Threading.Tasks;
using Belrofen.Common;
using Belrofen.Common.Encryption;
using Belrofen.Reserva.Common;
using EventDetail = Belrofen.Reserva.Model.EventDetail;

namespace Belrofen.Reserva.Connectors.ResourceScheduler
{
	/// <summary>
	/// Instances hold only the client and credentials, so no state is shared between calls.
	/// </summary>
	class Events
	{
		private readonly ResourceSchedulerServiceSoapClient rs;
		private readonly RSCredentials creds;

		public Events(ResourceSchedulerServiceSoapClient rs, RSCredentials creds)
		{
			this.rs = rs;
            this.creds = creds;
		}

		public async Task<IEnumerable<EventDetail>> ListEvents(Room room, DateTime start, DateTime end)
		{
			// Rooms whose SourceId lacks the resource prefix belong to another source, so they
			// give an empty list instead of an error.
			if (string.IsNullOrEmpty(room.SourceId) || !room.SourceId.StartsWith(Rooms.RESOURCE_PREFIX))
			{
				return Enumerable.Empty<EventDetail>();
			}
			// The part after the prefix must be an integer; for example, prefix plus "42" gives
			// resource 42, while a non-numeric suffix ends the call with no events.
			var resourceId = ParseRoomId(room.SourceId);
			if (!resourceId.HasValue)
			{
				return Enumerable.Empty<EventDetail>();
			}
			// Both bounds are sent as ISO 8601 round-trip strings in UTC, and the request's time
			// zone is given as UTC to match.
			var rsr = new ReservationsByResourceRequest()
			{
				Start = start.ToUniversalTime().ToString("o"),
				End = end.ToUniversalTime().ToString("o"),
				ResourceId = resourceId.Value,
				IsCombo = room.IsCombo,
				TimeZoneId = "UTC"
			};
			var r = await rs.GetReservationsByResourceAsync(creds, rsr);
			// Each result is converted with the local room's Id, not its SourceId, so events point
			// back to the local room; the Select is deferred and runs when the caller enumerates
			// it.
			return r.GetReservationsByResourceResult.ToList().Select(r => ConvertReservation(room.Id, r)); ;
		}

		/// <summary>
		/// The Uid combines the room Id with the reservation id, written in invariant culture. If
		/// the schedule's zone has no IANA mapping, the server's local zone is used instead.
		/// </summary>
		public static EventDetail ConvertReservation(string roomId, ReservationData r)
		{
			var rbd = r.ReservationBaseData;
			var sd = r.ScheduleData;
			GetStartEndUtc(sd, out var startUtc, out var endUtc);
			string sourceId = rbd.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
			var ev = new EventDetail
			{
				RoomId = roomId,
				StartTime = startUtc,
				EndTime = endUtc,
				Description = rbd.Notes,
				Subject = rbd.Description,
				Uid = Crypto.Hash256(roomId, sourceId),
				SourceId = sourceId,
				TimeZone = DateUtils.GetIanaTimeZoneId(sd.TimeZoneId) ?? DateUtils.GetIanaTimeZoneId(TimeZoneInfo.Local.Id),
				Private = rbd.IsPrivate,
				AllDay = IsAllDay(sd),
				Organiser = GetOrganiser(rbd),
				Invitees = rbd.Attendees.Select(a => new Invitee()
				{
					Name = a.FullName,
					Email = a.EmailAddress
				})
			};
			return ev;
		}

		/// <summary>
		/// Start and End are wall-clock strings in "yyyy-MM-dd HH:mm:ss" form, in the schedule's
		/// zone. ParseExact throws if they do not match that form. When End is empty, the end is
		/// Start plus Duration ticks; for example, 09:00 with 18,000,000,000 ticks (30 minutes)
		/// ends at 09:30. An unknown zone logs a warning and falls back to the server's local zone.
		/// </summary>
		private static void GetStartEndUtc(ScheduleData schedule, out DateTime startUtc, out DateTime endUtc)
		{
			var startLocal = DateTime.ParseExact(schedule.Start, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			var endLocal = string.IsNullOrEmpty(schedule.End) ? startLocal.AddTicks(schedule.Duration) : DateTime.ParseExact(schedule.End, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			var tz = DateUtils.GetTimeZoneInfoFromId(schedule.TimeZoneId);
			if (tz == null)
			{
				Serilog.Log.Warning("TimeZoneInfo not found for {TimeZone}, using Local TimeZone", schedule.TimeZoneId);
				tz = TimeZoneInfo.Local;
			}
			startUtc = TimeZoneInfo.ConvertTimeToUtc(startLocal, tz);
			endUtc = TimeZoneInfo.ConvertTimeToUtc(endLocal, tz);
		}

		/// <summary>
		/// A Duration of a full day or more counts as all-day; 23h59m does not.
		/// </summary>
		private static bool IsAllDay(ScheduleData scheduleData)
		{
			return TimeSpan.FromTicks(scheduleData.Duration) >= TimeSpan.FromDays(1);
		}

		/// <summary>
		/// An organiser is returned when either the name or the email is present, so the other
		/// field may be empty; with both missing, the result is null.
		/// </summary>
		private static NameEmail GetOrganiser(ReservationBaseData rbd)
		{
			if (!string.IsNullOrEmpty(rbd.CreatedForUserName) || !string.IsNullOrEmpty(rbd.CreatedForUserEmail))
			{
				return new NameEmail
				{
					Name = rbd.CreatedForUserName,
					Email = rbd.CreatedForUserEmail,
				};
			}
			return null;
		}

		/// <summary>
		/// Accepts plain integers only; "123" gives 123, while "abc" or "" gives null.
		/// </summary>
		private int? ExtractSourceId(string eventid)
		{
			if (int.TryParse(eventid, out var sourceId))
			{
				return sourceId;
			}
			return null;
		}
		/// <summary>
		/// A reservation marked valid passes at once, and one marked invalid but listing no broken
		/// rules also passes. Otherwise each own and child rule is logged under the context label,
		/// and the result is false.
		/// </summary>
		private bool CheckAndLogRules(string context, BaseData data)
		{
			if (data.IsValid)
			{
				return true;
			}
			if (data.AllChildBrokenBusinessRules.Length == 0 && data.BrokenBusinessRules.Length == 0)
			{
				return true;
			}
			foreach (var br in data.BrokenBusinessRules)
			{
				Serilog.Log.Warning($"{context} broken rule {br.RuleName}: {br.Description}");
			}
			foreach (var cbr in data.AllChildBrokenBusinessRules)
			{
				Serilog.Log.Warning($"{context} broken child rule {cbr.RuleName}: {cbr.Description}");
			}
			return false;
		}

		/// <summary>
		/// A conflict is a broken own or child rule on the "IsAvailable" property; valid data is
		/// never a conflict.
		/// </summary>
		public bool IsConflict(BaseData data)
		{
			if (!data.IsValid)
			{
				if (data.BrokenBusinessRules.Any(r => r.Property == "IsAvailable"))
				{
					return true;
				}
				if (data.AllChildBrokenBusinessRules.Any(r => r.Property == "IsAvailable"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sends only the id plus fixed notes and description; the result is the rule check on the
		/// delete response.
		/// </summary>
		public async Task<bool> CancelReservation(string eventid)
		{
			var sourceId = ExtractSourceId(eventid);
			if (!sourceId.HasValue)
			{
				return false;
			}

			var r = new ReservationData
			{
				ReservationBaseData = new ReservationBaseData() { 
					Id = sourceId.Value,
					Notes = "Deleted by Reserva",
					Description = "Deleted by Reserva"
				}
			};
			var dr = await rs.DeleteReservationAsync(creds, r);
			return CheckAndLogRules("Cancel reservation", dr.DeleteReservationResult);
		}

		/// <summary>
		/// Returns null for a non-integer id or an empty service result; no rule check is made on
		/// reads here.
		/// </summary>
		public async Task<EventDetail> GetEvent(string roomId, string eventId)
		{
			var sourceId = ExtractSourceId(eventId);
			if (!sourceId.HasValue)
			{
				return null;
			}

            var rr = new ReservationRequest()
            {
                ReservationId = sourceId.Value,
            };
            var r = await rs.GetReservationAsync(creds, rr);

			var reservation = r?.GetReservationResult;
			if (reservation == null)
			{
				return null;
			}
			return ConvertReservation(roomId, reservation);
		}

		/// <summary>
		/// The callback changes the fetched reservation in place and returns whether to submit it.
		/// Returning false skips the submit and gives false. A fetched reservation that already
		/// breaks rules is never passed to the callback.
		/// </summary>
		private async Task<bool> FetchAndModify(string context, string eventid, Func<ReservationData, bool> modify)
		{
			var sourceId = ExtractSourceId(eventid);
			if (!sourceId.HasValue)
			{
				return false;
			}
            var rr = new ReservationRequest()
            {
                ReservationId = sourceId.Value,
            };
            var r = await rs.GetReservationAsync(creds, rr);
			var existing = r?.GetReservationResult;
			if (existing != null)
			{
				if (!CheckAndLogRules("Get reservation", existing))
				{
					return false;
				}

				if (modify(existing))
				{
					var sr = await rs.SubmitReservationAsync(creds, existing);
					return CheckAndLogRules(context, sr.SubmitReservationResult);
				}
			}
			return false;
		}

		/// <summary>
		/// Shortens the meeting so it ends now, with a one-minute floor. A meeting whose end is
		/// already past is left unsubmitted.
		/// </summary>
		public async Task<bool> EndNow(string eventid)
		{
			return await FetchAndModify("End now", eventid, existing =>
			{
                GetStartEndUtc(existing.ScheduleData, out var startUtc, out var endUtc);

                var now = DateTime.UtcNow;
				if(endUtc < now)
				{
					Serilog.Log.Warning("End now - meeting already ends before now");
					return false;
				}
				// Start 10:00 UTC and now 10:25 gives 25 minutes; now 10:00:30 is within the first
				// minute, so the duration becomes 1 minute.
				var newDuration = now > startUtc.AddMinutes(1) ? now.Subtract(startUtc) : TimeSpan.FromMinutes(1);
				existing.ScheduleData.Duration = newDuration.Ticks;
				return true;
			});
		}

		/// <summary>
		/// Replaces the total length measured from the start rather than adding to it; 45 gives a
		/// 45-minute meeting whatever its old length.
		/// </summary>
		public async Task<bool> SetDuration(string eventid, int minutes)
		{
			return await FetchAndModify("Extend event", eventid, existing =>
			{
				var newDuration = TimeSpan.FromMinutes(minutes);
				existing.ScheduleData.Duration = newDuration.Ticks;
				return true;
			});
		}

		/// <summary>
		/// Null, empty, unprefixed or non-numeric ids give null.
		/// </summary>
		private int? ParseRoomId(string roomid)
		{
			if (!string.IsNullOrEmpty(roomid) && roomid.StartsWith(Rooms.RESOURCE_PREFIX) && int.TryParse(roomid.Substring(Rooms.RESOURCE_PREFIX.Length), out var resourceId))
			{
				return resourceId;
			}
			return null;
		}

		/// <summary>
		/// The steps run in this order: get a blank reservation, fill it, assign the room, check
		/// rules, then submit. A failed assignment throws BookingException. After submit, an
		/// availability clash throws ConflictBookingException and any other failure throws
		/// BookingException. An unparseable room SourceId returns null before any service call.
		/// </summary>
		public async Task<EventDetail> CreateReservation(Room room, DateTime startTimeUtc, int durationMinutes, string subject, string timezone, string organiserEmail, IEnumerable<Invitee> invitees)
		{
			var duration = TimeSpan.FromMinutes(durationMinutes);

			var sourceRoomId = ParseRoomId(room.SourceId);
			if (!sourceRoomId.HasValue)
			{
				Serilog.Log.Error("Missing or invalid SourceId in Resource");
				return null;
			}


			// The service supplies the blank reservation, so fields not set below keep its
			// defaults.
			var rr = new ReservationRequest();
			var nr = await rs.GetNewReservationAsync(creds, rr);
			var r = nr.GetNewReservationResult;

            // The UTC start is turned into wall-clock time in the requested zone and stored with
            // that zone's Windows id, which is the form GetStartEndUtc reads back.
            var startTime = DateUtils.GetDateTimeWithTimeZone(timezone, startTimeUtc);

            r.ReservationBaseData.Description = subject;
			r.ScheduleData.TimeZoneId = startTime.WinTimeZoneId;
			r.ScheduleData.Start = startTime.DateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			r.ScheduleData.Duration = duration.Ticks;
			if (!string.IsNullOrEmpty(organiserEmail))
			{
				r.ReservationBaseData.CreatedForUserEmail = organiserEmail;
				// The organiser's name comes from the invitee whose email matches
				// case-insensitively, and is null when none matches.
				r.ReservationBaseData.CreatedForUserName = invitees?.FirstOrDefault(i => string.Equals(i.Email, organiserEmail, StringComparison.OrdinalIgnoreCase))?.Name;
			}
			// Null invitees leave Attendees null instead of empty.
			r.ReservationBaseData.Attendees = invitees?.Select(i => new ReservationAttendeeData()
			{
				FullName = i.Name,
				EmailAddress = i.Email
			}).ToArray();

            var req = new ResourceRequest
            {
                ResourceId = sourceRoomId.Value,
                IsCombo = room.IsCombo,
                SetupId = 0
            };
			var ra = await rs.AssignResourceToReservationAsync(creds, r, req);
			// The assignment returns the reservation to use from here on, so later edits apply to
			// that result.
			r = ra.AssignResourceToReservationResult;

			if (!CheckAndLogRules("Create Reservation", r))
			{
				throw new BookingException("Error in booking");
			}

			r.ReservationBaseData.Notes = "";
			r.ReservationBaseData.BookingSource = "PIR Sensor";

			var rr2 = await rs.SubmitReservationAsync(creds, r);
			r = rr2.SubmitReservationResult;
			// A successful submit is converted with the local room Id, as in ListEvents.
			if (CheckAndLogRules("Save New Reservation", r))
			{
				return ConvertReservation(room.Id, r);
			}
			if (IsConflict(r))
			{
				throw new ConflictBookingException("Rejected due to room availability" );
			}
			throw new BookingException("Error in booking");
		}
	}
}
