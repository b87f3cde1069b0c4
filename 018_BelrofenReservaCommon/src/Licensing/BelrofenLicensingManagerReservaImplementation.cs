using System.Collections.Generic;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Semver;
using Serilog;

namespace Belrofen.Reserva.Common.Licensing
{
	/// <summary>
	/// Reserva-specific licence rules layered on the base licensing manager. Version defaults to
	/// the product version and is compared against 4.1 below.
	/// </summary>
	public class BelrofenLicensingManagerReservaImplementation : BelrofenLicensingManagerImplementation
	{
		internal SemVersion Version { get; set; } = ProductInfo.SemVer;

		/// <summary>
		/// Create instance, from file
		/// </summary>
		/// <param name="licenceFolder">folder containing licence files, typically AppData\license</param>
		/// <param name="loadLicences"></param>
		public BelrofenLicensingManagerReservaImplementation(string licenceFolder, bool loadLicences = true)
			: base(licenceFolder, loadLicences)
		{
			Log.Debug("Creating Licence Manager instance for Reserva");
		}

		/// <summary>
		/// Create instance, from license record collection
		/// </summary>
		/// <param name="licenseRecords"></param>
		public BelrofenLicensingManagerReservaImplementation(IEnumerable<LicenseRecord> licenseRecords)
			: base(licenseRecords)
		{
			Log.Debug("Creating Licence Manager instance for Reserva");
		}

		public override LicenseFeature GetLicensedFeature(LicenseProperty property)
		{
			switch (property)
			{
				case LicenseProperty.OutputsWebService:
				case LicenseProperty.ConnectorLookups:
					// support webservice output and connector lookups (spaces.io, eagle)
					// up until 4.0.x, require recent licence
					// 4.1 and onwards are
					/*make sure that 
					(a) all visible calendar systems that accept web bookings can process web bookings, regardless of type. 
					(b) any calendar system that is hidden due to plan limitations must not accept web bookings.
					(c) any calendar system that is explicitly disabled by the customer must not accept web bookings.
					(d) when a customer's plan is "downgraded" by the removal of a license key, 
						the functionality of the service must be adjusted to comply.
					*/
					if (IsDevelopmentEnvironment || Version.ComparePrecedenceTo(new SemVersion(4, 1)) >= 0)
						return new LicenseFeature(property, LicensePropertyType.BOOLEAN, "true");
					// Below 4.1 and outside development, the base licence decides.
					break;
				case LicenseProperty.RoomListTags:
				case LicenseProperty.GroupResourceLookups:
				case LicenseProperty.RoomLogo:
					return new LicenseFeature(property, LicensePropertyType.BOOLEAN, "true");
				case LicenseProperty.GroupLimit:
					// spaces.io currently supports unlimited number of groups
					return new LicenseFeature(property, LicensePropertyType.NUMBER, "unlimited");
				case LicenseProperty.WakeUp:
					// keep the device state on screen (never fall asleep)
					if (IsDevelopmentEnvironment)
						return new LicenseFeature(property, LicensePropertyType.BOOLEAN, "true");
					// Outside development, WakeUp is left to the base licence.
					break;
			}
			return base.GetLicensedFeature(property);
		}

		/// <summary>
		/// These connector and feature tokens are always granted; DemoConnector is granted only in
		/// development.
		/// </summary>
		public override bool HasToken(string token)
		{
			switch (token)
			{
				case "ExchangeConnector":
				case "GoogleCalendarConnector":
				case "WebServiceOutput":
				case "RoomResources":
				case "FindFreeRoom":
					return true;
				case "DemoConnector":
					if (IsDevelopmentEnvironment)
						return true;
					break;
			}
			return base.HasToken(token);
		}

		/// <summary>
		/// Always true, so a missing licence file still counts as valid.
		/// </summary>
		public override bool HaveAnyValidLicenseFeatures()
		{
			// override as Reserva is the default implementation of ILicensingManager (i.e devs do not use a license.json)

			return true;
		}
	}
}
