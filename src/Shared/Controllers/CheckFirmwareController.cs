/*
 * Decides whether a firmware version string meets a minimum version. It strips a leading "Version
 * " and everything from " -" on, then compares the rest. When the version is too low it shows a
 * warning alert on the given page.
 */
using System.Linq;
using Shared.Data;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Controllers
{
	/// <summary>
	/// Contains utilities for checking firmware version.
	/// </summary>
	public class CheckFirmwareController
	{
		public static bool CheckFirmware(Page page, Optional<string> version, string minVersion)
		{
			bool supported = !string.IsNullOrWhiteSpace((string)version);
			// Example: "Version 1.4.2 -beta" becomes "1.4.2 -beta" and then "1.4.2". A missing or
			// blank version returns false without any alert.
			var cleanVersion = supported
				? version.Value.Replace("Version ", "").Split(" -").FirstOrDefault()
				: null;

			supported = !string.IsNullOrWhiteSpace(cleanVersion);
			if (supported && FirmwareChecker.CompareVersions(cleanVersion, minVersion) < 0)
			{
				supported = false;

				var message = string.Format(SharedTranslations.WarningLowFirmware, cleanVersion, minVersion);
				page.DisplayAlert(SharedTranslations.GeneralWarning, message, SharedTranslations.GeneralOK);
			}

			return supported;
		}
	}
}
