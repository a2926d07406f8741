/*
 * Defines the abstract application base, which stores the version string, runs
 * TranslationUtils.FixLineFeed on the given translation resources, and fills a new resource
 * dictionary with every style in StyleManager.DefaultStyles. Subclasses must handle call requests.
 */
using System.Resources;
using Xamarin.Forms;
using Shared.Utils;
using Shared.Views;


namespace Shared
{
    public abstract class SharedApp : Xamarin.Forms.Application
    {
        /// <summary>
        /// Null when the running Application is not a SharedApp.
        /// </summary>
        public static SharedApp Current => Application.Current as SharedApp;
        public string Version { get; private set; }
        public SharedApp(System.Type translationsType, ResourceManager translationsResourceManager, string version)
        {
            Version = version;
            TranslationUtils.FixLineFeed(translationsType, translationsResourceManager);
            Resources = new ResourceDictionary();
            foreach (var style in StyleManager.DefaultStyles.Values)
            {
                Resources.Add(style);
            }
        }
        public abstract void OnCallRequest(Optional<string> callRequest);
    }
}
