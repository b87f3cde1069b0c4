using System;

namespace Belrofen.Model
{
    /// <summary>
    /// Marks a property that is not offered as an editable field in the UI (see
    /// <see cref="FieldDescriptionAttribute"/>). Inherited, so overriding properties stay hidden.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class IgnoreFieldAttribute : Attribute
    {
    }
}
