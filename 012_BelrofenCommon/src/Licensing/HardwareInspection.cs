/*
 * Picks a MAC address: the first entry from NetUtils.GetAllAvailableMacAddresses, or an empty
 * string when there is none; shortFormat strips '-' and ':' separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Common.Licensing
{
	public static class HardwareInspection
	{
		public static string GetSuggestedMacAddress(bool shortFormat = false)
		{
			string mac   = String.Empty;

			IList<string> macs = NetUtils.GetAllAvailableMacAddresses();
			if (macs.Any())
			{
				mac = macs[0];
			}

            if (shortFormat)
			{
				return mac.Replace("-","").Replace(":","");
			}

			return mac;
		}
	}
}
