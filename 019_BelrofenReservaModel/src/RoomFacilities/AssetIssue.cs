/*
 * Records a reported problem with a room facility: the facility, a fault kind from a fixed enum,
 * free text, the reporter, a resolved flag, and creation and modification stamps. JSON uses
 * camelCase keys, except for the dates, which use cdate and mdate. The fault type is written as a
 * camelCase name. Equality covers every stored field plus the inherited entity fields, and the
 * hash matches it.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;

namespace Belrofen.Reserva.Model.RoomFacilities
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    [Serializable]
    public class AssetIssue : Entity<AssetIssue, string>, IEquatable<AssetIssue>
    {

        public string FacilityId { get; set; }

        public IssueType Type { get; set; }

        public string Description { get; set; }

        public string Comments { get; set; }

        public string ReporterEmail { get; set; }

        public string ReporterName { get; set; }

        public string TimeZone { get; set; }

        public bool Resolved { get; set; }
               
        /// <summary>
        /// Returns Description as it is, which can be null.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Explicit names override camelCase, so these are read and written as cdate and mdate.
        /// Both default to the UTC moment of construction, and deserialization replaces that
        /// default only when the JSON carries the key.
        /// </summary>
        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Name A and email B give "A (B)". If only one is present, that one is returned alone. If
        /// both are null or empty, the result is null, so callers must handle null.
        /// </summary>
        public string GetReporterNameAndEmail()
        {
            if (string.IsNullOrEmpty(ReporterName) && string.IsNullOrEmpty(ReporterEmail))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(ReporterName))
            {
                return ReporterEmail;
            }
            else if (string.IsNullOrEmpty(ReporterEmail))
            {
                return ReporterName;
            }

            return $"{ReporterName} ({ReporterEmail})";
        }

        /// <summary>
        /// Strings compare ordinally with ==, so a difference in case or null versus empty makes
        /// two issues unequal. Both dates are compared as well, so otherwise identical issues built
        /// at different moments are unequal unless their dates are set.
        /// </summary>
        public bool Equals(AssetIssue other)
        {
            return base.Equals(other) &&
                   FacilityId == other.FacilityId &&
                   Description == other.Description &&
                   Comments == other.Comments &&
                   ReporterEmail == other.ReporterEmail &&
                   ReporterName == other.ReporterName &&
                   Type == other.Type &&
                   TimeZone == other.TimeZone &&
                   CreationDate == other.CreationDate &&
                   ModifiedDate == other.ModifiedDate &&
                   Resolved == other.Resolved;
        }

        public override bool Equals(object obj) => Equals(obj as AssetIssue);

        /// <summary>
        /// Hashes exactly the fields Equals compares. The order of the Add calls only needs to stay
        /// stable; it does not have to match the order used in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(FacilityId);
            hash.Add(Description);
            hash.Add(Comments);
            hash.Add(TimeZone);
            hash.Add(ReporterEmail);
            hash.Add(ReporterName);
            hash.Add(Type);
            hash.Add(CreationDate);
            hash.Add(ModifiedDate);
            hash.Add(Resolved);

            return hash.ToHashCode();
        }

        /// <summary>
        /// The true argument selects camelCase text, so BlankScreen is written as blankScreen. This
        /// converter ignores the Description attributes: Delay serializes as delay, not as its
        /// description text. Renaming a member therefore changes the JSON.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter), true)]
        public enum IssueType
        {
            [Description("Blank Screen")]
            BlankScreen,
            [Description("Cannot Connect")]
            CannotConnect,
            [Description("Cannot Hear Caller")]
            CannotHearCaller,
            [Description("Cannot See Caller")]
            CannotSeeCaller,
            [Description("Cannot Turn On")]
            CannotTurnOn,
            [Description("Corrupted Image")]
            CorruptedImage,
            [Description("Damaged Connector")]
            DamagedConnector,
            [Description("Delay in Audio/Video")]
            Delay,
            [Description("Display Won't Turn On")]
            DisplayWontTurnOn,
            [Description("Distorted Audio")]
            DistortedAudio,
            [Description("Distorted Camera Feed")]
            DistortedCameraFeed,
            [Description("Faulty Camera")]
            FaultyCamera,
            [Description("Faulty Microphone")]
            FaultyMicrophone,
            [Description("Flickering")]
            Flickering,
            [Description("Inputs Unresponsive")]
            InputsUnresponsive,
            [Description("Missing Pens")]
            MissingPens,
            [Description("Missing Remote Control")]
            MissingRemoteControl,
            [Description("No Audio")]
            NoAudio,
            [Description("No Dial Tone")]
            NoDialTone,
            [Description("No Signal")]
            NoSignal,
            [Description("Other")]
            Other,
            [Description("Out of Paper")]
            OutOfPaper,
            [Description("System crashed")]
            SystemCrashed,
            [Description("Too Cold")]
            TooCold,
            [Description("Too Hot")]
            TooHot
        }
    }
}
