/*
 * Adds a context menu extension to the host's polylines that is built again each time the menu
 * pops up. When the implied selection holds only polylines with route intelligence, it shows a
 * factory group with one item that sends the chain conversion command to the active document.
 * Attach makes the extension once and registers it, and Detach unregisters that same instance.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// The add-in's entries in the context menu of polylines: when every selected polyline is an asset chain (a
    /// polyline with a chain route), the factory menu offers to convert the chains to assets.
    /// </summary>
    internal sealed class AssetChainContextMenu
    {
        private static readonly RXClass PolylineClass = RXObject.GetClass(typeof(Polyline));
        /// <summary>
        /// Kept static so that Attach reuses one extension and Detach removes the instance that was
        /// registered.
        /// </summary>
        private static ContextMenuExtension _assetChainContextMenu;

        internal static void Attach()
        {
            if (_assetChainContextMenu == null)
            {
                _assetChainContextMenu = new ContextMenuExtension();
                _assetChainContextMenu.Popup += (sender, e) =>
                {
                    // The items are cleared first because the same extension serves every popup;
                    // without this, factory groups would pile up.
                    _assetChainContextMenu.MenuItems.Clear();

                    PromptSelectionResult selection = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied();
                    if (selection.Status != PromptStatus.OK)
                        return;

                    ObjectId[] objIds = selection.Value.GetObjectIds();
                    // The class is compared exactly, so any object that is not a Polyline, or any
                    // polyline without a route, hides the menu for the whole selection.
                    if (objIds.Length == 0 || objIds.Any(id => id.ObjectClass != PolylineClass || !id.HasRouteIntelligence()))
                        return;

                    MenuItem parentMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.FactoryGroup_Context_Menu_Title);
                    MenuItem convertMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.ContextMenu_ConvertAssetChain, Resources.ConvertAssetChain_Icon);
                    convertMenu.Click += (send, ev) =>
                    {
                        Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                        activeDoc.SendCommandToExecute(@"_FACT_ConvertChain", SendCommandOptions.Silent);
                    };
                    parentMenu.MenuItems.Add(convertMenu);
                    _assetChainContextMenu.MenuItems.Add(parentMenu);
                };
            }
            Application.AddObjectContextMenuExtension(PolylineClass, _assetChainContextMenu);
        }

        internal static void Detach()
        {
            Application.RemoveObjectContextMenuExtension(PolylineClass, _assetChainContextMenu);
        }
    }
}
