namespace Belrofen.Common.Licensing
{
    public enum LicenseType
    {
        /// <summary>
        /// Values are explicit and not contiguous; DCE is 7, so do not assume the values are
        /// sequential.
        /// </summary>
        unknown = 0,
        /// <summary>
        /// Network Starter Module
        /// </summary>
        NSM = 1,
        /// <summary>
        /// Network Team & Business connectors
        /// </summary>
        NTB = 2,
        /// <summary>
        /// Network Data Management
        /// </summary>
        DCE = 7,
    }
}
