/*
 * Reads the installed package's version name from the package manager, falling back to the version
 * code or an empty string.
 */
using Android.Content;

namespace Shared.Data
{
    /// <summary>
    /// To look up this app's version.
    /// </summary>
    public static class AppVersion
    {
        public static string GetCurrent(Context context)
        {
            try
            {
                var pInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                // A null VersionName yields the version code in parentheses with a leading space,
                // e.g. code 12 gives " (12)".
                return pInfo.VersionName ?? $" ({pInfo.VersionCode})";
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
            }
            return "";
        }
    }
}
