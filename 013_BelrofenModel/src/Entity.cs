using System;
using System.Collections.Generic;

namespace Belrofen.Model
{
    /// <summary>
    /// Base of the model classes that have no Id of their own. Subclasses start their Equals with
    /// base.Equals(other) and their hash with base.GetHashCode(), so this gives false for null and
    /// a value-based (constant) hash, never the reference one.
    /// </summary>
    public abstract class Entity<T> : IEquatable<T> where T : Entity<T>
    {
        protected Entity()
        { }

        protected Entity(T other)
        { }

        public bool Equals(T other)
        {
            return !(other is null);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as T);
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }

    /// <summary>
    /// Any stored entity by its Id, whatever its entity type (lists of mixed subclasses are searched by Id).
    /// </summary>
    public interface IEntity<TKey>
    {
        TKey Id { get; set; }
    }

    /// <summary>
    /// Base of the model classes that are stored by Id (LiteDB maps Id to _id). Equality and hash
    /// rest on the Id; subclasses add their own fields.
    /// </summary>
    public abstract class Entity<T, TKey> : IEntity<TKey>, IEquatable<T> where T : Entity<T, TKey>
    {
        protected Entity()
        { }

        protected Entity(T other)
        {
            Id = other.Id;
        }

        public TKey Id { get; set; }

        public bool Equals(T other)
        {
            return !(other is null) && EqualityComparer<TKey>.Default.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as T);
        }

        public override int GetHashCode()
        {
            return Id is null ? 0 : EqualityComparer<TKey>.Default.GetHashCode(Id);
        }
    }
}
