using System.Reflection;
using Semver;

namespace Belrofen.Common
{
    /// <summary>
    /// Product name and version, read from the attributes of the entry assembly.
    /// </summary>
    public static class ProductInfo
    {
        private static Assembly Assembly => AssemblyUtils.GetAssembly();

        public static string ProductName =>
            Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? AssemblyName;

        public static string ProductShortName =>
            Assembly.GetCustomAttribute<AssemblyProductShortNameAttribute>()?.ProductShortName ?? ProductName;

        public static string AssemblyName => Assembly.GetAssemblytName();

        /// <summary>
        /// "Major.Minor.Patch", e.g. "4.1.0".
        /// </summary>
        public static string VersionNumber
        {
            get
            {
                var v = Assembly.GetName().Version;
                return v == null ? "0.0.0" : $"{v.Major}.{v.Minor}.{System.Math.Max(v.Build, 0)}";
            }
        }

        /// <summary>
        /// The informational version (the SDK may append "+commit"), else the assembly version.
        /// </summary>
        public static string VersionNumberAndBuild =>
            Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? Assembly.GetName().Version?.ToString()
            ?? VersionNumber;

        public static string ProductNameVer => $"{ProductName} v{VersionNumber}";

        public static SemVersion SemVer =>
            SemVersion.TryParse(VersionNumberAndBuild, SemVersionStyles.Any, out var version)
                ? version
                : SemVersion.Parse(VersionNumber, SemVersionStyles.Any);
    }
}
