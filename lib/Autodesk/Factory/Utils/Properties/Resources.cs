/*
 * Reads the utilities' localized strings from the embedded resource table, each looked up by its
 * property's name in the culture held in Culture.
 */
using System.Globalization;
using System.Resources;

namespace Autodesk.Factory.Utils.Properties
{
    /// <summary>The strings of the product's utilities (Resources.resx beside this file).</summary>
    public static class Resources
    {
        /// <summary>
        /// The base name must match the compiled resources' full name; otherwise every lookup
        /// throws MissingManifestResourceException.
        /// </summary>
        static readonly ResourceManager s_manager = new ResourceManager("Autodesk.Factory.Utils.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Null means the current UI culture; a string missing for a culture falls back to the
        /// neutral resources.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof makes the property name the resource key, so renaming a property changes its key,
        /// and a key not in the table gives null.
        /// </summary>
        public static string Inventor_AddIn_Not_Found_Message => s_manager.GetString(nameof(Inventor_AddIn_Not_Found_Message), Culture);

        public static string Inventor_Not_Found_Message => s_manager.GetString(nameof(Inventor_Not_Found_Message), Culture);

        public static string Navisworks_Not_Found_Message => s_manager.GetString(nameof(Navisworks_Not_Found_Message), Culture);

        public static string ReCap_Not_Found_Message => s_manager.GetString(nameof(ReCap_Not_Found_Message), Culture);

        public static string Units_Degree_Short => s_manager.GetString(nameof(Units_Degree_Short), Culture);

        public static string ReCap_RealView_failed_caption => s_manager.GetString(nameof(ReCap_RealView_failed_caption), Culture);
    }
}
