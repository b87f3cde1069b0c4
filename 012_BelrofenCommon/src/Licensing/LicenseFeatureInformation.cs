/*
 * Collects every license record given for one feature and reports the feature as valid when at
 * least one record is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Common.Licensing
{
	internal sealed class LicenseFeatureInformation
	{
	    private LicenseFeature _feature;

		public LicenseFeatureInformation(LicenseFeature feature, ILicenseRecord licence)
		{
		    if (feature == null)
		    {
		        throw new ArgumentNullException("feature");
		    }

            if (licence == null)
		    {
		        throw new ArgumentNullException("licence");
		    }

            Feature = feature;

			this.AddLicence(licence);
		}

		public LicenseFeature Feature
		{
            get { return _feature; }
            set { _feature = value ?? throw new ArgumentNullException("value"); }
        }

	    private readonly List<ILicenseRecord> _allRecords = new List<ILicenseRecord>();
	    
		public void AddLicence(ILicenseRecord licence)
		{
		    if (licence == null)
		    {
		        throw new ArgumentNullException("licence");
		    }

            _allRecords.Add(licence);
		}

		/// <summary>
		/// The constructor always adds one record, so the list is never empty and the result
		/// depends only on the records' own IsValid values.
		/// </summary>
		public bool IsValid => _allRecords.Any(licence => licence.IsValid);
	}
}
