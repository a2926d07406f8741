using System.Linq;

namespace Shared.Data
{
	/// <summary>
	/// Remembers the firmware version of the PBX, which decides how some settings are read and sent.
	/// </summary>
	public static class FirmwareChecker
	{
		/// <summary>
		/// The first FMC-capable firmware, the version the login requires.
		/// </summary>
		private static readonly string newFirmware = "7.1A";

		private static volatile string m_version;

		/// <summary>
		/// Remembers the version text of the PBX, e.g. "Version 7.2A - Build 004".
		/// </summary>
		public static void SetVersion(string version)
		{
			m_version = string.IsNullOrWhiteSpace(version)
				? null
				: version.Replace("Version ", "").Split(" -").FirstOrDefault();
		}

		/// <summary>
		/// Gets whether the PBX runs the FMC-capable firmware or a later one.
		/// </summary>
		public static bool IsNewFirmware
		{
			get
			{
				var version = m_version;
				return !string.IsNullOrWhiteSpace(version) && string.Compare(version, newFirmware, true) >= 0;
			}
		}
	}
}
