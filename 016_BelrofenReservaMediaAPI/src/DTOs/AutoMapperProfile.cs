/*
 * Declares the AutoMapper maps between the stored model types and the API DTOs, so callers map
 * objects with this profile instead of copying fields. Users and their tags, room facilities and
 * asset issues map out to DTOs. Media, theme and capability DTOs map into the model, and devices
 * map both ways. Rooms and groups both flatten into ResourceDTO.
 */
using AutoMapper;
using Belrofen.Model;
using Belrofen.Reserva.Model.RoomFacilities;

namespace Belrofen.Reserva.MediaAPI.DTOs
{
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            // On the way out, tag IDs are formatted and tag types are mapped to a common type.
            // TagTypeInternal keeps the raw source type when the model has no internal type
            // stored. ReverseMap adds the map from UserAuthTagDTO back to UserTag.
            CreateMap<UserTag, UserAuthTagDTO>()
                 .ForMember(dest => dest.TagId, opt => opt.MapFrom(src => Belrofen.Commom.AuthTagMapping.FormatTagId(src.TagId)))
                 .ForMember(dest => dest.TagTypeInternal, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.TagTypeInternal) ? src.TagType : src.TagTypeInternal))
                 .ForMember(dest => dest.TagType, opt => opt.MapFrom(src => Belrofen.Commom.AuthTagMapping.MapTypeToCommonType(src.TagType)))
                 .ReverseMap();

            CreateMap<User, UserDTO>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.FullName))
                .ForMember(dest => dest.Tags, opt => opt.MapFrom(src => src.AuthTags));

            CreateMap<Reserva.Model.RoomFacilities.RoomFacility, RoomFacilityDTO>();
            CreateMap<AssetIssue, AssetIssueDTO>();

            // Every string mapped to a SemVersion member goes through this converter, and null
            // stays null. The Any style accepts looser forms, such as a leading v or missing minor
            // and patch parts. A string that still cannot be parsed throws during mapping.
            CreateMap<string, Semver.SemVersion>().ConvertUsing(s => s == null ? null : Semver.SemVersion.Parse(s, Semver.SemVersionStyles.Any));
            CreateMap<MediaDTO, Reserva.Model.MediaThemes.Media>();
            CreateMap<ThemeDTO, Reserva.Model.MediaThemes.Theme>();
            CreateMap<ImageRequirementsDTO, Reserva.Model.MediaThemes.ImageRequirements>();
            CreateMap<ThemeCapabilitiesDTO, Reserva.Model.MediaThemes.ThemeCapabilities>();

            CreateMap<DeviceDTO, Device>().ReverseMap();

            // Rooms and groups share ResourceDTO, and DisplayName becomes Name.
            CreateMap<Reserva.Model.RoomFacilities.Room, ResourceDTO>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));
            CreateMap<Reserva.Model.RoomFacilities.Group, ResourceDTO>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));

        }
    }
}
