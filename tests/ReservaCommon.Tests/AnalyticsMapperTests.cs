/*
 * Checks how AnalyticsMapper turns an EventDetail into a booking event and rooms into analytics
 * rooms. A booking's times are narrowed by its setup and breakdown minutes, and its attendees are
 * counted as distinct invitees. An event without invitees still counts as one attendee. A room
 * carries its group id, seat capacity and the time zone resolved by PopulateEffectiveProperties.
 */
using Belrofen.Model;
using Belrofen.Reserva.Common.Analytics;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;

namespace ReservaCommon.Tests
{
    public class AnalyticsMapperTests
    {
        [Fact]
        public void BookingEventLeavesOutSetupAndBreakdownAndCountsEachAttendeeOnce()
        {
            var start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            var booking = new AnalyticsMapper().GetBookingEvent(new EventDetail
            {
                Uid = "event-1",
                RoomId = "room-1",
                StartTime = start,
                EndTime = start.AddHours(1),
                SetupTime = 15,
                BreakdownTime = 10,
                Organiser = new NameEmail { Email = "org@example.com" },
                Invitees = new[]
                {
                    new Invitee { Name = "Ann", Email = "ann@example.com" },
                    new Invitee { Name = "ANN", Email = "Ann@Example.com", IsRequired = true },
                    new Invitee { Name = "Bob", Email = "bob@example.com" }
                }
            });

            Assert.Equal("event-1", booking.EventUid);
            Assert.Equal("room-1", booking.RoomUid);
            // Worked example: 09:00 plus 15 setup minutes gives 09:15, and 10:00 less 10 breakdown
            // minutes gives 09:50, which is the start plus 50.
            Assert.Equal(start.AddMinutes(15), booking.StartUtc);
            Assert.Equal(start.AddMinutes(50), booking.EndUtc);
            // Ann appears twice with only case differences, so three invitees count as 2; the
            // organiser, who is not an invitee, is not added.
            Assert.Equal(2, booking.AttendeeCount);
            Assert.Equal("org@example.com", booking.Organiser);
        }

        [Fact]
        public void BookingWithoutInviteesCountsTheOrganiser()
        {
            // No invitees and no organiser, with start equal to end, still give one attendee.
            var booking = new AnalyticsMapper().GetBookingEvent(new EventDetail { StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow });

            Assert.Equal(1, booking.AttendeeCount);
        }

        [Fact]
        public void RoomsKeepTheirGroupSeatsAndEffectiveTimeZone()
        {
            var room = new Room
            {
                Id = "room-1",
                Name = "Blue",
                ParentGroup = new Group { Id = "group-1", TimeZone = "Europe/Amsterdam" },
                Facilities = new List<RoomFacility> { new() { Type = RoomFacility.FacilityType.Seat, Quantity = 6 } }
            };
            // Run before mapping, so the room's effective time zone, which it does not set itself,
            // is taken from its parent group.
            room.PopulateEffectiveProperties();

            var analyticsRoom = Assert.Single(new AnalyticsMapper().GetAnalyticsRooms(new[] { room }));

            Assert.Equal(("room-1", "Blue", "group-1"), (analyticsRoom.Id, analyticsRoom.Name, analyticsRoom.ParentGroupId));
            // Capacity comes from the quantity of the Seat facility.
            Assert.Equal(6, analyticsRoom.Capacity);
            Assert.Equal("Europe/Amsterdam", analyticsRoom.EffectiveTimeZone);
        }
    }
}
