namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// License decode error types
    /// </summary>
    public enum LicenseErrorCode
    {
        /// <summary>
        /// Unable to parse the file contents
        /// </summary>
        parseContent,
        /// <summary>
        /// The content is not valid for an Belrofen licence file
        /// </summary>
        contentInvalid,
        /// <summary>
        /// Values are implicit and follow declaration order, so add new codes only at the end.
        /// </summary>
        checksumError,
        activationCodeError,
        alreadyApplied,
        maxNTBs,
        expired,
        unexpectedException,
    };
}
