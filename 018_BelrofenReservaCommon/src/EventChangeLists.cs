/*
 * Groups event details into new, updated and deleted lists. One instance can absorb another's
 * lists, so changes from several sources collect into a single set.
 */
using System;
using System.Collections.Generic;
using Belrofen.Common;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Common
{
    public class EventChangeLists
    {
        public IList<EventDetail> New { get; set; }
        public IList<EventDetail> Updated { get; set; }
        public IList<EventDetail> Deleted { get; set; }

        /// <summary>
        /// Creates any missing list on this instance before appending, so Combine works on a
        /// freshly built object. Items from the argument are appended after the existing ones, and
        /// duplicates are kept.
        /// </summary>
        public void Combine(EventChangeLists changeLists)
        {
            if (changeLists == null)
            {
                throw new ArgumentNullException(nameof(changeLists));
            }

            if (New == null)
            {
                New = new List<EventDetail>();
            }
            if (Updated == null)
            {
                Updated = new List<EventDetail>();
            }
            if (Deleted == null)
            {
                Deleted = new List<EventDetail>();
            }

            New.AddRange(changeLists.New);
            Updated.AddRange(changeLists.Updated);
            Deleted.AddRange(changeLists.Deleted);
        }
    }
}
