using System.Linq;
using System.Text.RegularExpressions;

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
				return !string.IsNullOrWhiteSpace(version) && CompareVersions(version, newFirmware) >= 0;
			}
		}

		/// <summary>
		/// Compares two versions such as "7.1A" and "10.0A": runs of digits by their number, the text between them ignoring case.
		/// </summary>
		public static int CompareVersions(string a, string b)
		{
			var x = Regex.Split(a, @"(\d+)");
			var y = Regex.Split(b, @"(\d+)");
			for (var i = 0; i < x.Length && i < y.Length; i++)
			{
				// the digit runs stand at the odd indices
				var p = i % 2 == 1 ? x[i].TrimStart('0') : x[i];
				var q = i % 2 == 1 ? y[i].TrimStart('0') : y[i];
				var result = i % 2 == 1 && p.Length != q.Length ? p.Length.CompareTo(q.Length) : string.Compare(p, q, true);
				if (result != 0)
				{
					return result;
				}
			}
			return x.Length.CompareTo(y.Length);
		}
	}
}
