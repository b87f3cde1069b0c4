using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Belrofen.Model;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Belrofen.Reserva.Model.RoomFacilities
{
    /// <summary>
    /// Represents an asset on in the room (e.g. a screen, a piece of furniture)
    /// </summary>
    [Serializable]
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class RoomFacility : Entity<RoomFacility, string>, IEquatable<RoomFacility>
    {
        /// <summary>
        /// Type of asset; this list will grow over time as we understand the most relevant ones to fix
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FacilityType
        {
            /// <summary>
            /// A seat
            /// </summary>
            [EnumMember(Value = "seat")]
            [Description("Seat")]
            Seat,

            /// <summary>
            /// A screen
            /// </summary>
            [EnumMember(Value = "screen")]
            [Description("Screen")]
            Screen,

            /// <summary>
            /// Telephone
            /// </summary>
            [EnumMember(Value = "telephone")]
            [Description("Telephone")]
            Telephone,

            /// <summary>
            /// Video Conferencing
            /// </summary>
            [EnumMember(Value = "videophone")]
            [Description("Video Conferencing")]
            Videophone,

            /// <summary>
            /// Lights
            /// </summary>
            [EnumMember(Value = "lights")]
            [Description("Lights")]
            Lights,

            /// <summary>
            /// Computer
            /// </summary>
            [EnumMember(Value = "computer")]
            [Description("Computer")]
            Computer,

            /// <summary>
            /// Air conditioner
            /// </summary>
            [EnumMember(Value = "airconditioner")]
            [Description("Air Conditioner")]
            AirConditioner,

            /// <summary>
            /// Whiteboards
            /// </summary>
            [EnumMember(Value = "whiteboard")]
            [Description("Whiteboard")]
            Whiteboard,

            /// <summary>
            /// WiFi
            /// </summary>
            [EnumMember(Value = "wifi")]
            [Description("WiFi")]
            WiFi,

            /// <summary>
            /// Audio system (headphones, speakers)
            /// </summary>
            [EnumMember(Value = "audio")]
            [Description("Audio")]
            Audio,
            /// <summary>
            /// Other asset type
            /// </summary>
            [EnumMember(Value = "other")]
            [Description("Other")]
            Other,

            /// <summary>
            /// The room itself: one hidden facility per room, so issues can be reported against the room
            /// </summary>
            [EnumMember(Value = "roomtype")]
            [Description("Room")]
            RoomType,
        }

        /// <summary>
        /// Which room the asset belongs to
        /// </summary>
        public string RoomId { get; set; } = default!;

        /// <summary>
        /// Type of asset
        /// </summary>
        public FacilityType Type { get; set; }

        /// <summary>
        /// Quantity, as in n. of seats, monitors etc...
        /// </summary>
        public int Quantity { get; set; } = 1;

        /// <summary>
        /// True if this room can be scheduled for service
        /// </summary>
        public bool IssueReporting { get; set; } = true;

        /// <summary>
        /// True if notifications need to be sent to the service desk
        /// </summary>
        public bool NotifyServiceDesk { get; set; } = true;

        /// <summary>
        /// True if notification need to be sent to booking organisers
        /// </summary>
        public bool NotifyOrganiser { get; set; } = true;

        /// <summary>
        /// History of reported issues
        /// </summary>
        public IList<AssetIssue> Issues { get; set; } = new List<AssetIssue>();


        /// <summary>
        /// True if this facility is visible to end users
        /// </summary>
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Facility creation date
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Last update date
        /// </summary>
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Valid <see cref="AssetIssue.IssueType"/> for this type of asset
        /// </summary>
        [JsonIgnore]
        public IEnumerable<AssetIssue.IssueType> ValidIssueTypes
        {
            // Derived from Type and not serialized, and a new array is built on every read. Every
            // listed type allows Other, and Seat allows only Other. Some issues are shared, e.g.
            // Delay for Telephone and Videophone.
            get
            {
                // A Type with no arm here, such as an int cast to a value outside the enum, yields
                // null rather than an empty sequence.
                return Type switch
                {
                    FacilityType.Other => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Seat => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.RoomType => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Screen => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.BlankScreen,
                        AssetIssue.IssueType.DamagedConnector,
                        AssetIssue.IssueType.CorruptedImage,
                        AssetIssue.IssueType.DisplayWontTurnOn,
                        AssetIssue.IssueType.MissingRemoteControl,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Telephone => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.NoDialTone,
                        AssetIssue.IssueType.CannotHearCaller,
                        AssetIssue.IssueType.FaultyMicrophone,
                        AssetIssue.IssueType.DistortedAudio,
                        AssetIssue.IssueType.Delay,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Videophone => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.CannotSeeCaller,
                        AssetIssue.IssueType.FaultyCamera,
                        AssetIssue.IssueType.DistortedCameraFeed,
                        AssetIssue.IssueType.Delay,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Lights => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.CannotTurnOn,
                        AssetIssue.IssueType.Flickering,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Computer => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.CannotTurnOn,
                        AssetIssue.IssueType.InputsUnresponsive,
                        AssetIssue.IssueType.SystemCrashed,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.AirConditioner => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.TooCold,
                        AssetIssue.IssueType.TooHot,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Whiteboard => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.OutOfPaper,
                        AssetIssue.IssueType.MissingPens,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.WiFi => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.CannotConnect,
                        AssetIssue.IssueType.NoSignal,
                        AssetIssue.IssueType.Other,
                    },
                    FacilityType.Audio => new AssetIssue.IssueType[]
                    {
                        AssetIssue.IssueType.NoAudio,
                        AssetIssue.IssueType.DistortedAudio,
                        AssetIssue.IssueType.Other,
                    },
                    _ => null!,
                };
            }
        }

        public bool Equals(RoomFacility? other)
        {
            return Equals(other, false);
        }

        /// <summary>
        /// With ignoreIssues true, two facilities that differ only in issue history count as equal.
        /// GetHashCode always hashes Issues, so such pairs may hash differently.
        /// </summary>
        public bool Equals(RoomFacility? other, bool ignoreIssues)
        {
            if (!base.Equals(other))
            {
                return false;
            }
            // The dates default to DateTime.UtcNow at construction, so two new facilities with the
            // same settings are normally unequal unless the dates are set explicitly.
            return RoomId == other!.RoomId &&
                   Type == other.Type &&
                   Quantity == other.Quantity &&
                   IssueReporting == other.IssueReporting &&
                   NotifyServiceDesk == other.NotifyServiceDesk &&
                   NotifyOrganiser == other.NotifyOrganiser &&
                   Visible == other.Visible &&
                   CreationDate == other.CreationDate &&
                   ModifiedDate == other.ModifiedDate &&
                  (ignoreIssues || Issues.NullableSequenceEqual(other.Issues));
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as RoomFacility);
        }

        public override int GetHashCode()
        {
            HashCode hc = new();
            hc.Add(base.GetHashCode());
            hc.Add(RoomId);
            hc.Add(Type);
            hc.Add(Quantity);
            hc.Add(IssueReporting);
            hc.Add(NotifyServiceDesk);
            hc.Add(NotifyOrganiser);
            hc.Add(Visible);
            hc.Add(CreationDate);
            hc.Add(ModifiedDate);
            // A null Issues list adds nothing to the hash, the same as an empty list.
            if (Issues != null)
            {
                foreach (AssetIssue issue in Issues)
                {
                    hc.Add(issue);
                }
            }
            return hc.ToHashCode();
        }
    }
}
