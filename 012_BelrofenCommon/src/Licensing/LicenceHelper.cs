/*
 * Wraps licence lookups so that callers get a plain answer instead of an exception. Each method
 * uses the manager passed in, or falls back to the shared LicenseFactory.Instance. Any
 * BelrofenLicensingException is logged and turned into false or -1.
 */
namespace Belrofen.Common.Licensing
{
    using Serilog;

    public static class LicenceHelper
    {
        public static bool IsFeatureLicensed(LicenseProperty licenseProperty, IBelrofenLicensingManager licensingManager = null)
        {
            try
            {
                return (licensingManager ?? LicenseFactory.Instance).IsFeatureLicensed(licenseProperty);
            }
            catch (BelrofenLicensingException e)
            {
                Log.Error(e, "Licence exception");
            }

            return false;
        }

        public static int GetLicenceIntValue(LicenseProperty licenseProperty, IBelrofenLicensingManager licensingManager = null)
        {
            try
            {
                var license = (licensingManager ?? LicenseFactory.Instance).GetLicensedFeature(licenseProperty);
                // A null feature also yields -1, so -1 means missing or failed rather than a
                // licensed value.
                return license?.IntValue ?? -1;
            }
            catch (BelrofenLicensingException e)
            {
                Log.Error(e, "Licence exception");
                return -1;
            }
        }
    }
}
