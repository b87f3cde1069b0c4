/*
 * Turns rooms, groups and booking chunks into room analytics. GetRooms narrows the room set by
 * room ids, group ids and tags, expanding groups through their nested subgroups, and drops rooms
 * with analytics disabled. Booking chunks are clipped to each room's work hours by
 * SplitBookingOnWorkHours, which moves between WithinWorkHours and NextWorkHourStart, and can be
 * split at hour or month boundaries. GetMetricsFromBookings, GetRoomUsage and the
 * average-utilisation methods then count distinct events and sum chunk minutes against work-hour
 * capacity. All members are static with no shared state, but RoundTimes and
 * FilterOverlappingBookings change the chunk objects they are given.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Belrofen.Model;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.Model;
using AnalyticsRoom = Belrofen.Reserva.Model.Analytics.AnalyticsRoom;
using AnalyticsGroup = Belrofen.Reserva.Model.Analytics.AnalyticsGroup;
using System.Text.RegularExpressions;
using Belrofen.Common;
using static Belrofen.Common.DateUtils;
using Belrofen.Common.Licensing;

namespace Belrofen.Reserva.Analytics
{
    /// <summary>
    /// Holds only static methods and no fields, so every result depends only on the arguments; many
    /// members are extension methods on room and booking-chunk sequences.
    /// </summary>
    internal static class Utils
    {
        #region Public Methods

        /// <summary>
        /// Moves a non-null start to the start of its day and the end to the end of its day using
        /// the given kind. A null start stays null, so the caller can still tell that no lower
        /// bound was asked for, while a null end becomes the end of today; both are passed by ref,
        /// so the caller's own variables change.
        /// </summary>
        public static void NormaliseStartEndDates(ref DateTime? start, ref DateTime? end, DateTimeKind kind = DateTimeKind.Utc)
        {
            if (start.HasValue)
            {
                start = start.Value.StartOfDay(kind);
            }

            // Historical end date is today 23:59:59 (in Utc)
            end = !end.HasValue ? DateTime.Today.EndOfDay(kind) : end.Value.EndOfDay(kind);
        }

        /// <summary>
        /// Matches ids exactly and case-sensitively, and returns null when no room matches, so
        /// callers must handle a missing room; with duplicate ids the first room in sequence order
        /// wins.
        /// </summary>
        public static AnalyticsRoom GetRoom(this IEnumerable<AnalyticsRoom> rooms, string roomId)
        {
            return rooms.FirstOrDefault(r => r.Id == roomId);
        }

        /// <summary>
        /// Each supplied filter (room ids, group ids, tags) becomes a set of room ids, and only ids
        /// present in every supplied set are kept; a filter that is absent, or holds only blank
        /// strings, places no constraint. Example: roomIds {A, B} with tags matching rooms {B, C}
        /// leaves only B. The result is null, not empty, when allRooms is empty or the intersection
        /// has no ids, so callers must check for null.
        /// </summary>
        public static IEnumerable<AnalyticsRoom> GetRooms(
                    IEnumerable<AnalyticsRoom> allRooms,                              // Required
                    IEnumerable<AnalyticsGroup> allGroups,                            // Required (for tag & group filters)
                    IEnumerable<string> roomIds,
                    IEnumerable<string> groupIds,
                    IEnumerable<string> tags)
        {
            if (allRooms == null || !allRooms.Any())
            {
                return null;
            }

            IEnumerable<AnalyticsRoom> rooms = null;

            // Checking all three filters first means a call with no criteria returns every
            // analytics-enabled room rather than null.
            if ((roomIds == null || !roomIds.Any())
                && (groupIds == null || !groupIds.Any())
                && (tags == null || !tags.Any()))
            {
                // No arguments - return all Rooms
                rooms = allRooms;
            }
            else
            {
                // Null here means the room-id filter was not applied, which Intersect skips; an
                // empty sequence means it was applied and matched nothing, which empties the final
                // result.
                IEnumerable<string> roomIdFilterRoomIds = null;

                if (roomIds != null && roomIds.Any())
                {
                    // If Room Id (list) has been requested, return intersect of those Rooms from all Rooms
                    roomIdFilterRoomIds = FilterByIds(allRooms, roomIds)?.Select(r => r.Id);
                }

                IEnumerable<string> groupIdFilterRoomIds = null;

                if (groupIds != null && groupIds.Any())
                {
                    // Groups picked by id are expanded to every room directly in them or in any
                    // nested subgroup; if allGroups is null, FilterByIds gives null and the group
                    // filter is ignored.
                    groupIdFilterRoomIds = FilterByIds(allGroups, groupIds)?.GetRoomIdsInGroups(allRooms, allGroups);
                }

                IEnumerable<string> tagFilterRoomIds = null;

                // Tag matching is case-insensitive for rooms and groups alike; when every tag is
                // blank, both FilterByTags calls give null, Union returns null and the tag filter
                // drops out of the intersection.
                if (tags != null && tags.Any())
                {
                    // Any Rooms with those tags, and all Rooms in Groups with those tags
                    tagFilterRoomIds = Union(
                        FilterByTags(allRooms, tags)?.Select(r => r.Id),
                        FilterByTags(allGroups, tags)?.GetRoomIdsInGroups(allRooms, allGroups)
                    );
                }

                // Argument order does not matter: Intersect ignores null filters and returns a
                // HashSet, so duplicate room ids produced by overlapping groups collapse to one.
                IEnumerable<string> roomIdsIntersect = Intersect(roomIdFilterRoomIds, tagFilterRoomIds, groupIdFilterRoomIds);

                if (roomIdsIntersect != null && roomIdsIntersect.Any())
                {
                    // Keeps the room order of allRooms; this is lazy, so the filter runs each time
                    // the result is enumerated.
                    rooms = allRooms.Where(r => roomIdsIntersect.Contains(r.Id));
                }
            }

            return rooms?.Where(r => r.AnalyticsEnabled);           // Exclude Rooms (And their bookings) with Analytics disabled
        }

        /// <summary>
        /// Expands each group to the ids of the rooms beneath it and concatenates the lists without
        /// removing duplicates, so a room reached through both a group and its parent appears
        /// twice; Intersect and Union collapse these later. A null group sequence gives null, which
        /// marks the filter as not applied.
        /// </summary>
        private static IEnumerable<string> GetRoomIdsInGroups(
                                          this IEnumerable<AnalyticsGroup> groups,
                                          IEnumerable<AnalyticsRoom> allRooms,
                                          IEnumerable<AnalyticsGroup> allGroups)
        {
            if (groups != null && allRooms != null)
            {
                var unionRoomIdsInGroups = new List<string>();

                foreach (AnalyticsGroup group in groups)
                {
                    IEnumerable<string> roomIdsInGroup = GetRoomIdsInGroup(allGroups, allRooms, group.Id);
                    if (roomIdsInGroup != null)
                    {
                        unionRoomIdsInGroups.AddRange(roomIdsInGroup);
                    }
                }

                return unionRoomIdsInGroups;
            }

            return null;
        }

        /// <summary>
        /// Collects ids of rooms whose ParentGroupId is this group, then recurses into each group
        /// whose ParentGroupId is this group, so rooms at any depth below groupId are included.
        /// Returns null when there are no rooms, when groupId is not in groups, or when depth
        /// passes 1000, which ends recursion through a parent chain that loops; the caller skips a
        /// null child result.
        /// </summary>
        private static IEnumerable<string> GetRoomIdsInGroup(
            IEnumerable<AnalyticsGroup> groups,
            IEnumerable<AnalyticsRoom> rooms,
            string groupId,
            int depth = 0)
        {
            if (rooms == null || !rooms.Any())
            {
                return null;
            }
            // The lookup uses the full group list passed down at every level, so a subgroup is
            // found even when the filter did not select it.
            AnalyticsGroup group = groups.FirstOrDefault(g => g.Id == groupId);
            if (group == null || depth > 1000)              // 1000 levels of group is considered to be endless recursion
            {
                return null;        // Parent Group is not in this tenant (Data Corrupt?!)
            }
            var retVal = new List<string>();

            IEnumerable<string> roomIds = rooms.Where(r => r.ParentGroupId == group.Id)?.Select(r => r.Id);

            if (roomIds != null && roomIds.Any())
            {
                retVal.AddRange(roomIds);
            }

            // Children are matched on the id passed in rather than on group.Id; the two are equal
            // because the group was looked up by that id.
            IEnumerable<AnalyticsGroup> groupsInGroup = groups.Where(g => g.ParentGroupId == groupId);

            if (groupsInGroup != null)
            {
                foreach (AnalyticsGroup groupInGroup in groupsInGroup)      // recurse
                {
                    IEnumerable<string> roomIdsInGroupGroup = GetRoomIdsInGroup(groups, rooms, groupInGroup.Id, depth + 1);
                    if (roomIdsInGroupGroup != null)
                    {
                        retVal.AddRange(roomIdsInGroupGroup);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Keeps items with at least one tag in the requested list, compared case-insensitively, so
        /// Board matches board; items with null Tags never match. Returns null rather than an empty
        /// sequence when no tag is non-blank, which callers read as no tag filter. The result is
        /// lazy and is evaluated each time it is enumerated.
        /// </summary>
        private static IEnumerable<T> FilterByTags<T>(this IEnumerable<T> collection, IEnumerable<string> tags)
            where T : AnalyticsResource
        {
            if (collection != null && tags != null && tags.Any(t => !string.IsNullOrWhiteSpace(t)))
            {
                return collection.Where(i => i.Tags != null &&
                                             i.Tags.Any(t => tags.Contains(t, StringComparer.OrdinalIgnoreCase)));
            }

            return null;
        }

        /// <summary>
        /// Keeps items whose Id appears in ids, using default string equality, which is
        /// case-sensitive. As with FilterByTags, null rather than an empty sequence is returned
        /// when the collection or ids is null or every id is blank, which means no id filter
        /// applies.
        /// </summary>
        private static IEnumerable<T> FilterByIds<T>(this IEnumerable<T> collection, IEnumerable<string> ids)
            where T : AnalyticsResource
        {
            if (collection != null && ids != null && ids.Any(id => !string.IsNullOrWhiteSpace(id)))
            {
                return collection.Where(i => ids.Contains(i.Id));
            }

            return null;
        }

        /// <summary>
        /// Intersects any number of sequences and skips null ones, so a filter that was not
        /// supplied does not empty the result. Example: ({A, B, C}, null, {B, C, D}) gives {B, C}.
        /// The result is a set, so duplicates are removed and order is not kept. Returns null when
        /// every list is null; an empty non-null list gives an empty set.
        /// </summary>
        public static IEnumerable<T> Intersect<T>(params IEnumerable<T>[] lists)
        {
            if (lists == null || lists.All(l => l == null))
            {
                return null;
            }

            var nonNullLists = lists.Where(l => l != null);

            if (nonNullLists != null && nonNullLists.Any())
            {
                // The first non-null list seeds the set, so duplicates within it collapse before
                // the later lists narrow it.
                var results = new HashSet<T>(nonNullLists.First());
                foreach (var list in nonNullLists.Skip(1))
                {
                    results.IntersectWith(list);
                }

                return results;
            }

            return null;
        }

        /// <summary>
        /// Concatenates all non-null sequences and removes duplicates, e.g. ({A, B}, null, {B, C})
        /// gives A, B and C. Returns null only when every list is null; the result is lazy, so the
        /// inputs are read again each time it is enumerated.
        /// </summary>
        public static IEnumerable<T> Union<T>(params IEnumerable<T>[] lists)
        {
            if (lists == null || lists.All(l => l == null))
            {
                return null;
            }

            var nonNullLists = lists.Where(x => x != null);

            if (nonNullLists == null)
            {
                return null;
            }

            IEnumerable<T> results = nonNullLists.SelectMany(x => x);

            if (results == null)
            {
                return null;
            }

            return results.Distinct();          // No duplicates
        }

        /// <summary>
        /// When the seconds field is non-zero, rounds each chunk's Start and End up to the next
        /// whole minute, changing the chunk objects in place, and returns the same source sequence.
        /// Because the changes go to the yielded objects, a caller sees them through the returned
        /// sequence only if enumerating it again yields the same objects, as a list does.
        /// </summary>
        public static IEnumerable<BookingChunk> RoundTimes(this IEnumerable<BookingChunk> bookingsSource)
        {
            foreach (BookingChunk b in bookingsSource)
            {
                DateTime start = b.Start;
                DateTime end = b.End;

                if (start.Second > 0)
                {
                    // Round start up to nearest minute -  e.g. 09:34:56 to 09:35:00
                    b.Start = b.Start.AddSeconds(60 - start.Second);
                }

                // End is rounded on its own, apart from Start, so a chunk from 09:34:10 to
                // 09:34:50 becomes 09:35:00 to 09:35:00, with zero length.
                if (end.Second > 0)
                {
                    // Round end up to nearest minute -  e.g. 09:34:56 to 09:35:00
                    b.End = b.End.AddSeconds(60 - end.Second);
                }
            }

            return bookingsSource;
        }

        /// <summary>
        /// Filter the given booking chunks so that only the working hours for the Rooms are returned
        /// </summary>
        /// <param name="bookingsSource">Full list of bookings</param>
        /// <param name="rooms">All relevant rooms</param>
        public static IEnumerable<BookingChunk> FilterBookingsWorkHours(this IEnumerable<BookingChunk> bookingsSource,
                                                                        IEnumerable<AnalyticsRoom> rooms,
                                                                        bool onlyAllDay = false)
        {
            // Builds a new list, so the result no longer depends on enumerating the source again.
            // When onlyAllDay is false, every booking is clipped to its room's work hours; when it
            // is true, only all-day bookings are clipped and all others pass through whole rather
            // than being removed.
            var filteredBookings = new List<BookingChunk>();

            foreach (BookingChunk booking in bookingsSource)
            {
                if ((!onlyAllDay || booking.BookingEvent.AllDay))
                {
                    // Every clipped booking's RoomUid must match a room in rooms, because GetRoom
                    // returns null for an unknown id and the next line reads EffectiveWorkHours
                    // from the result.
                    AnalyticsRoom room = rooms.GetRoom(booking.BookingEvent.RoomUid);
                    // A room with no work-hour table keeps the whole booking; a room with an empty
                    // table does too, because SplitBookingOnWorkHours then yields the booking
                    // unchanged.
                    if (room.EffectiveWorkHours != null)
                    {
                        filteredBookings.AddRange(SplitBookingOnWorkHours(room, booking));
                    }
                    else
                    {
                        filteredBookings.Add(booking);
                    }
                }
                else
                {
                    filteredBookings.Add(booking);
                }
            }

            return filteredBookings;
        }

        /// <summary>
        /// Keys each chunk by its start ticks and duration ticks. A chunk with the same start and
        /// duration as one already present is ignored, so the earlier chunk stays and the later one
        /// is dropped.
        /// </summary>
        internal static void AddItem(this SortedList<ChunkKey, BookingChunk> list, BookingChunk item)
        {
            var key = new ChunkKey(item.Start.Ticks, item.Duration.Ticks);
            if (!list.ContainsKey(key))
            {
                list.Add(key, item);
            }
        }

        /// <summary>
        /// For each Room, can't have multiple bookings in the same time chunk. Last one in wins
        /// </summary>
        public static IEnumerable<BookingChunk> FilterOverlappingBookings(this IEnumerable<BookingChunk> bookingsSource)
        {
            // Overlaps are resolved only within each room; bookings in different rooms may overlap
            // freely.
            IEnumerable<IGrouping<string, BookingChunk>> roomGroups = bookingsSource.GroupBy(b => b.BookingEvent.RoomUid).Select(g => g);

            var filteredBookings = new List<BookingChunk>();

            foreach (IGrouping<string, BookingChunk> roomGroup in roomGroups)
            {
                // Sort bookings for the Room by Start (and Duration in case of same start)
                var bookingChunks = new SortedList<ChunkKey, BookingChunk>(new ChunkKeyComparer());
                // Adding through AddItem removes exact duplicates (same start and duration) before
                // any overlap handling, and which duplicate survives depends on the order the
                // source yields them.
                foreach (BookingChunk b in roomGroup)
                {
                    bookingChunks.AddItem(b);
                }

                //-------------------

                for (int b = 0; b < bookingChunks.Count; ++b)
                {
                    // Each later chunk c is compared with chunk b. The list changes inside these
                    // loops, as entries are removed, shortened or added, so both entries are read
                    // again by index on every inner pass and the count is re-checked each time.
                    for (int c = b + 1; c < bookingChunks.Count; ++c)
                    {
                        BookingChunk firstBooking = bookingChunks.Values[b];
                        BookingChunk secondBooking = bookingChunks.Values[c];

                        // Since the list is sorted by start, only chunks starting at or after A
                        // are tested; a B that starts exactly at A's end also enters, but then
                        // sets A's end to the value it already had. Example: A 09:00 to 11:00 and
                        // B 10:00 to 10:30 end as A 09:00 to 10:00, B 10:00 to 10:30 and a new A
                        // chunk from 10:30 to 11:00.
                        if (secondBooking.Start <= firstBooking.End && secondBooking.Start >= firstBooking.Start)      // B starts inside A
                        {
                            // When A runs past B's end, the part of A after B becomes a new chunk
                            // with A's event, so A's time that B does not cover is kept.
                            if (firstBooking.End > secondBooking.End)
                            {
                                // -> Split A into two chunks with remaining portion after B
                                bookingChunks.AddItem(new BookingChunk
                                {
                                    Start = secondBooking.End,
                                    End = firstBooking.End,
                                    BookingEvent = firstBooking.BookingEvent
                                });
                            }

                            // When B starts later than A, A is cut at B's start; its entry is
                            // removed first because the sort key includes its duration, and the
                            // shortened chunk is then added again under its new key. The object is
                            // changed in place, so the caller's chunk is shortened too.
                            if (secondBooking.Start > firstBooking.Start)
                            {
                                // -> Chop off the end of A
                                bookingChunks.Remove(bookingChunks.Keys[b]);
                                firstBooking.End = secondBooking.Start;

                                bookingChunks.AddItem(firstBooking);
                            }
                            else
                            {
                                // Delete duplicate booking, knock back start time of B to end of A
                                bookingChunks.Remove(bookingChunks.Keys[c]);
                                // With equal starts, B's start moves to A's end; e.g. with A 09:00
                                // to 10:00 sorted first and B 09:00 to 11:00, A is unchanged and B
                                // becomes 10:00 to 11:00. B is removed before the change so that
                                // re-adding rebuilds its key.
                                secondBooking.Start = firstBooking.End;

                                bookingChunks.AddItem(secondBooking);
                            }
                        }
                    }
                }

                //-------------------

                filteredBookings.AddRange(bookingChunks.Values);
            }

            return filteredBookings;        // Chunks of non-overlapping bookings for all Rooms
        }

        /// <summary>
        /// Returns a unique list of <see cref="BookingEvent"/>s from the given <see cref="BookingChunk"/>s
        /// </summary>
        public static IEnumerable<BookingEvent> DistinctBookingEvents(this IEnumerable<BookingChunk> bookingChunks)
        {
            // Uses BookingEvent's own Equals and GetHashCode, which mean reference equality unless
            // BookingEvent overrides them; this lets an event split into several chunks count
            // once.
            return bookingChunks.Select(b => b.BookingEvent).Distinct();
        }

        /// <summary>
        /// Splits only chunks that run past the first hour boundary after their start. Example:
        /// 09:40 to 10:00 stays whole, while 09:40 to 10:20 becomes 09:40 to 10:00 and 10:00 to
        /// 10:20. Output keeps input order.
        /// </summary>
        public static IEnumerable<BookingChunk> SplitBookingsByHour(this IEnumerable<BookingChunk> bookings)
        {
            var splitBookings = new List<BookingChunk>();

            foreach (BookingChunk booking in bookings)
            {
                if (booking.End > booking.Start.AddHours(1).Truncate(TimeSpan.FromHours(1)))
                {
                    splitBookings.AddRange(SplitBookingByHour(booking));
                }
                else
                {
                    splitBookings.Add(booking);
                }
            }

            return splitBookings;
        }

        /// <summary>
        /// Month version of SplitBookingsByHour: a chunk is split only when it ends after the start
        /// of the following month as given by TruncateMonth, and is otherwise passed through as it
        /// is.
        /// </summary>
        public static IEnumerable<BookingChunk> SplitBookingsByMonth(this IEnumerable<BookingChunk> bookings)
        {
            List<BookingChunk> splitBookings = new List<BookingChunk>();

            foreach (BookingChunk booking in bookings)
            {
                if (booking.End > booking.Start.AddMonths(1).TruncateMonth())
                {
                    splitBookings.AddRange(SplitBookingByMonth(booking));
                }
                else
                {
                    splitBookings.Add(booking);
                }
            }

            return splitBookings;
        }

        /// <summary>
        /// Limits the bookings to this room before delegating, which also gives the other overload
        /// its need that every booking's room be in rooms.
        /// </summary>
        public static RoomMetrics GetMetricsFromBookings(IEnumerable<BookingChunk> bookings, AnalyticsRoom room, DateTime? fromDate = null, DateTime? toDate = null)
        {
            return GetMetricsFromBookings(bookings.Where(b => b.BookingEvent.RoomUid == room.Id),
                                          new[] { room },
                                          fromDate, toDate);
        }

        /// <summary>
        /// Counts come from distinct booking events, so a booking split into many chunks counts
        /// once, while durations are summed over chunks in minutes. No-show and cancelled events
        /// are left out of TotalBookings and BookedByReserva but counted on their own, and an event
        /// that is both counts in both of those. Null or empty bookings give a default RoomMetrics.
        /// </summary>
        public static RoomMetrics GetMetricsFromBookings(IEnumerable<BookingChunk> bookings,
                                                         IEnumerable<AnalyticsRoom> rooms,
                                                         DateTime? fromDate = null,
                                                         DateTime? toDate = null)
        {
            if (bookings == null || !bookings.Any())
            {
                return new RoomMetrics();
            }

            // Without fromDate, capacity is counted only from the earliest chunk's start; without
            // toDate, the period runs to the end of today with an unspecified kind.
            if (!fromDate.HasValue)
            {
                fromDate = bookings.Min(b => b.Start);
            }
            if (!toDate.HasValue)
            {
                toDate = DateTime.Today.EndOfDay(DateTimeKind.Unspecified);
            }

            // Group bookings
            IEnumerable<BookingEvent> distinctBookingEvents = DistinctBookingEvents(bookings);

            // Filter by work hours: for utilisation only
            IEnumerable<BookingChunk> workHourBookings = FilterBookingsWorkHours(bookings, rooms);

            // Filter by all day events only: for multi-day, dur=10080 summary only - NOT for utilisation
            IEnumerable<BookingChunk> allDayBookings = FilterBookingsWorkHours(bookings, rooms, onlyAllDay: true);

            //---- Compute utilisation --------------

            // Total mins available in date range based on working hours
            double minsAvailable = rooms.Sum(r => DateUtils.GetSumWorkingHours(fromDate.Value, toDate.Value, r.EffectiveWorkHours)) * 60;

            //---- Compute summary counts ---------

            int bookedByReserva =
                distinctBookingEvents.Count(e => !e.NoShow &&
                                                 !e.Cancelled &&
                                                  e.BookedByReserva);

            // Every event counted in BookedByReserva also meets this condition, so BookedByReserva
            // is never more than TotalBookings.
            int totalBookings =
                distinctBookingEvents.Count(e => !e.NoShow &&
                                                 !e.Cancelled);

            int cancelledBookings = distinctBookingEvents.Count(e => e.Cancelled);

            int noShows = distinctBookingEvents.Count(e => e.NoShow);

            // MeetingTimeReleased and Usage are summed over allDayBookings, where only all-day
            // bookings are clipped to work hours and the rest keep their full length.
            double meetingTimeReleased =
                   allDayBookings.Sum(b => b.BookingEvent.NoShow
                                               ? b.Duration.TotalMinutes
                                               : 0);

            // Usage leaves out no-show and cancelled chunks, while MeetingTimeReleased counts only
            // no-show chunks, so cancelled time that is not a no-show appears in neither.
            double totalDuration =
                   allDayBookings.Sum(b => b.BookingEvent.NoShow || b.BookingEvent.Cancelled
                                               ? 0
                                               : b.Duration.TotalMinutes);

            // Sum of all workHourBookings in minutes - all bookings are limited to be within work hours
            double usageInWorkHours =
                   workHourBookings.Sum(b => b.BookingEvent.NoShow || b.BookingEvent.Cancelled
                                                  ? 0
                                                  : b.Duration.TotalMinutes);

            // Utilisation is usage inside work hours as a percentage of capacity, rounded to two
            // places and capped at 100. Example: 4,800 minutes of capacity with 1,200 used minutes
            // gives 25.00. Capacity must be positive, because a zero divisor gives an infinite or
            // NaN double and the conversion to decimal then throws.
            decimal utilisation = Math.Min((decimal.Round((decimal)(usageInWorkHours / minsAvailable) * 100, 2)), 100);

            return new RoomMetrics
            {
                BookedByReserva = bookedByReserva,
                MeetingTimeReleased = meetingTimeReleased,
                TotalBookings = totalBookings,
                CancelledBookings = cancelledBookings,
                NoShows = noShows,
                Usage = totalDuration,
                UsageInWorkHours = usageInWorkHours,
                Utilisation = utilisation
            };
        }

        /// <summary>
        /// All-day bookings are clipped to work hours first, then grouped by room and organiser and
        /// inner-joined with rooms, so a group whose room is not in rooms is dropped. Rows are
        /// sorted by room display name and then organiser. Counts use distinct events, while
        /// SumDuration and MeetingTimeReleased sum chunk minutes. Returns null, not an empty list,
        /// when there are no bookings.
        /// </summary>
        public static IEnumerable<RoomUsage> GetRoomUsage(IEnumerable<BookingChunk> bookings, IEnumerable<AnalyticsRoom> rooms)
        {
            IEnumerable<IGrouping<RoomOrganiser, BookingChunk>> bookingsGroupedByRoomAndOrganiser
                                                           = GetBookingsGroupedByRoomAndOrganiser(FilterBookingsWorkHours(bookings, rooms, true));
            // Each Select wraps the previous anonymous object as b, so the chain of b members
            // walks back out: in the final projection b.b.roomName is one level in, b.b.b.events
            // two, and b.b.b.b.b.bookingChunks reaches the original join pair.
            return bookingsGroupedByRoomAndOrganiser?.Any() == true
                 ? bookingsGroupedByRoomAndOrganiser.GroupJoin(rooms,
                                                          bookingChunks => bookingChunks.Key.RoomId,
                                                          r => r.Id,
                                                          (bookingChunks, rGroup) => new { bookingChunks, rGroup })
                                                    .SelectMany(b => b.rGroup,
                                                                (b, rItem) => new { b, rItem })
                                                    .Select(b => new { b, events = DistinctBookingEvents(b.b.bookingChunks) })
                                                    .Select(b => new { b, roomName = b.b.rItem.DisplayName })
                                                    .Select(b => new { b, organiser = b.b.b.b.bookingChunks.Key.Organiser })
                                                    .OrderBy(b => b.b.roomName)
                                                    .ThenBy(b => b.organiser)
                                                    .Select(b => new RoomUsage
                                                    {
                                                        RoomId = b.b.b.b.b.bookingChunks.Key.RoomId,
                                                        RoomName = b.b.roomName,
                                                        Organiser = b.organiser,
                                                        NoShows = b.b.b.events.Count(e => e.NoShow),
                                                        EventCount = b.b.b.events.Count(e => !e.NoShow && !e.Cancelled),
                                                        SumDuration = b.b.b.b.b.bookingChunks.Sum(c => c.BookingEvent.NoShow || c.BookingEvent.Cancelled ? 0 : c.Duration.TotalMinutes),
                                                        MeetingTimeReleased = b.b.b.b.b.bookingChunks.Sum(c => c.BookingEvent.NoShow ? c.Duration.TotalMinutes : 0)
                                                    })

                 : null;
        }

        /// <summary>
        /// Bookings share a group only when their RoomOrganiser keys compare equal, so grouping
        /// depends on RoomOrganiser's equality. The list is built at once so that the caller's Any
        /// check and join do not run the grouping again.
        /// </summary>
        private static IEnumerable<IGrouping<RoomOrganiser, BookingChunk>> GetBookingsGroupedByRoomAndOrganiser(IEnumerable<BookingChunk> bookings)
        {
            IEnumerable<IGrouping<RoomOrganiser, BookingChunk>> allBookingsGroupedByRoomAndOrganiser
                = bookings.GroupBy(b => new RoomOrganiser
                {
                    RoomId = b.BookingEvent.RoomUid,
                    Organiser = b.BookingEvent.Organiser
                }).Select(bookingsByRoomAndOrganiser => bookingsByRoomAndOrganiser);

            return allBookingsGroupedByRoomAndOrganiser == null
                ? new List<IGrouping<RoomOrganiser, BookingChunk>>()
                : allBookingsGroupedByRoomAndOrganiser.ToList();
        }

        /// <summary>
        /// No-show and cancelled bookings are removed, and the rest are clipped to every room's
        /// work hours and split at hour boundaries before averaging. toDate must have a value, and
        /// fromDate may be null only if some booking is left after filtering.
        /// </summary>
        public static IEnumerable<AvgUtilisationByHour> GetAvgUtilisationByHour(
            DateTime? fromDate,
            DateTime? toDate,
            IEnumerable<AnalyticsRoom> rooms,
            IEnumerable<BookingChunk> bookings)
        {
            IEnumerable<BookingChunk> bookingChunking = SplitBookingsByHour(
                                                               FilterBookingsWorkHours(
                                                                        bookings.Where(b => !b.BookingEvent.NoShow && !b.BookingEvent.Cancelled), rooms));

            return GetAvgUtilisationFromHourBookingChunks(fromDate, toDate, rooms, bookingChunking);
        }

        /// <summary>
        /// Same filtering and clipping as the hourly version, but split at month boundaries; month
        /// names use cultureInfo, or the current culture when it is null.
        /// </summary>
        public static IEnumerable<AvgUtilisationByMonth> GetAvgUtilisationByMonth(
            DateTime? fromDate,
            DateTime? toDate,
            IEnumerable<AnalyticsRoom> rooms,
            IEnumerable<BookingChunk> bookings,
            CultureInfo cultureInfo = null)
        {
            IEnumerable<BookingChunk> bookingChunking = SplitBookingsByMonth(
                                                                FilterBookingsWorkHours(
                                                                    bookings.Where(b => !b.BookingEvent.NoShow && !b.BookingEvent.Cancelled), rooms));

            return GetAvgUtilisationFromMonthBookingChunks(fromDate, toDate, cultureInfo, rooms, bookingChunking);
        }

        /// <summary>
        /// For each clock hour in the range, sums the booked minutes, caps them at that hour's
        /// capacity across rooms and turns them into a percentage; the percentages are then
        /// averaged by hour of day across all dates. Example: 09:00 on two days with 120 minutes of
        /// capacity each, 60 booked on the first and none on the second, gives 50 and 0, averaging
        /// 25.00. Because the sum is capped at capacity, a zero-capacity hour gives 0 rather than a
        /// division by zero.
        /// </summary>
        private static IEnumerable<AvgUtilisationByHour> GetAvgUtilisationFromHourBookingChunks(
            DateTime? fromDate,
            DateTime? toDate,
            IEnumerable<AnalyticsRoom> rooms,
            IEnumerable<BookingChunk> bookingsSource)
        {
            List<BookingChunk> filteredBookings = bookingsSource.ToList();

            // Start date defaults to min of actual bookings

            DateTime queryStart = fromDate ?? filteredBookings.Min(b => b.Start);
            DateTime queryEnd = toDate.Value;

            //-----------------------------------------
            // Add 0% utilisation for times with no bookings

            for (DateTime start = queryStart; start < queryEnd; start = start.AddHours(1))
            {
                // An hour counts as booked if any chunk starts in the same calendar hour;
                // otherwise a padding chunk is added, so that hour still appears and adds 0% to
                // its hour-of-day average, even outside work hours.
                if (!filteredBookings.Any(b => b.Start.Year == start.Year
                                            && b.Start.Month == start.Month
                                            && b.Start.Day == start.Day
                                            && b.Start.Hour == start.Hour))
                {
                    // Padding chunks carry no BookingEvent, and from here on only Start and
                    // Duration are read.
                    filteredBookings.Add(new BookingChunk(start, start));
                }
            }

            //-----------------------------------------

            IEnumerable<AvgUtilisationByHour> avgUtilisationByHour = filteredBookings
                    .Select(b => new { start = b.Start, b })
                    .Where(b => b.start >= queryStart && b.start <= queryEnd)
                    .GroupBy(b => b.start.Truncate(TimeSpan.FromHours(1)), b => b.b)
                    .Select(hourGroup => new { hourGroup, availableDuration = GetAvailableDurationForWorkHour(rooms, hourGroup.Key) })
                    .Select(b => new { b, sumDuration = Math.Min(b.hourGroup.Sum(i => i.Duration.TotalMinutes), b.availableDuration) })
                    .Select(b => new
                    {
                        hour = b.b.hourGroup.Key,
                        utilisation = b.sumDuration > 0
                                          ? Math.Min((b.sumDuration / b.b.availableDuration) * 100, 100)
                                          : 0
                    })
                    .OrderBy(r => r.hour.Hour)
                    .GroupBy(g => g.hour.Hour)
                    .Select(g => new AvgUtilisationByHour
                    {
                        Hour = g.Key,
                        AvgUtilisation = decimal.Round((decimal)g.Average(i => i.utilisation), 2)
                    });


            return avgUtilisationByHour;
        }

        /// <summary>
        /// For each calendar month, divides booked minutes by the summed monthly work-hour capacity
        /// of all rooms, then multiplies by 100, rounds to two places and caps at 100. Example:
        /// three rooms with 160 working hours each give 28,800 minutes, and 7,200 booked minutes
        /// give 25.00. Capacity must be positive, because a zero divisor makes the conversion to
        /// decimal throw. Rows are ordered by month, labelled with the culture's month name and an
        /// invariant yyyy-MM key.
        /// </summary>
        private static IEnumerable<AvgUtilisationByMonth> GetAvgUtilisationFromMonthBookingChunks(
            DateTime? fromDate,
            DateTime? toDate,
            CultureInfo cultureInfo,
            IEnumerable<AnalyticsRoom> rooms,
            IEnumerable<BookingChunk> bookingsSource)
        {
            List<BookingChunk> filteredBookings = bookingsSource.ToList();

            // Start date defaults to min of actual bookings

            DateTime queryStart = fromDate ?? filteredBookings.Min(b => b.Start);
            DateTime queryEnd = toDate.Value;

            //-----------------------------------------
            // Add 0% utilisation for times with no bookings

            for (DateTime start = queryStart; start < queryEnd; start = start.AddMonths(1))
            {
                // Months are matched only by year and month; the loop steps with AddMonths from
                // queryStart, so padding chunks start on queryStart's day of the month and still
                // pass the range filter below.
                if (!filteredBookings.Any(b => b.Start.Year == start.Year
                                            && b.Start.Month == start.Month))
                {
                    filteredBookings.Add(new BookingChunk { Start = start, End = start });
                }
            }

            //-----------------------------------------

            CultureInfo culture = cultureInfo ?? CultureInfo.CurrentCulture;

            IEnumerable<AvgUtilisationByMonth> avgUtilisationByMonth =
                    filteredBookings.Select(b => new { start = b.Start, b })
                    .Where(b => b.start >= queryStart && b.start <= queryEnd)
                    .GroupBy(b => b.start.TruncateMonth(), b => b.b)
                    .Select(monthGroup => new { monthGroup, monthDate = monthGroup.Key })
                    .Select(b => new
                    {
                        b,
                        maxDurationForMonth = rooms.Sum(r => DateUtils.GetSumWorkingHoursForMonth(b.monthDate.Year, b.monthDate.Month, r.EffectiveWorkHours)) * 60
                    })
                    .OrderBy(r => r.b.monthDate)
                    .Select(b => new AvgUtilisationByMonth
                    {
                        Month = culture.DateTimeFormat.GetMonthName(b.b.monthDate.Month),
                        MonthDate = b.b.monthDate.ToString("yyyy-MM", CultureInfo.InvariantCulture),
                        AvgUtilisation =
                            Math.Min(decimal.Round((decimal)(b.b.monthGroup.Sum(i => i.Duration.TotalMinutes) / b.maxDurationForMonth) * 100, 2), 100)
                    });

            return avgUtilisationByMonth;
        }

        /// <summary>
        /// Splits a bookings on the boundaries when they go in and out of work hours for the specified Room
        /// </summary>
        public static IEnumerable<BookingChunk> SplitBookingOnWorkHours(AnalyticsRoom room, BookingChunk booking)
        {
            // A null room, or one with no work hours, keeps the booking whole as its only chunk.
            // Being an iterator, none of this runs until the result is enumerated;
            // FilterBookingsWorkHours enumerates it at once through AddRange.
            if (room == null || room.EffectiveWorkHours == null || !room.EffectiveWorkHours.Any())
            {
                yield return booking;
                yield break;
            }

            // Example with work hours of 09:00 to 17:00 every weekday: Monday 15:00 to Tuesday
            // 10:00 gives Monday 15:00 to 17:00 and Tuesday 09:00 to 10:00, while Monday 08:00 to
            // 12:00 first jumps to 09:00 and gives 09:00 to 12:00. Chunk ends taken from work
            // hours use DateTimeKind.Utc and have no seconds.
            DateTime currentStart = booking.Start;

            // For each iteration, determine if the current time is within defined work hours
            //   If so, add bookings in chunks of the minute after the last work hour start, OR end of work hours
            // Determine the next Start time, which is start of the next day based on defined work hours
            // Loop until the booking end time has been reached

            while (currentStart < booking.End)
            {
                TimeSpan? wEnd = null;

                StartEndHours? workHours = WithinWorkHours(room, currentStart);

                if (workHours.HasValue)
                {
                    wEnd = workHours.Value.End;

                    // Only on the booking's last date can it end inside the current span; if it
                    // ends after that day's work hours, the chunk is cut at the work-hour end, and
                    // the next start falls after booking.End, which ends the loop.
                    if (booking.End.IsSameDate(currentStart))
                    {
                        // Reached the end of this booking
                        if (booking.End.TimeOfDay <= wEnd.Value)
                        {
                            // Booking finished before work hours were over
                            yield return new BookingChunk { BookingEvent = booking.BookingEvent, Start = currentStart, End = booking.End };
                            yield break;
                        }
                    }

                    // Create this chunk, which finishes at this days work hour end time
                    var end = new DateTime(currentStart.Year, currentStart.Month, currentStart.Day, wEnd.Value.Hours, wEnd.Value.Minutes, 0, DateTimeKind.Utc);

                    // Emitted for a span that runs to the end of the day's work hours, either on a
                    // middle day or on the last day when the booking ends after work hours.
                    yield return new BookingChunk { BookingEvent = booking.BookingEvent, Start = currentStart, End = end };
                }

                // From inside work hours this always moves on to a later day, because a time at or
                // after today's start is not accepted for the first day; from before today's start
                // it returns that start on the same day.
                DateTime? nextWorkHours = NextWorkHourStart(room, currentStart);
                // A null here stops the splitting, and the rest of the booking is emitted
                // unclipped as a final chunk.
                if (!nextWorkHours.HasValue)
                {
                    // NextWorkHourStart() should never return null by this point
                    yield return new BookingChunk { BookingEvent = booking.BookingEvent, Start = currentStart, End = booking.End };
                    yield break;
                }

                currentStart = nextWorkHours.Value;
            }
        }

        /// <summary>
        /// Break one booking into separate hour chunks
        /// </summary>
        public static IEnumerable<BookingChunk> SplitBookingByHour(BookingChunk booking)
        {
            // Example: 09:40 to 11:15 gives 09:40 to 10:00, 10:00 to 11:00 and 11:00 to 11:15.
            // Each chunk is a new object from the copy constructor with its own Start and End, and
            // this method does not modify the original.
            for (DateTime currentStart = booking.Start; currentStart < booking.End;)
            {
                DateTime newEnd = currentStart.AddHours(1).Truncate(TimeSpan.FromHours(1));

                yield return new BookingChunk(booking)
                {
                    Start = currentStart,
                    End = Belrofen.Common.DateUtils.MinDateTime(booking.End, newEnd)
                };

                // Each chunk starts where the last one ended, so the chunks are contiguous; a
                // booking whose End is not after its Start gives no chunks.
                currentStart = newEnd;
            }
        }

        /// <summary>
        /// Break one booking into separate month chunks
        /// </summary>
        public static IEnumerable<BookingChunk> SplitBookingByMonth(BookingChunk booking)
        {
            // Same as SplitBookingByHour but at month boundaries: a booking from the 20th of one
            // month to the 5th of the next gives two chunks, split at the first of the next month.
            for (DateTime currentStart = booking.Start; currentStart < booking.End;)
            {
                DateTime newEnd = currentStart.AddMonths(1).TruncateMonth();

                yield return new BookingChunk(booking)
                {
                    Start = currentStart,
                    End = Belrofen.Common.DateUtils.MinDateTime(booking.End, newEnd)
                };

                currentStart = newEnd;
            }
        }

        /// <summary>
        /// Returns Work Hours for a given weekday, if the specified time occurs with the work hours.
        /// </summary>
        /// <param name="room">Room</param>
        /// <param name="dateTime">Local Site Time</param>
        public static StartEndHours? WithinWorkHours(AnalyticsRoom room, DateTime dateTime)
        {
            // Start is inclusive and end is exclusive: with 09:00 to 17:00, 09:00 is inside and
            // 17:00 is not. A weekday missing from the table means no work hours that day, and
            // room must not be null.
            if ((room.EffectiveWorkHours != null) && room.EffectiveWorkHours.ContainsKey(dateTime.DayOfWeek))
            {
                StartEndHours workHours = room.EffectiveWorkHours[dateTime.DayOfWeek];

                if (TimeSpan.Compare(dateTime.TimeOfDay, workHours.Start) >= 0 &&
                    TimeSpan.Compare(dateTime.TimeOfDay, workHours.End) < 0)
                {
                    return workHours;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns Work Hours starting DateTime, on a given weekday, if the specified time occurs before the last work hour of the day.
        ///      OR the start of the next days work hours, if the specified time occurs after work hours are finished.
        /// </summary>
        /// <param name="dateTime">Local Site Time</param>
        public static DateTime? NextWorkHourStart(AnalyticsRoom room, DateTime dateTime)
        {
            if (room?.EffectiveWorkHours == null)
            {
                return null;
            }

            DayOfWeek weekday = dateTime.DayOfWeek;

            // Checks today and the next six days: today qualifies only when the time is before
            // that day's start, and any later day with an entry qualifies at its start time.
            // Example with Monday to Friday hours from 09:00: Friday 18:00 skips Saturday and
            // Sunday and returns Monday 09:00, built with DateTimeKind.Utc and zero seconds.
            for (int d = 0; d < 7; d++)
            {
                if (room.EffectiveWorkHours.ContainsKey(weekday))
                {
                    TimeSpan dayStart = room.EffectiveWorkHours[weekday].Start;

                    if ((dateTime.TimeOfDay < dayStart && d == 0) || d > 0)
                    {
                        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                                            dayStart.Hours, dayStart.Minutes, 0, DateTimeKind.Utc);
                    }
                }

                dateTime = dateTime.AddDays(1);

                // The weekday moves forward with the date and wraps from Saturday to Sunday, since
                // DayOfWeek runs from Sunday = 0 to Saturday = 6.
                if (weekday < DayOfWeek.Saturday)
                {
                    weekday += 1;
                }
                else
                {
                    weekday = DayOfWeek.Sunday;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts the bookable minutes in the clock hour of dateTime, summed across rooms. Rooms
        /// without work hours add a full 60, and rooms whose table lacks that weekday add nothing.
        /// Example with hours of 08:30 to 17:15: hour 8 gives 30, hours 9 to 16 give 60 each, and
        /// hour 17 gives 15; with an end of 17:00, hour 17 gives 0.
        /// </summary>
        public static int GetAvailableDurationForWorkHour(IEnumerable<AnalyticsRoom> rooms, DateTime dateTime)
        {
            int availableMins = 0;

            // Add All Day time for rooms with no work hours
            DayOfWeek day = dateTime.DayOfWeek;
            int hour = dateTime.Hour;

            IEnumerable<AnalyticsRoom> allDayRooms = rooms.Where(r =>
                                                                     (r.EffectiveWorkHours == null)
                                                                     || !r.EffectiveWorkHours.Any());

            if (allDayRooms != null && allDayRooms.Any())
            {
                availableMins += 60 * allDayRooms.Count();
            }

            // Add time for specific work hours
            IEnumerable<StartEndHours> roomHours = from r in rooms
                                                   where (r.EffectiveWorkHours != null) && r.EffectiveWorkHours.ContainsKey(day)
                                                   select r.EffectiveWorkHours[day];

            foreach (StartEndHours hourInterval in roomHours)
            {
                if (hour >= hourInterval.Start.Hours && hour <= hourInterval.End.Hours)
                {
                    if (hour == hourInterval.Start.Hours && hourInterval.Start.Minutes > 0)
                    {
                        availableMins += 60 - hourInterval.Start.Minutes;
                    }
                    else if (hour == hourInterval.End.Hours && hourInterval.End.Minutes > 0)
                    {
                        availableMins += hourInterval.End.Minutes;
                    }
                    else if (hour < hourInterval.End.Hours)
                    {
                        availableMins += 60;
                    }
                }
            }

            return availableMins;
        }

        /// <summary>
        /// Limits the rooms to the licensed resource limit by keeping the first rooms in
        /// enumeration order; a limit of 9999999, or a list within the limit, leaves the rooms as
        /// they are. rooms is counted before Take, so it is enumerated more than once.
        /// </summary>
        public static IEnumerable<AnalyticsRoom> FilterRoomsByLicence(this IEnumerable<AnalyticsRoom> rooms, IBelrofenLicensingManager licensingManager = null)
        {
            int licenceRoomLimit = LicenceHelper.GetLicenceIntValue(LicenseProperty.LicensedResourceLimit, licensingManager);

            if (licenceRoomLimit != 9999999 && rooms.Count() > licenceRoomLimit)
            {
                return rooms.Take(licenceRoomLimit);
            }
            else
            {
                return rooms;
            }
        }

        #endregion Public Methods
    }
}
