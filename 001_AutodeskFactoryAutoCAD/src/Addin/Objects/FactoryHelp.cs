using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Utils.Misc;
using System;
using System.Globalization;
using System.Net.NetworkInformation;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public static class FactoryHelp
    {
        private static readonly string OnlineHelpURL = "https://docs.example/view/FDU/2020/";

        private static CultureInfo _currentLang = null;
        /// <summary>
        /// The culture is built once from the host product's LCID and cached for the life of the
        /// process.
        /// </summary>
        private static CultureInfo CurrentLanguage { get => _currentLang ?? (_currentLang = new CultureInfo(SystemObjects.DynamicLinker.ProductLcid)); }

        /// <summary>
        /// Determines whether an active internet connection is available.
        /// </summary>
        /// <returns>True if some internet connection is available</returns>
        private static bool IsInternetAvailaible()
        {
            // A cheap first check; if no interface is up there is no point walking the adapter
            // list.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                // no Internet available
                return false;
            }
            
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Loopback, tunnel and virtual adapters are skipped because they can report Up
                // without any real outside connection.
                if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                    ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
                    ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
                    !ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                {
                    // One qualifying adapter is enough; this shows a physical link, not that the
                    // internet is reachable.
                    return true;
                }
            }

            // "connection might be up, but no Internet"
            return false;
        }

        /// <summary>
        /// Gets the online help Uri.
        /// </summary>
        /// <value>The help file Uri of the product.</value>
        public static Uri HelpFileUri
        {
            get
            {
                // English is the fallback when no locale definition matches the product culture.
                string lang_code = "ENU";
                LocaleDefinition definition = LocaleDefinitionManager.GetLocaleDefinitionFromLanguageKey(CurrentLanguage.Name);
                if (definition != null)
                    lang_code = definition.LanguageCodeTL;

                // The trailing slash is needed so topic queries attach to the language folder, for
                // example ".../2020/ENU/".
                return new Uri(OnlineHelpURL + lang_code + "/");
            }
        }

        /// <summary>
        /// Gets full path of online help file.
        /// </summary>
        /// <param name="contextID">The context ID of topics.</param>
        /// <param name="contentOnly_NoFrame">Specifies whether only display content without any other frames.</param>
        /// <returns>Full URL path.</returns>
        public static string GetHelpPath(string contextID, bool contentOnly_NoFrame)
        {
            // The context id is inserted as given, without escaping.
            string context = string.Format("contextId={0}", contextID);
            if (contentOnly_NoFrame)
                context += "&nof";
            // For example "X1" with content only gives "<help uri>?contextId=X1&nof".
            return string.Format("{0}?{1}", HelpFileUri, context);
        }

        /// <summary>
        /// Update the Factory HelpSource bound to different Ribbon buttons and AutoCAD commands.
        /// </summary>
        internal static void UpdateFactoryHelpSource()
        {
            HelpSourceHelper.UpdateHelpUrls();
        }

        /// <summary>
        /// Show help documentation.
        /// </summary>
        internal static void ShowHelp(string helpTopic = null)
        {
            // The help topic is passed separately; a null topic opens the language root page.
            Application.InvokeHelp(HelpFileUri.ToString(), helpTopic);
        }

        /// <summary>
        /// Show release notes.
        /// </summary>
        internal static void ShowWhatsNew()
        {
            ShowHelp("HID_FACTORY_WHATSNEW");
        }
    }
}
