/*
 * Declares the AutoMapper rules that AnalyticsMapper loads. Event details become booking events
 * with renamed members and two computed values, organiser and attendee count. Rooms and groups map
 * only by matching member names.
 */
using AnalyticsModel = Belrofen.Reserva.Model.Analytics;
using AutoMapper;
using System.Linq;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Common.Analytics
{
    public class AnalyticsMapperProfile : Profile
    {
        public AnalyticsMapperProfile()
        {
            CreateMap<EventDetail, AnalyticsModel.BookingEvent>()
                .ForMember(d => d.EventUid, o => o.MapFrom(s => s.Uid))
                .ForMember(d => d.RoomUid, o => o.MapFrom(s => s.RoomId))
                .ForMember(d => d.StartUtc, o => o.MapFrom(s => s.StartTimeWithoutSetup))
                .ForMember(d => d.EndUtc, o => o.MapFrom(s => s.EndTimeWithoutBreakdown))
                .ForMember(d => d.Organiser, o => o.MapFrom(s => GetOrganiser(s)))
                .ForMember(d => d.AttendeeCount, o => o.MapFrom(s => GetAttendeeCount(s)));

            // There are no ForMember rules here. Destination members with no same-named source
            // member keep their default values.
            CreateMap<Model.RoomFacilities.Room, AnalyticsModel.AnalyticsRoom>();

            CreateMap<Model.RoomFacilities.Group, AnalyticsModel.AnalyticsGroup>();
        }

        private static string GetOrganiser(EventDetail eventDetail)
        {
            // The null-coalescing operator only falls back on null, so an empty Name is kept
            // rather than replaced by Email. A null Organiser gives null.
            return eventDetail.Organiser?.Name ?? eventDetail.Organiser?.Email;
        }

        private static int GetAttendeeCount(EventDetail eventDetail)
        {
            var attendeeCount = 1; //Bookings at least contain 1 attendee - the organiser
            if (eventDetail.Invitees != null && eventDetail.Invitees.Any())
            {
                // Invitees are wrapped in NameEmail and de-duplicated by that type's equality. The
                // organiser is not added, so three invitees with two equal give 2.
                attendeeCount = eventDetail.Invitees
                    .Select(i => new Belrofen.Model.NameEmail(i))
                    .Distinct()
                    .Count();
            }
            return System.Math.Max(1, attendeeCount); // The organiser counts as a minimum of 1
        }
    }
}
