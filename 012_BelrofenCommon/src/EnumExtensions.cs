/*
 * Reads the Description attribute of an enum value by reflection, finding its field by the value's
 * name.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Belrofen.Common
{
    // http://stackoverflow.com/questions/799401/how-to-get-the-custom-attribute-of-an-enum-value
    public static class EnumExtensions
    {
        // get enum default/description attribute as a string
        // usage: var type01String = EnumType01.Def1.GetDescription();
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Without the attribute, the value's own name is returned, so undecorated members
            // still give readable text.
            return attributes != null && attributes.Length > 0 ? attributes.First().Description : value.ToString();
        }
    }
}
