using System.Globalization;
using System.Threading;
using ViennaEncoderYoutube;

namespace JalsaNia
{
    /// <summary>
    /// The texts of the chosen language (a culture name such as "hu-HU" or "en-US").
    /// </summary>
    public static class SetLanguage
    {
        public class LanguageStrings
        {
            public string RecentFilesText;
        }

        public static LanguageStrings Strings = new LanguageStrings { RecentFilesText = "Legutóbbi fájlok" };

        public static void ChangeLanguage(string culture)
        {
            CultureInfo language = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = language;
            bool english = language.TwoLetterISOLanguageName == "en";
            Strings = new LanguageStrings { RecentFilesText = english ? "Recent files" : "Legutóbbi fájlok" };
            // The downloader's status messages follow the same language.
            Youtube.lang(english ? "en" : "hu");
        }
    }
}
