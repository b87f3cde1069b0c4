namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// 16-May-2012 v1.5 ONE-40
    /// Started data intereange, added header and encrypted
    /// </summary>
    public enum LicenseVersion 
    {
        /// <summary>
        /// Unknown
        /// </summary>
        unknown = 0,
        /// <summary>
        /// The Keyword Portable
        /// </summary>
        version1 = 1,
        /// <summary>
        /// Started using xml data contract
        /// </summary>
        version2 = 2,
        /// <summary>
        /// Added Licensing header
        /// </summary>
        version3 = 3,
        /// <summary>
        /// Value is Encrypted string BASE32 23-Apr-2013
        /// </summary>
        version4 = 4
    }
}
