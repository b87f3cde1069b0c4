using System.Collections.Generic;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Serilog;

namespace Belrofen.Reserva.Common.Licensing
{
    /// <summary>
    /// Reserva Analytics, part of Reserva
    /// </summary>
    public sealed class BelrofenLicensingManagerAnalyticsStandaloneImplementation : BelrofenLicensingManagerReservaImplementation
    {
        /// <summary>
        /// Create instance, from file
        /// </summary>
        /// <param name="licenceFolder">folder containing licence files, typically AppData\license</param>
        /// <param name="loadLicences"></param>
        public BelrofenLicensingManagerAnalyticsStandaloneImplementation(string licenceFolder, bool loadLicences = true)
            : base(licenceFolder, loadLicences)
        {
            Log.Debug("Creating Licence Manager instance for Reserva Analytics Standalone");
        }

        /// <summary>
        /// Create instance, from license record collection
        /// </summary>
        /// <param name="licenseRecords"></param>
        public BelrofenLicensingManagerAnalyticsStandaloneImplementation(IEnumerable<LicenseRecord> licenseRecords)
            : base(licenseRecords)
        {
            Log.Debug("Creating Licence Manager instance for Reserva Analytics Standalone");
        }

        /// <summary>
        /// The Devices property always reports "unlimited" here; every other property falls through
        /// to the base class.
        /// </summary>
        public override LicenseFeature GetLicensedFeature(LicenseProperty property)
        {
            switch (property)
            {
                case LicenseProperty.Devices:
                    return new LicenseFeature(property, LicensePropertyType.STRING, "unlimited");
            }
            return base.GetLicensedFeature(property);
        }

        /// <summary>
        /// RoomAnalytics is always granted; other tokens fall back to the base check.
        /// </summary>
        public override bool HasToken(string token)
        {
            switch (token)
            {
                case "RoomAnalytics":
                    return true;
            }
            return base.HasToken(token);
        }

        /// <summary>
        /// Always true, so this licence is counted as valid even when it grants no features.
        /// </summary>
        public override bool HaveAnyValidLicenseFeatures()
        {
            // override as this type of licence doesn't use any of the features

            return true;
        }
    }
}
