using System.Globalization;

namespace Autodesk.Factory.Utils.Misc
{
    /// <summary>A language the product's help and content come in: its key (en-US) and its three-letter code (ENU).</summary>
    public class LocaleDefinition
    {
        public string LanguageKey { get; set; }

        public string LanguageCodeTL { get; set; }
    }

    public static class LocaleDefinitionManager
    {
        /// <summary>The definition of the language with the key (a culture name); null when no culture has that name.</summary>
        public static LocaleDefinition GetLocaleDefinitionFromLanguageKey(string languageKey)
        {
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(languageKey);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
            return new LocaleDefinition { LanguageKey = languageKey, LanguageCodeTL = culture.ThreeLetterWindowsLanguageName };
        }
    }
}
