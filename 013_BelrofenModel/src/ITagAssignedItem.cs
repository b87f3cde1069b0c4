/*
 * Contract for items carrying tags and a modification time.
 */
using System;
using System.Collections.Generic;

namespace Belrofen.Model
{
    public interface ITagAssignedItem
    {
        IList<Tag> Tags { get; set; }

        DateTime ModifiedDate { get; set; }
    }
}
