/*
 * Holds one calendar event as a JSON-serializable record: booking identifiers, room and organiser,
 * timing, status flags and the invitee list. The time setters store UTC, and the Description
 * setter stores a truncated value. Two computed properties remove setup and breakdown minutes from
 * the stored span. Equals and GetHashCode work over the same fields with the same null handling.
 */
#nullable enable
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using Belrofen.Model;
using System.Collections.Generic;
using System;

namespace Belrofen.Reserva.Model
{
    /// <summary>
    /// CamelCase naming derives JSON keys from property names, e.g. ResourceEmail is read and
    /// written as resourceEmail, so renaming a property changes the wire format.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class EventDetail : Entity<EventDetail>, IEquatable<EventDetail>
    {
        private string? _description;
        private DateTime? _startTime;
        private DateTime? _endTime;

        public string? Uid { get; set; }

        public string? SourceId { get; set; }
        public string? TrackingId { get; set; }
        public string? ResourceEmail { get; set; }
        public string? RoomId { get; set; }
        public string? Subject { get; set; }
        public string? ParentEventName { get; set; }
        public NameEmail? Organiser { get; set; }

        public DateTime? StartTime
        {
            get => _startTime;
            // ToUniversalTime leaves a Utc value as it is and shifts a Local or Unspecified one by
            // the machine's local offset, so the equality check and arithmetic below work on UTC;
            // assigning null stores null.
            set => _startTime = value?.ToUniversalTime();
        }
        public DateTime? EndTime
        {
            get => _endTime;
            set => _endTime = value?.ToUniversalTime();
        }
        /// <summary>
        /// Setup minutes lie inside the booked span: StartTime 09:00 with SetupTime 15 gives 09:15.
        /// A SetupTime of zero or less returns StartTime unchanged, and a null StartTime yields
        /// null.
        /// </summary>
        public DateTime? StartTimeWithoutSetup => SetupTime > 0 ? StartTime?.AddMinutes(SetupTime) : StartTime;
        /// <summary>
        /// Same rule at the end: EndTime 10:00 with BreakdownTime 10 gives 09:50. A BreakdownTime
        /// of zero or less returns EndTime unchanged.
        /// </summary>
        public DateTime? EndTimeWithoutBreakdown => BreakdownTime > 0 ? EndTime?.AddMinutes(-BreakdownTime) : EndTime;

        public bool AllDay { get; set; }

        /// <summary>
        /// Defaults to "single" when not assigned or absent from JSON; Equals compares it exactly,
        /// including case.
        /// </summary>
        public string Type { get; set; } = "single";

        public bool Confirmed { get; set; }
        public bool Cancelled { get; set; }
        public string? Location { get; set; }
        public string? RoomNameOverride { get; set; }
        public bool Private { get; set; }
        public string? Description
        {
            get => _description;
            // The stored value is the result of StringUtils.TruncateString with limit 80, not the
            // assigned string, and Equals and GetHashCode see only that stored value.
            set => _description = StringUtils.TruncateString(value, 80);
        }
        public bool? IsOnline { get; set; }
        public bool? BookedByReserva { get; set; }

        /// <summary>
        /// Include writes a null list as an explicit null even when serializer settings omit nulls.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public IEnumerable<Invitee>? Invitees { get; set; }

        /// <summary>
        /// BreakdownTime and SetupTime are minutes, applied by the WithoutSetup and
        /// WithoutBreakdown properties only when greater than zero.
        /// </summary>
        public int BreakdownTime { get; set; }
        public int SetupTime { get; set; }
        public string? TimeZone { get; set; }
        public string? ETag { get; set; }

        /// <summary>
        /// Get duration for appointment.
        /// </summary>
        public TimeSpan? GetDuration()
        {
            // Uses the stored times, so setup and breakdown are included: 09:00 to 10:30 gives
            // 1:30. A missing time on either side gives null, and an EndTime before StartTime
            // gives a negative span.
            return (StartTime == null || EndTime == null)
                ? null
                : EndTime - StartTime;
        }

        #region Equality

        /// <summary>
        /// Determines equality with another <see cref="EventDetail"/>.
        /// </summary>
        public bool Equals(EventDetail? other)
        {
            // The inherited comparison runs first; other is dereferenced only after it has passed.
            if (!base.Equals(other))
            {
                return false;
            }

            if (Uid != other!.Uid)
            {
                return false;
            }

            // ETag, TrackingId, Subject, ParentEventName, Location, RoomNameOverride, Description
            // and TimeZone treat null and empty as equal via ?? "". Uid, SourceId, ResourceEmail,
            // RoomId and Type compare exactly, so null and "" differ for those.
            if ((ETag ?? "") != (other.ETag ?? ""))
            {
                return false;
            }

            if (SourceId != other.SourceId)
            {
                return false;
            }

            if ((TrackingId ?? "") != (other.TrackingId ?? ""))
            {
                return false;
            }

            if (ResourceEmail != other.ResourceEmail)
            {
                return false;
            }

            if (RoomId != other.RoomId)
            {
                return false;
            }

            if ((Subject ?? "") != (other.Subject ?? ""))
            {
                return false;
            }

            if ((ParentEventName ?? "") != (other.ParentEventName ?? ""))
            {
                return false;
            }

            // Static object.Equals deals with null on either side before it calls Organiser's own
            // Equals.
            if (!Equals(Organiser, other.Organiser))
            {
                return false;
            }

            // The setter has converted both values to UTC, so this compares the same instant
            // whatever Kind was originally assigned.
            if (StartTime != other.StartTime)
            {
                return false;
            }

            if (EndTime != other.EndTime)
            {
                return false;
            }

            if (AllDay != other.AllDay)
            {
                return false;
            }

            if (Type != other.Type)
            {
                return false;
            }

            if (Confirmed != other.Confirmed)
            {
                return false;
            }

            if (Cancelled != other.Cancelled)
            {
                return false;
            }

            if ((Location ?? "") != (other.Location ?? ""))
            {
                return false;
            }

            if ((RoomNameOverride ?? "") != (other.RoomNameOverride ?? ""))
            {
                return false;
            }

            if (Private != other.Private)
            {
                return false;
            }

            if ((Description ?? "") != (other.Description ?? ""))
            {
                return false;
            }

            if (IsOnline != other.IsOnline)
            {
                return false;
            }

            if (BookedByReserva != other.BookedByReserva)
            {
                return false;
            }

            if (BreakdownTime != other.BreakdownTime)
            {
                return false;
            }

            if (SetupTime != other.SetupTime)
            {
                return false;
            }

            if ((TimeZone ?? "") != (other.TimeZone ?? ""))
            {
                return false;
            }

            // Invitee lists go through EqualityHelper.NullableSequenceEqual; each Invitee compares
            // its inherited NameEmail fields plus IsRequired.
            return EqualityHelper.NullableSequenceEqual(Invitees, other.Invitees);
        }

        /// <summary>
        /// Determines equality.
        /// </summary>
        public override bool Equals(object? obj)
        {
            // A null or non-EventDetail argument becomes null through the as cast and is passed to
            // the typed overload.
            return Equals(obj as EventDetail);
        }

        /// <summary>
        /// Get hash code for object.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(Uid);
            hash.Add(SourceId);
            // Applies the same ?? "" normalization as Equals to the same fields, so null and empty
            // hash alike exactly where they compare equal.
            hash.Add(TrackingId ?? "");
            hash.Add(ResourceEmail);
            hash.Add(RoomId);
            hash.Add(Subject ?? "");
            hash.Add(ParentEventName ?? "");
            hash.Add(Organiser);
            hash.Add(StartTime);
            hash.Add(EndTime);
            hash.Add(AllDay);
            hash.Add(Type);
            hash.Add(Confirmed);
            hash.Add(Cancelled);
            hash.Add(Location ?? "");
            hash.Add(RoomNameOverride ?? "");
            hash.Add(Private);
            hash.Add(Description ?? "");
            hash.Add(IsOnline);
            hash.Add(BookedByReserva);
            hash.Add(BreakdownTime);
            hash.Add(SetupTime);
            hash.Add(TimeZone ?? "");
            hash.Add(ETag ?? "");

            // Invitees are hashed one by one in enumeration order. A null list adds nothing, so a
            // null list and an empty one hash the same.
            if (Invitees != null)
            {
                foreach (var item in Invitees)
                {
                    hash.Add(item);
                }
            }

            return hash.ToHashCode();
        }
        #endregion
    }
}
