using Android.Content;
using Android.Content.PM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    class IntentChooser
    {
        /// <summary>
        /// Creates an Intent that automatically selects the appropriate activity, if there is a default apps for this Intent. Otherwise
        /// it let's the user choose from all suitable options.
        /// </summary>
        public static Intent CreateFilteredIntent(Intent intent, PackageManager packageManager, Func<ActivityInfo, bool> filter = null)
        {
            var intents = new List<Intent>();
            var resInfos = packageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            if (resInfos.Count > 0)
            {
                var defInfo = packageManager.ResolveActivity(intent, PackageInfoFlags.MatchDefaultOnly)?.ActivityInfo;
                foreach (var info in resInfos.Select(resInfo => resInfo?.ActivityInfo))
                {
                    if (info != null)
                    {
                        if (filter == null || filter(info))
                        {
                            var pkgName = info.PackageName;
                            var name = info.Name;
                            var targetIntent = (Intent)intent.Clone();
                            targetIntent.SetPackage(info.PackageName);
                            targetIntent.SetClassName(info.PackageName, info.Name);
                            intents.Add(targetIntent);

                            // If this is the default app => use this
                            if (String.Equals(defInfo?.PackageName, pkgName) && String.Equals(defInfo?.Name, name))
                            {
                                return targetIntent;
                            }
                        }
                    }
                }

                if (intents.Count > 1)
                {
                    // If there is no default app, multiple apps can deal with this Intent => Let the user choose any of these activities to serve the Intent
                    var chooserIntent = Intent.CreateChooser(intents[0], (string)null);

                    // Place other resolvers in intent to make them suggestions - for better UI of share intents mostly
                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, intents.Skip(1).ToArray());
                    return chooserIntent;
                }
                else if (intents.Count > 0)
                {
                    // We only got one app, launch it to serve the intent
                    return intents[0];
                }
            }
            return null;
        }
    }
}
