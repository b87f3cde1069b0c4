/*
 * Checks the equality and hashing rules of model entities. Resource copies compare equal until
 * their id or tags differ. NameEmail values and same-id Tag values compare equal when their text
 * differs only in letter case. Two NotificationBase graphs built alike compare and hash equal,
 * until a nested contact's type changes.
 */
using Belrofen.Model;
using Belrofen.Model.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Tests
{
    public class EntityEqualityTests
    {
        [Fact]
        public void CopiedResourceEqualsAndHashesAsOriginal_IdAndTagsDecide()
        {
            var room = new Resource { Id = "r1", Name = "Room A", DisplayName = "Boardroom", Tags = new List<string> { "video" } };
            // The copy constructor must give an equal object with the same hash, so either one can
            // serve as a set or dictionary key.
            var copy = new Resource(room);

            Assert.True(room.Equals(copy));
            Assert.Equal(room.GetHashCode(), copy.GetHashCode());
            // Both the typed overload and the object overload must return false for null rather
            // than throw.
            Assert.False(room.Equals(null));
            Assert.False(room.Equals((object)null));

            // Changing only the id is enough to make the two unequal.
            copy.Id = "r2";
            Assert.False(room.Equals(copy));

            // Null and empty tag lists differ; two null lists match.
            var noTags = new Resource(room) { Tags = null };
            Assert.False(noTags.Equals(new Resource(room) { Tags = new List<string>() }));
            Assert.True(noTags.Equals(new Resource(room) { Tags = null }));
        }

        [Fact]
        public void DistinctAttendees_CountEachAddressOnce()
        {
            // As the analytics mapper counts attendees: Distinct over NameEmail (an Entity without Id).
            var invitees = new[]
            {
                new NameEmail { Name = "Ann", Email = "ann@example.com" },
                new NameEmail { Name = "ANN", Email = "Ann@Example.com" },
                new NameEmail { Name = "Bob", Email = "bob@example.com" }
            };

            // Ann's two entries differ only in the case of their name and email, so Distinct
            // (which uses Equals and GetHashCode) keeps one of them plus Bob, giving 2.
            Assert.Equal(2, invitees.Distinct().Count());
        }

        [Fact]
        public void DistinctTags_IgnoreNameCase()
        {
            var date = DateTime.UtcNow;
            var tags = new[]
            {
                new Tag { Id = "t1", Name = "Video", CreationDate = date, ModifiedDate = date },
                new Tag { Id = "t1", Name = "video", CreationDate = date, ModifiedDate = date }
            };

            // Same id, and names that differ only in case, so both reduce to a single element.
            Assert.Single(tags.Distinct());
        }

        [Fact]
        public void NotificationsLoadedSeparately_HashAlike()
        {
            var date = DateTime.UtcNow;
            // A local factory builds two separate but identical graphs, including a nested Contact
            // list, so equality must compare contents and not references.
            NotificationBase Load() => new NotificationBase
            {
                Id = "n1",
                ItemId = "issue1",
                NotificationType = NotificationType.Issue,
                CreationDate = date,
                ModifiedDate = date,
                Contacts = new List<Contact> { new Contact(new NameEmail { Email = "desk@example.com" }, ContactType.ServiceDesk, NotificationType.Issue | NotificationType.Facility) }
            };

            var first = Load();
            var second = Load();

            Assert.True(first.Equals(second));
            // The HashSet ends up with one element, which needs equal hash codes as well as
            // Equals.
            Assert.Single(new HashSet<NotificationBase> { first, second });

            // Changing a nested contact's type breaks equality, so contacts are compared by value.
            second.Contacts[0].ContactType = ContactType.Manager;
            Assert.False(first.Equals(second));
        }
    }
}
