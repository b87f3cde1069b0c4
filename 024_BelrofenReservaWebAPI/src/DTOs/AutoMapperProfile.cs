/*
 * Registers the AutoMapper conversions between the reservation domain models and the web API DTOs
 * in both directions. Every map is declared in the constructor, so AutoMapper only sees them once
 * a configuration loads this profile. For resources and credentials, the base-type maps use
 * Include, so an object typed as the base is mapped with its derived DTO map. When credentials go
 * to DTOs, passwords and keys are never copied; only a flag saying whether one is stored is set.
 */
using AutoMapper;
using Belrofen.Commom;
using Belrofen.Common;
using Belrofen.Common.Connections;
using Belrofen.Common.Credentials;
using Belrofen.Model;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.MediaThemes;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.WebAPI.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            // With this off, a null source collection maps to an empty destination collection
            // rather than null. Together with the string-to-string converter below, every mapped
            // string is trimmed and null becomes empty, so "  Room A " maps to "Room A".
            AllowNullCollections = false;
            /// global mappings
            CreateMap<string, string>().ConvertUsing(s => s != null ? s.Trim() : string.Empty);
            // A null string stays a null version, and any other string is parsed leniently with
            // SemVersionStyles.Any. A string that cannot be parsed makes Parse throw during
            // mapping.
            CreateMap<string, Semver.SemVersion>().ConvertUsing(s => s == null ? null : Semver.SemVersion.Parse(s, Semver.SemVersionStyles.Any));

            /// resources
            CreateMap<Resource, ResourceDTO>()
               .Include<Room, RoomDTO>()
               .Include<Group, GroupDTO>();
            // Rooms and groups share one connection DTO shape, and ReverseMap lets the same map
            // turn it back into either type.
            CreateMap<Room, ConnectionResourceDTO>()
                .ReverseMap();
            CreateMap<Group, ConnectionResourceDTO>()
                .ReverseMap();
            // ParentGroupId is null when the room has no parent group, so an unparented room does
            // not fail on a missing parent.
            CreateMap<Room, RoomDTO>()
                .ForMember(dest => dest.ParentGroupId, opt => opt.MapFrom(src => src.ParentGroup != null ? src.ParentGroup.Id : null));
            // Uses the same null-safe parent rule as the room map above.
            CreateMap<Group, GroupDTO>()
                .ForMember(dest => dest.ParentGroupId, opt => opt.MapFrom(src => src.ParentGroup != null ? src.ParentGroup.Id : null));
            // Drops blank tags before they reach the model, so ["a", " ", null] maps to ["a"].
            CreateMap<ResourceDTO, Resource>()
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(
                    src => src.Tags.Where(t => string.IsNullOrWhiteSpace(t) == false)));
            // The derived maps repeat the blank-tag filter because each one configures its own
            // Tags member.
            CreateMap<RoomDTO, Room>()
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(
                    src => src.Tags.Where(t => string.IsNullOrWhiteSpace(t) == false)));
            CreateMap<GroupDTO, Group>()
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(
                    src => src.Tags.Where(t => string.IsNullOrWhiteSpace(t) == false)));

            /// media settings
            CreateMap<MediaSettings, MediaSettingsDTO>()
                .ReverseMap();

            /// Media profiles 
            CreateMap<MediaProfile, MediaProfileDTO>()
                .ForMember(dest => dest.Groups, opt => opt.MapFrom(src => src.Groups.Select(g => g.Id)))
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(src => src.Tags.Select(t => t.Name)));
            // Builds stub Group and Tag objects that carry only the Id or Name taken from the DTO;
            // all other fields keep their defaults. The DTO side stores these as plain ids and
            // names.
            CreateMap<MediaProfileDTO, MediaProfile>()
                .ForMember(dest => dest.Groups, opt => opt.MapFrom(src => src.Groups.Select(g => new Group { Id = g })))
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(src => src.Tags.Select(t => new Tag() { Name = t })));

            /// Media Themes
            CreateMap<Media, MediaDTO>().ReverseMap();
            CreateMap<Theme, ThemeDTO>().ReverseMap();
            CreateMap<ImageRequirements, ImageRequirementsDTO>().ReverseMap();
            CreateMap<ThemeCapabilities, ThemeCapabilitiesDTO>().ReverseMap();
            // Flattens groups to their ids and tags to their names, the same way as the media
            // profile map.
            CreateMap<ThemeSettings, ThemeSettingsDTO>()
                .ForMember(dest => dest.Groups, opt => opt.MapFrom(src => src.Groups.Select(g => g.Id)))
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(src => src.Tags.Select(t => t.Name)));
            // Like the media profile reverse map, this rebuilds groups and tags as stubs holding
            // only an Id or Name.
            CreateMap<ThemeSettingsDTO, ThemeSettings>()
                .ForMember(dest => dest.Groups, opt => opt.MapFrom(src => src.Groups.Select(g => new Group { Id = g })))
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(src => src.Tags.Select(t => new Tag() { Name = t })));

            /// conectors metadata
            CreateMap<ConnectionFieldData, MetadataDTO>();
            // The DTO Id comes from the descriptor's Guid instead of a member matched by name.
            CreateMap<ConnectorDescriptor, ConnectorDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Guid));
            CreateMap<ConnectionSyncState, ConnectionSyncStateDTO>();
            CreateMap<ConnectionBase, ConnectionStatusDTO>();

            /// Analytics dashboard related DTOs
            CreateMap<AnalyticsRoomSettings, AnalyticsRoomSettingsDTO>();
            // Sends the effective work hours and time zone rather than the stored settings.
            CreateMap<AnalyticsRoom, AnalyticsRoomDTO>()
                .ForMember(dest => dest.WorkHours, opt => opt.MapFrom(src => src.EffectiveWorkHours))
                .ForMember(dest => dest.TimeZone, opt => opt.MapFrom(src => src.EffectiveTimeZone));
            CreateMap<AnalyticsGroup, AnalyticsGroupDTO>();

            /// Credentials
            CreateMap<BaseCredentials, CredentialsDTO>()
                .Include<UserCredentials, UserCredentialsDTO>()
                .Include<UserDomainCredentials, UserDomainCredentialsDTO>()
                .Include<KeyCredentials, KeyCredentialsDTO>()
                .Include<UserHashCredentials, UserHashCredentialsDTO>();
            // PasswordSet is true exactly when SerializedPassword is non-null, so a client can see
            // that a password exists without receiving it.
            CreateMap<UserCredentials, UserCredentialsDTO>()
                .ForMember(dest => dest.Password, opt => opt.Ignore()) // we do not want password serialised to client
                .ForMember(dest => dest.PasswordSet, opt => opt.MapFrom(src => src.SerializedPassword != null));
            // For hashed credentials, a stored PasswordHash is what counts as a set password.
            CreateMap<UserHashCredentials, UserHashCredentialsDTO>()
                .ForMember(dest => dest.Password, opt => opt.Ignore()) // we do not want password serialised to client
                 .ForMember(dest => dest.PasswordSet, opt => opt.MapFrom(src => src.PasswordHash != null));
            CreateMap<UserDomainCredentials, UserDomainCredentialsDTO>()
                .ForMember(dest => dest.Password, opt => opt.Ignore()) // we do not want password serialised to client
                .ForMember(dest => dest.PasswordSet, opt => opt.MapFrom(src => src.SerializedPassword != null));
            // KeyValueSet follows SerialisedKeyValue the same way PasswordSet follows the stored
            // password.
            CreateMap<KeyCredentials, KeyCredentialsDTO>()
                .ForMember(dest => dest.KeyValue, opt => opt.Ignore()) // we do not want key serialised to client
                .ForMember(dest => dest.KeyValueSet, opt => opt.MapFrom(src => src.SerialisedKeyValue != null));
            // Dictionary entries are matched to UserCredentials members by key name.
            // SerializedPassword is ignored, so a dictionary cannot set the stored password
            // directly.
            CreateMap<Dictionary<string, object>, UserCredentials>().ForMember(dest => dest.SerializedPassword, opt => opt.Ignore());

            /// devices
            CreateMap<DeviceDTO, Device>();
            // Status is worked out by GetDeviceStatus each time a device is mapped; it is not
            // copied from a stored field.
            CreateMap<Device, DeviceDTO>().ForMember(dest => dest.Status, o => o.MapFrom(src => src.GetDeviceStatus()));

            /// issue reporter
            CreateMap<RoomFacility, RoomFacilityDTO>()
                .ReverseMap();
            // An issue with a null or empty Description gets the description of its Type instead,
            // so the DTO always carries readable text.
            CreateMap<AssetIssue, AssetIssueDTO>()
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.Description) ? src.Type.GetDescription() : src.Description))
                .ReverseMap();

            // Tags
            CreateMap<Tag, TagDTO>().ReverseMap();

            ///AuthTag
            CreateMap<UserTag, UserAuthTagDTO>()
                 .ForMember(dest => dest.TagId, opt => opt.MapFrom(src => AuthTagMapping.FormatTagId(src.TagId)))
                 .ForMember(dest => dest.TagTypeInternal, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.TagTypeInternal) ? src.TagType : src.TagTypeInternal))
                 .ForMember(dest => dest.TagType, opt => opt.MapFrom(src => AuthTagMapping.MapTypeToCommonType(src.TagType)))
                 .ReverseMap();

            /// users
            CreateMap<User, UserDTO>()
                .ForMember(dest => dest.Credentials, opt => opt.Ignore());
            // Credentials are ignored in both directions, so mapping a UserDTO onto a User leaves
            // the user's credentials untouched.
            CreateMap<UserDTO, User>()
                .ForMember(dest => dest.Credentials, opt => opt.Ignore());

            /// Notifications
            CreateMap<Contact, ContactDTO>()
                .ForMember(dest => dest.NotificationTypes, opt => opt.MapFrom(
                    src => Enum.GetValues(typeof(NotificationType)).Cast<NotificationType>().
                        Where(t => ((NotificationType)(((int)src.NotificationTypes) & ((int)t)) == t) &&
                            ((int)t) != 0)
                            .Select(t => t)
                    ));
            // Aggregate starts from no flags, so an empty NotificationTypes list maps to no
            // types. Example: [Email, Sms] becomes Email | Sms.
            CreateMap<ContactDTO, Contact>()
                .ForMember(dest => dest.NotificationTypes, opt => opt.MapFrom(
                    src => src.NotificationTypes.Aggregate(default(NotificationType), (res, next) => res | next)
                    ));
            // MailServerCredentials are skipped when settings are sent to a client.
            CreateMap<NotificationSettings, NotificationSettingsDTO>()
                .ForMember(dest => dest.MailServerCredentials, opt => opt.Ignore()); // not serialized
            // Mapping incoming settings leaves MailServerCredentials unchanged, so they are not
            // overwritten from this DTO.
            CreateMap<NotificationSettingsDTO, NotificationSettings>()
                .ForMember(dest => dest.MailServerCredentials, opt => opt.Ignore()); // not deserialized here
            // The Issue and Facility values are sent as their descriptions rather than as raw
            // values.
            CreateMap<Belrofen.Reserva.Model.Notifications.FacilityIssueNotification, NotificationIssueDTO>()
                .ForMember(dest => dest.Issue, opt => opt.MapFrom(src => src.Issue.GetDescription()))
                .ForMember(dest => dest.Facility, opt => opt.MapFrom(src => src.Facility.GetDescription()))
                .ReverseMap();
            
        }
    }
}
