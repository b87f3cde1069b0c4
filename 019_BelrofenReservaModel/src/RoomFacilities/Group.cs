using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Common;
using Belrofen.Model;

namespace Belrofen.Reserva.Model.RoomFacilities
{
    /// <summary>
    /// A room group. TimeZone and WorkHours set here pass down through ParentGroup links to child
    /// groups and rooms that leave them unset.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Group : Resource, IEquatable<Group>
    {
        public Group()
        {
           
        }

        /// <summary>
        /// ParentGroup is shared by reference. WorkHours is copied into a new dictionary, so edits
        /// to the copy do not reach the source. ChildGroups and the effective properties are not
        /// copied.
        /// </summary>
        public Group(Group other)
            : base(other)
        {
            ParentGroup = other.ParentGroup;
            GroupNamePath = other.GroupNamePath;
            TimeZone = other.TimeZone;

            if (other.WorkHours != null)
            {
                WorkHours = new Dictionary<System.DayOfWeek, DateUtils.StartEndHours>(other.WorkHours);
            }
        }

        /// <summary>
        /// Group parent if one exists, cannot have children.
        /// </summary>
        public Group ParentGroup { get; set; }

        /// <summary>
        /// Names of each parent created in a tree format starting with parent.
        /// </summary>
        public string GroupNamePath { get; set; }

        /// <summary>
        /// List of groups which are children of this group, if none exist, list is empty.
        /// </summary>
        public IList<Group> ChildGroups { get; set; }

        /// <summary>
        /// Time zone override, this will be used by all rooms in that group unless a specific timezone has been set for the facility room.
        /// </summary>
        public string TimeZone { get; set; }
        

        /// <summary>
        /// Group's work hours overrides, times are in the group's timezone. Rooms in that group use these hours unless a future specialized room work hours implementation exists. 
        /// </summary>
        public IDictionary<System.DayOfWeek, DateUtils.StartEndHours> WorkHours { get; set; }

        // Generated properties are only used when returning data as they do not have to be up to date with data stored in database.

        /// <summary>
        /// Time zone in includes parent/group level timezones
        /// </summary>
        public string EffectiveTimeZone { get; set; }

        /// <summary>
        /// Work hours of this facility/group or inherited from a group use this to have a room level work hours implementation instead.  
        /// </summary>
        public IDictionary<System.DayOfWeek, DateUtils.StartEndHours> EffectiveWorkHours { get; set; }


        /// <summary>
        /// Effective values are only assigned when a value is found. If nothing in the chain has
        /// one, any earlier value stays. GroupNamePath is rebuilt from display names every time.
        /// </summary>
        public void PopulateEffectiveProperties()
        {
            PopulateEffectiveTimeZone();
            PopulateEffectiveWorkHours();
            PopulateParentGroupPath();
        }

        /// <summary>
        /// If this group has a timezone use it, if not does the parent group have it, if not does the parent of the parent contain it.
        /// </summary>
        private void PopulateEffectiveTimeZone()
        {
            // An empty string counts as unset and falls through to the parent.
            if (!string.IsNullOrEmpty(TimeZone))
            {
                EffectiveTimeZone = TimeZone;
            }
            else if (ParentGroup != null)
            {
                PopulateEffectiveTimeZone(ParentGroup);
            }
        }

        /// <summary>
        /// If the chain of parents stretches up more than one level.
        /// </summary>
        /// <param name="group"></param>
        private void PopulateEffectiveTimeZone(Group group)
        {
            // Walks up until a group with a time zone is found. The ParentGroup chain must not
            // loop, or this recurses without end.
            if (!string.IsNullOrEmpty(group.TimeZone))
            {
                EffectiveTimeZone = group.TimeZone;
            }
            else if (group.ParentGroup != null)
            {
                PopulateEffectiveTimeZone(group.ParentGroup);
            }
        }

        /// <summary>
        /// If this group has an associated WorkHours store them in this objects EffectiveHours otherwise set those effective hours to this groups parents.
        /// </summary>
        private void PopulateEffectiveWorkHours()
        {
            // An empty dictionary counts as unset and falls through to the parent.
            if (WorkHours != null && WorkHours.Any())
            {
                // Assigned by reference, so later edits to WorkHours show in EffectiveWorkHours.
                EffectiveWorkHours = WorkHours;
            }
            else if (ParentGroup != null)
            {
                PopulateEffectiveWorkHours(ParentGroup);
            }
        }

        /// <summary>
        /// If the chain of parents stretches up more than one level.
        /// </summary>
        /// <param name="group"></param>
        private void PopulateEffectiveWorkHours(Group group)
        {
            // Same walk as for the time zone. The chain must not loop.
            if (group.WorkHours != null && group.WorkHours.Any())
            {
                EffectiveWorkHours = group.WorkHours;
            }
            else if (group.ParentGroup != null)
            {
                PopulateEffectiveWorkHours(group.ParentGroup);
            }
        }

        /// <summary>
        /// For each parent group add it to the GroupNamePath separated by an arrow
        /// </summary>
        public void PopulateParentGroupPath()
        {
            // A stack reverses the walk so the root comes first. For a group "Wing A" under "Floor
            // 2" under "Building", the path is "Building -> Floor 2 -> Wing A".
            var stack = new Stack<string>();
            var pointerNode = this;

            while (pointerNode != null)
            {
                // A null DisplayName becomes an empty segment in the joined path.
                stack.Push(pointerNode.DisplayName); 
                pointerNode = pointerNode.ParentGroup;
            }

            if (stack.Any())
            {
                GroupNamePath = string.Join(" -> ", stack);
            }         
        }

        public bool Equals(Group other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            // Parents are compared by Id only. ChildGroups, GroupNamePath and the effective
            // properties take no part in equality.
            if (ParentGroup?.Id != other.ParentGroup?.Id)
            {
                return false;
            }

            if (TimeZone != other.TimeZone)
            {
                return false;
            }

            return EqualityHelper.NullableSequenceEqual(WorkHours, other.WorkHours);
        }

        /// <summary>
        /// Determines if object is same object of has same content.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Group);
        }

        /// <summary>
        /// Calculates hash of member properties for equality check.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(ParentGroup?.Id);
            hash.Add(TimeZone);
            
            if (WorkHours != null)
            {
                // Only the values are hashed, in the dictionary's enumeration order.
                foreach (var hours in WorkHours.Values)
                {
                    hash.Add(hours);
                }
            }
            
            return hash.ToHashCode();
        }
    }    
}
