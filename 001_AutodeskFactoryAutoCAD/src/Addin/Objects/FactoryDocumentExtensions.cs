/*
 * Extension helpers that turn a browser tab into its view model id through
 * ResourceBrowserPalette.GetViewModelId, then read or clear that tab's view model on a
 * FactoryDocument.
 */
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Browser;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    static class FactoryDocumentExtensions
    {
        /// <summary>
        /// Retrieves the Browser view model for the given browser tab on this document.
        /// </summary>
        /// <param name="factoryDoc">The FactoryDocument.</param>
        /// <param name="browserTab">The browser tab.</param>
        /// <returns>The view model.</returns>
        public static BrowserViewModel GetBrowserViewModel(this Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument factoryDoc, ResourceBrowserPalette.ResourceBrowserTab browserTab)
        {
            var id = ResourceBrowserPalette.GetViewModelId(browserTab);
            // The second argument is the flag that RefreshBrowserTab fills from its forceRefresh
            // parameter, so passing false asks for the document's view model without forcing a
            // refresh.
            return factoryDoc.GetBrowserViewModel(id, false);
        }

        public static ICollection<BrowserNodeViewModel> GetBrowserViewModelSelectedNodes(this Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument factoryDoc, ResourceBrowserPalette.ResourceBrowserTab browserTab)
        {
            // Returns SelectedNodes exactly as the view model exposes it, with no copy made.
            return GetBrowserViewModel(factoryDoc, browserTab).SelectedNodes;
        }

        public static ICollection<BrowserNodeViewModel> GetBrowserViewModelSelectedNodesCopy(this Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument factoryDoc, ResourceBrowserPalette.ResourceBrowserTab browserTab)
        {
            // ToArray takes a snapshot, so a later change to the selection, such as
            // ClearBrowserViewModelSelectedNodes, leaves this result as it was. Because the result
            // is an array, Add or Remove on it throws NotSupportedException.
            return GetBrowserViewModelSelectedNodes(factoryDoc, browserTab).ToArray();
        }

        public static void ClearBrowserViewModelSelectedNodes(this Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument factoryDoc, ResourceBrowserPalette.ResourceBrowserTab browserTab)
        {
            GetBrowserViewModel(factoryDoc, browserTab).ClearSelectedNodes();
        }
    }
}
