/*
 * Provides translated wording for enabled/disabled and unknown values, and can swap the resource
 * manager held by a translations class for a wrapper that unescapes line feeds in looked-up
 * strings.
 */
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
            // Writes the static non-public field named resourceMan on the given type; if that
            // field is absent, GetField returns null and SetValue throws.
            translations.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new FixLineFeedResourceManager(resourceManager));
        }

        sealed class FixLineFeedResourceManager : ResourceManager
        {
            readonly ResourceManager m_resourceManager;

            public FixLineFeedResourceManager(ResourceManager resourceManager)
            {
                m_resourceManager = resourceManager;
            }

            public override string GetString(string name, CultureInfo culture)
            {
                // The two-character sequence backslash-n becomes a newline first, then every
                // remaining backslash is removed, so a\nb\c as stored comes back as a, newline,
                // bc; a null lookup stays null.
                return m_resourceManager.GetString(name, culture)?
                    .Replace("\\n", "\n")
                    .Replace("\\", "");
            }
        }
    }
}
