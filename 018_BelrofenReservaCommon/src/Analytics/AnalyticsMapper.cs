/*
 * Converts booking events, rooms, groups and room issues into analytics records. The constructor
 * builds one AutoMapper configuration from AnalyticsMapperProfile and keeps the mapper it creates.
 * The event, room and group methods delegate to that mapper. GetResourceFaultEvent builds its
 * record by hand from its arguments.
 */
using AnalyticsModel = Belrofen.Reserva.Model.Analytics;
using AutoMapper;
using System.Collections.Generic;
using Belrofen.Common;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.Common.Analytics
{
    public class AnalyticsMapper
    {
        private readonly IMapper _mapper;

        /// <summary>
        /// The configuration holds only the maps in AnalyticsMapperProfile. AutoMapper throws on a
        /// Map call for any type pair that profile does not define, so a new mapping must be added
        /// there first.
        /// </summary>
        public AnalyticsMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile<AnalyticsMapperProfile>();
            });

            _mapper = config.CreateMapper();
        }

        public AnalyticsModel.BookingEvent GetBookingEvent(EventDetail eventDetail)
        {
            return _mapper.Map<AnalyticsModel.BookingEvent>(eventDetail);
        }

        public IEnumerable<AnalyticsModel.BookingEvent> GetBookingEvents(IEnumerable<EventDetail> eventDetails)
        {
            // The sequence is mapped element by element using the single-item map from the
            // profile. With AutoMapper's default settings, a null source gives an empty sequence
            // rather than null.
            return _mapper.Map<IEnumerable<AnalyticsModel.BookingEvent>>(eventDetails);
        }

        public AnalyticsModel.AnalyticsRoom GetAnalyticsRoom(Room room)
        {
            return _mapper.Map<AnalyticsModel.AnalyticsRoom>(room);
        }
        
        public IEnumerable<AnalyticsModel.AnalyticsRoom> GetAnalyticsRooms(IEnumerable<Room> rooms)
        {
            return _mapper.Map<IEnumerable<AnalyticsModel.AnalyticsRoom>>(rooms);
        }

        public IEnumerable<AnalyticsModel.AnalyticsGroup> GetAnalyticsGroups(IEnumerable<Group> groups)
        {
            return _mapper.Map<IEnumerable<AnalyticsModel.AnalyticsGroup>>(groups);
        }

        /// <summary>
        /// The issue must not be null. Both enum values go through CamelCaseString after ToString.
        /// Reporter falls back to ReporterEmail when ReporterName is null or empty. ToUniversalTime
        /// treats a CreationDate with Unspecified kind as local time.
        /// </summary>
        public AnalyticsModel.ResourceFaultEvent GetResourceFaultEvent(string roomId, RoomFacility.FacilityType facilityType, AssetIssue issue)
        {
            return new AnalyticsModel.ResourceFaultEvent
            {
                RoomUid = roomId,
                EventUid = issue.Id,
                FacilityType = facilityType.ToString().CamelCaseString(),
                IssueType = issue.Type.ToString().CamelCaseString(),
                Reporter = !string.IsNullOrEmpty(issue.ReporterName) ? issue.ReporterName : issue.ReporterEmail,
                TimeReportedUtc = issue.CreationDate.ToUniversalTime()
            };
        }
    }
}
