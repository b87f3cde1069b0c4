using System;

namespace Belrofen.Model
{
    /// <summary>
    /// <para>
    /// It is used to provide a description for the UI in relation to the item that
    /// the attribute is bound to.
    /// </para>
    /// <para>
    /// Normally used in accordance with the <see cref="IgnoreFieldAttribute"/> attribute on
    /// a property of an object.
    /// </para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldDescriptionAttribute : Attribute
    {
        private string description;

        /// <summary>
        /// The description is fixed when the attribute is applied; Description only reads it back,
        /// so the text cannot change at run time.
        /// </summary>
        public FieldDescriptionAttribute(string description)
        {
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }
    }
}
