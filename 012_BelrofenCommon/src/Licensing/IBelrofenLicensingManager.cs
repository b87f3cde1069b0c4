using System.Collections.Generic;
using Belrofen.Common.Licensing;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Interface for licensing
    /// </summary>
    public interface IBelrofenLicensingManager
    {
        /// <summary>
        /// Given a property find the feature from the licenses
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        LicenseFeature GetLicensedFeature(LicenseProperty property);

        /// <summary>
        /// Check if feature is in current licenses
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        bool IsFeatureLicensed(LicenseProperty property);

        /// <summary>
        /// Given some text, does the license file contain this token
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        bool HasToken(string token);
        /// <summary>
        /// Have any of the license fails we have loaded got featires that are licensed
        /// </summary>
        /// <returns></returns>
        bool HaveAnyValidLicenseFeatures();

        /// <summary>
        /// How many of the license files are valid
        /// </summary>
        /// <returns></returns>
        int GetValidLicenseFileCount();

        /// <summary>
        /// Given a piece of text, get the Activation code based on it
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        string GenerateActivationCode(string text);

        /// <summary>
        /// Get the Activition code for the main server
        /// </summary>
        /// <returns></returns>
        string GetActivationCode();

        /// <summary>
        /// Get serial number from ActivationCode for NTBs
        /// </summary>
        /// <returns></returns>
        int GetSerialNumber();

        /// <summary>
        /// Get the text used to create the activation code - debug only
        /// </summary>
        /// <returns></returns>
        string GetText();

        /// <summary>
        /// Get the list of all current licenses
        /// </summary>
        System.Collections.Generic.IList<ILicenseRecord> AllLicenses { get; }

        /// <summary>
        /// Add a license file
        /// </summary>
        /// <param name="licenseText"></param>
        /// <param name="testOnly"></param>
        /// <returns></returns>
        ILicenseRecord Add(string licenseText, bool testOnly);

        /// <summary>
        /// Remove a license file
        /// </summary>
        /// <param name="id"></param>
        /// <param name="removeFile"></param>
        void Remove(int id, bool removeFile = true);

        /// <summary>
        /// Load from ID
        /// </summary>
        /// <param name="id"></param>
        void LoadById(int id);
    }
}
