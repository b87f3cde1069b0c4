/*
 * Holds the shared licensing manager that LicenceHelper uses when none is passed.
 */
namespace Belrofen.Common.Licensing
{
    public class LicenseFactory
    {
        public static IBelrofenLicensingManager Instance { get; set; }
    }
}
