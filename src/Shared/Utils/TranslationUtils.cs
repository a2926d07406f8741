using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Shared.Utils
{
    public static class TranslationUtils
    {
        public static string GetEnabled(bool enabled)
        {
            return !enabled ? SharedTranslations.GeneralDisabled : SharedTranslations.GeneralEnabled;
        }

        public static string ReplaceUnknown(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? SharedTranslations.GeneralUnknown : value;
        }

        public static void FixLineFeed(Type translations, ResourceManager resourceManager)
        {
            var fixLineFeedResourceManager = new FixLineFeedResourceManager(resourceManager);
            translations.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, fixLineFeedResourceManager);
        }

        sealed class FixLineFeedResourceManager : ResourceManager
        {
            readonly ResourceManager m_instance;

            public FixLineFeedResourceManager(ResourceManager instance)
            {
                m_instance = instance;
            }

            public override string GetString(string name, CultureInfo culture)
            {
                return m_instance.GetString(name, culture)?
                    .Replace("\\n", "\n")
                    .Replace("\\", "");
            }
        }
    }
}
