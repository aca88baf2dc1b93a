using System.Globalization;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Parse common enumeration types, with no localized values.
    /// </summary>
    internal static class EnglishCulture
    {
        /// <summary>
        /// Used to look up the DO_NOT_LOCALIZE resource strings, so that enum names parse the same
        /// under any UI culture.
        /// </summary>
        public static readonly CultureInfo culture = new CultureInfo("en-US");
    }
}
