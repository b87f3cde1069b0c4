namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Value type of a license property
    /// </summary>
    public enum LicensePropertyType
    {
        /// <summary>
        /// Values are explicit, so entries can be reordered without changing their numbers.
        /// </summary>
        UNSET = 0,
        NUMBER = 1,
        STRING = 2,
        BOOLEAN = 3,
        DATE = 4,
        AGGREGATE_NUMBER = 5,
    }
}
