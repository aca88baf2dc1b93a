/*
 * Holds one shared gateway to Inventor's factory automation object, reached through a single
 * InventorAutomation helper. Each public method fetches the automation object again and does
 * nothing more if it is null. Otherwise it calls a member on that object through late binding
 * (OpenLayout, InventorToDwg or EditInvAsset), so a missing member only fails at run time.
 */
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Interop;
using AA = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    public sealed class ApplicationContainer
    {
        public static ApplicationContainer Instance { get { return s_instance; } }
        private static readonly ApplicationContainer s_instance =
                                            new ApplicationContainer();
        /// <summary>
        /// Set again by every lookup, so it never acts as a cache between calls.
        /// </summary>
        private object m_factoryAutomationObject;

        private readonly InventorAutomation m_InventorAutomation =
                                           new InventorAutomation();

        private ApplicationContainer()
        {
        }

        /// <summary>
        /// Queries the helper on each call; on failure the message is shown under the product
        /// caption and whatever the failed lookup left in the field is returned, so callers test
        /// for null.
        /// </summary>
        private object GetFactoryAutomationObject()
        {
            var message = string.Empty;
            if (!m_InventorAutomation.TryGetFactoryAutomation(
                                      out m_factoryAutomationObject, out message))
            {
                ErrorReporter.ReportError(AA.ProductNameCaption, message);
            }
            return m_factoryAutomationObject;
        }

        public void OpenLayout(string layoutPath)
        {
            dynamic factoryAutomation = GetFactoryAutomationObject();
            if (factoryAutomation != null)
            {
                // Inventor's main window is raised before the call so the user sees the layout
                // being opened.
                HwndFunctions.BringHwndtoForeground(m_InventorAutomation.MainWindowHWND);
                factoryAutomation.OpenLayout(layoutPath);
            }
        }

        public string InventorToDwg(string layoutPath)
        {
            dynamic factoryAutomation = GetFactoryAutomationObject();
            if (factoryAutomation != null)
            {
                string dwgpath = factoryAutomation.InventorToDwg(layoutPath);
                return dwgpath;
            }
            // Null tells the caller no automation object was available.
            return null;
        }

        public void TrytoEditAssetInInventor(string assetFolder)
        {
            dynamic factoryAutomation = GetFactoryAutomationObject();
            if (factoryAutomation != null)
            {
                HwndFunctions.BringHwndtoForeground(m_InventorAutomation.MainWindowHWND);
                factoryAutomation.EditInvAsset(assetFolder);
            }
        }

    }
}
