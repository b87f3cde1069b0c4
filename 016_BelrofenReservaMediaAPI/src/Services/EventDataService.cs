/*
 * Builds legacy event responses for media displays, either for every room in a room list or for
 * one room plus, optionally, the other rooms of its list. The room list id selects rooms by
 * matching a tag first and then a group with its subgroups. The same id picks a media profile by
 * tag, then by group walking up parent groups, then the default profile. Events come from the
 * injected store over a window running from today in the caller's time zone to one day past the
 * larger of the profile's booking and upcoming-meeting day counts. Disposing the service also
 * disposes that store.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.MediaAPI.Responses.v1;

namespace Belrofen.Reserva.MediaAPI.Services
{
   public class EventDataService : IDisposable
   {
      private readonly RoomFacilitiesService _roomService;
      private readonly ConnectionsService _connectionsService;
      private bool disposedValue;

      /// <summary>
      /// The store is owned by this service and disposed with it; when it is null, LegacyGetEvents
      /// returns null.
      /// </summary>
      public IEventDataStore EventData { get; private set; }

      public EventDataService(IEventDataStore eventDataStore, RoomFacilitiesService roomService, ConnectionsService connectionsService)
      {
         _roomService = roomService;
         EventData = eventDataStore;
         _connectionsService = connectionsService;
      }

      /// <summary>
      /// A null or empty roomId selects the whole-list response. A null result from either branch
      /// (unknown room or empty list) is returned without a checksum or timestamps.
      /// </summary>
      public EventsResponse LegacyGetEvents(string roomListId, string roomId, string timeZone, bool findFreeRoomEnabled)
      {
         if (EventData == null)
         {
            return null;
         }

         EventsResponse response;

         if (string.IsNullOrEmpty(roomId))
         {
            response = LegacyGetEventsForAllRooms(roomListId, timeZone);
         }
         else
         {
            response = LegacyGetEventsForRoom(roomListId, roomId, timeZone, findFreeRoomEnabled);
         }

         if (response != null)
         {
            response.GenerateChecksum();
            response.QueryTime = DateTime.UtcNow;
            response.LastUpdate = EventData.LastUpdate;
         }

         return response;
      }

      private EventsResponse LegacyGetEventsForAllRooms(string roomListId, string timeZone)
      {
         IEnumerable<Room> rooms = GetRoomsFromRoomList(roomListId);
         // The profile is resolved before the empty check, so it falls back to the default profile
         // even for an unknown list.
         MediaProfile roomListProfile = GetProfile(roomListId);

         if (rooms == null || !rooms.Any())
         {
            return null;
         }

         // A zero start offset makes the window begin at today rather than earlier.
         var events = GetEventResponses(rooms.Select(r => r.Id), timeZone, TimeSpan.FromDays(0),
            GetEndOffset(roomListProfile.Settings));

         // Select is lazy, so access levels are looked up each time Resource is enumerated.
         // Indexing the lookup yields an empty sequence for rooms with no events.
         IEnumerable<ResourceEvents> resources = rooms.Select(r => new ResourceEvents
         {
            Id = r.Id,
            Name = r.DisplayName,
            Access = _connectionsService.GetRoomAccessLevel(r),
            Event = events[r.Id]
         });

         // The whole list counts as read-only only when every room in it is read-only.
         var readonlyAll = rooms.All(r => _connectionsService.IsRoomReadOnly(r));

         var response = new EventsResponse
         {
            ProductVersion = ProductInfo.VersionNumberAndBuild,
            QuerySource = null,
            LastResult = true,
            Resource = resources,
            Settings = RoomFacilitiesService.GetLegacyRoomDisplaySettings(roomListProfile, readonlyAll, null, false)
         };

         return response;
      }

      private TimeSpan GetEndOffset(MediaSettings settings)
      {
         // For example, 14 advanced booking days and 7 upcoming days give max(14, 7) + 1 = 15 days
         // after today.
         return TimeSpan.FromDays(Math.Max(settings.MaximumAdvancedBookingDays, settings.UpcomingMeetingsDays) + 1);
      }

      private EventsResponse LegacyGetEventsForRoom(string roomListId, string roomId, string timeZone,
         bool findFreeRoomEnabled)
      {
         //Find the matching room
         Room room = _roomService.FindRoom(roomId);

         if (room == null)
         {
            return null;
         }

         //Figure out the profile for this room
         MediaProfile profile = GetProfile(roomListId);

         var rooms = new List<ResourceEvents>
         {
            new ResourceEvents
            {
               // The requested room is always the first resource in the list.
               Id = room.Id,
               Name = room.DisplayName,
               Access = _connectionsService.GetRoomAccessLevel(room),
               Event = GetEventResponses(roomId, timeZone, TimeSpan.FromDays(0), GetEndOffset(profile.Settings))
            }
         };

         // Either the request flag or the profile setting adds the other rooms of the list. The
         // requested room is excluded so it does not appear twice.
         if (findFreeRoomEnabled || profile.Settings.FindFreeRoomEnabled)
         {
            IEnumerable<Room> rl = GetRoomsFromRoomList(roomListId, roomId);
            ILookup<string, EventResponse> lookup = GetEventResponses(rl.Select(r => r.Id), timeZone, TimeSpan.FromDays(0), GetEndOffset(profile.Settings));

            foreach (var r in rl)
            {
               rooms.Add(new ResourceEvents
               {
                  Id = r.Id,
                  Name = r.DisplayName,
                  Access = _connectionsService.GetRoomAccessLevel(r),
                  Event = lookup[r.Id]
               });
            }
         }

         // Unlike the whole-list case, read-only here depends only on the requested room.
         bool readonlyAll = _connectionsService.IsRoomReadOnly(room);

         var response = new EventsResponse
         {
            ProductVersion = ProductInfo.VersionNumberAndBuild,
            QuerySource = room.DataSource,
            LastResult = true,
            Resource = rooms,
            Settings = RoomFacilitiesService.GetLegacyRoomDisplaySettings(profile, readonlyAll, room, _connectionsService.ConnectorSupportsUserAuthentication(room.ConnectionId))
         };

         return response;
      }

      private MediaProfile GetProfile(string roomListId)
      {
         //Find the profile with a tag which matches the RoomListId
         IEnumerable<MediaProfile> profiles = _roomService.GetProfiles();
         // Tag match wins over group match, and the default profile is used only when neither
         // matches.
         MediaProfile profile = GetProfileForTag(profiles, roomListId);

         if (profile == null)
         {
            profile = GetProfileForGroup(profiles, roomListId);
         }

         if (profile == null)
         {
            profile = profiles.DefaultProfile();
         }

         return profile;
      }

      private IEnumerable<EventResponse> GetEventResponses(string roomId, string timeZone, TimeSpan startOffset,
         TimeSpan endOffset)
      {
         // Today comes from DateUtils for the given time zone and is converted to UTC after the
         // offsets are applied, so the store is queried in UTC.
         DateTime today = DateUtils.GetToday(timeZone);
         DateTime start = today.Subtract(startOffset).ToUniversalTime();
         DateTime end = today.Add(endOffset).ToUniversalTime();
         var events = EventData.GetEvents(roomId, start, end,
            EventFilter.LastOccurrenceOrCurrentMeetings).Select(e => new EventResponse(e));

         return events;
      }

      private ILookup<string, EventResponse> GetEventResponses(IEnumerable<string> roomIds, string timeZone,
         TimeSpan startOffset, TimeSpan endOffset)
      {
         DateTime today = DateUtils.GetToday(timeZone);
         DateTime start = today.Subtract(startOffset).ToUniversalTime();
         DateTime end = today.Add(endOffset).ToUniversalTime();
         // Events for all rooms are fetched in one call and grouped by RoomId, so callers can
         // index by room id.
         var events = EventData.GetEvents(roomIds, start, end,
            EventFilter.LastOccurrenceOrCurrentMeetings).Select(e => new EventResponse(e)).ToLookup(i => i.RoomId);

         return events;
      }

      private MediaProfile GetProfileForGroup(IEnumerable<MediaProfile> profiles, string groupId)
      {
         // The first profile listing the group wins. Otherwise the search recurses to the parent
         // group and stops when a group is not found or has no parent.
         MediaProfile profile = profiles.Where(p =>
               p.Groups != null && p.Groups.Any(g => g.Id == groupId))
            .FirstOrDefault();

         if (profile == null)
         {
            Group group = _roomService.FindGroup(groupId);

            if (group?.ParentGroup != null)
            {
               //Try the parent group
               return GetProfileForGroup(profiles, group.ParentGroup.Id);
            }

         }

         return profile;
      }

      private static MediaProfile GetProfileForTag(IEnumerable<MediaProfile> profiles, string tagId)
      {
         // Profiles with null Tags are skipped; the first profile carrying the tag id is returned.
         MediaProfile profile = profiles.Where(p =>
               p.Tags != null && p.Tags.Any(t => t.Id == tagId))
            .FirstOrDefault();

         return profile;
      }

      private IEnumerable<Room> GetRoomsFromRoomList(string roomListId, string exceptRoomId = null)
      {
         IEnumerable<Room> rooms = _roomService.GetRooms();

         // An empty room set is returned as is, without resolving tags or groups.
         if (!rooms.Any())
         {
            return rooms;
         }

         //Are we using tags
         Tag matchingTag = _roomService.FindTagById(roomListId);

         if (matchingTag != null)
         {
            // The tag is found by id but rooms are matched by tag name, ignoring case.
            rooms = rooms.Where(r =>
               r.Tags.Contains(matchingTag.Name, StringComparer.OrdinalIgnoreCase));
         }
         else
         {
            //Are we using groups
            Group matchingGroup = _roomService.FindGroup(roomListId);

            if (matchingGroup == null)
            {
               // An id matching neither a tag nor a group yields no rooms.
               return Enumerable.Empty<Room>();
            }

            //Now we've got a subset lets dig down for as many subgroups as we have - Get all the rooms
            var listOfRooms = new List<Room>();
            // Rooms under matchingGroup, including its subgroups, are collected into listOfRooms
            // from the full room set and the group list.
            _roomService.AddRoomsToCollection(rooms, _roomService.GetGroups(), listOfRooms, matchingGroup);
            rooms = listOfRooms;
         }

         if (string.IsNullOrEmpty(exceptRoomId))
         {
            return rooms;
         }

         // Filtering by id drops only the requested room and keeps the rest in order.
         return rooms.Where(r => r.Id != exceptRoomId);
      }

      #region IDisposable

      /// <summary>
      /// The disposedValue flag makes repeated Dispose calls do nothing after the first.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (!disposedValue)
         {
            if (disposing)
            {
               EventData?.Dispose();
            }

            disposedValue = true;
         }
      }

      public void Dispose()
      {
         // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
         Dispose(disposing: true);
         // No finalizer is needed once cleanup has run.
         GC.SuppressFinalize(this);
      }

      #endregion
   }
}
