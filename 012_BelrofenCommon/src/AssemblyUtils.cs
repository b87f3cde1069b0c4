/*
 * Helpers that find the running assembly, its name and its folder, each falling back when the
 * first source is empty.
 */
using System;
using System.IO;
using System.Reflection;

namespace Belrofen.Common
{
    public static class AssemblyUtils
    {
        /// <summary>
        /// GetEntryAssembly can return null; the executing assembly is the fallback.
        /// </summary>
        public static Assembly GetAssembly() => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        public static string GetAssemblytName(this Assembly assembly)
        {
            string assemblyName = assembly.GetName().Name;

            if (string.IsNullOrEmpty(assemblyName))
            {
                // Falls back to the last segment of the assembly's folder path.
                assemblyName = Path.GetFileNameWithoutExtension(assembly.GetAssemblyFolderPath());
            }

            return assemblyName;
        }

        public static string GetAssemblyFolderPath(this Assembly assembly)
        {
            if (assembly != null)
            {
                string codeBase = assembly.Location;
                if (!string.IsNullOrEmpty(codeBase))
                {
                    return Path.GetDirectoryName(new Uri(codeBase).LocalPath);
                }
            }

            // A null assembly or an empty Location, as for an assembly loaded from bytes, gives
            // the application base directory.
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
