using System;
using System.Collections.ObjectModel;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// A lincense record
    /// </summary>
    public interface ILicenseRecord
    {
        /// <summary>
        /// Is the file valid
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// A fail reason
        /// </summary>
        string ErrorMessage { get; }
        /// <summary>
        /// An error code / enum of fail reason
        /// </summary>
        LicenseErrorCode ErrorCode { get; }
        /// <summary>
        /// Unique Identifier
        /// </summary>
        int UniqueIdentifier { get; }
        /// <summary>
        /// Applied Date Time
        /// </summary>
        DateTime AppliedDateTime { get; }

        /// <summary>
        /// Property lookup to get the feature object
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        LicenseFeature GetLicensedFeature(LicenseProperty property);
        /// <summary>
        /// Return the set of features
        /// </summary>
        ReadOnlyCollection<LicenseFeature> AllLicensedFeatures { get; }
        /// <summary>
        /// All Tokens in the license files
        /// </summary>
        System.Collections.Generic.IEnumerable<string> AllLicensedTokens { get; }
    }
}
