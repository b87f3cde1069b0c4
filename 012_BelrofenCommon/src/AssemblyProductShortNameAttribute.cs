/*
 * Assembly-level attribute that carries one short product name, given to the constructor and read
 * back through ProductShortName.
 */
using System;
using System.Runtime.InteropServices;

namespace Belrofen.Common
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
    [ComVisible(true)]
    public sealed class AssemblyProductShortNameAttribute : Attribute
    {
        public AssemblyProductShortNameAttribute(string productShortName)
        {
            ProductShortName = productShortName;
        }

        public string ProductShortName { get; private set; }

    }
}
