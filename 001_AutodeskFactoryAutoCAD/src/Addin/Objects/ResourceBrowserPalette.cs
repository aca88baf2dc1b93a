/*
 * Hosts the Resources, Products and Processes browsers as three tabs of one palette set, each a
 * FactoryBrowserView in an ElementHost, keyed by its tab. A tab's enum name is also its view model
 * id. The static constructor installs a factory that parses the id back to pick the view model
 * type, and a refresh pulls each tab's view model from the active FactoryDocument. Core events
 * drive the rest: a selected node runs NodeSelected inside a transaction, and the
 * MFADomainSyncComplete message forces a refresh.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Wpf.Browser;
using Autodesk.Factory.Core.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Palette set hosting the resource, product and process browsers
    /// </summary>
    internal class ResourceBrowserPalette : FactoryPaletteSet
    {
        /// <summary>
        /// Enumeration of tabs in this palette
        /// </summary>
        public enum ResourceBrowserTab
        {
            /// <summary>
            /// The order matters. ActivateTab casts the value to the palette index, which matches
            /// the order the controls are added: Resources first, then Products, then Processes.
            /// The names also serve as view model ids.
            /// </summary>
            Resources,
            Products,
            Processes,
        }

        static ResourceBrowserPalette()
        {
            // A static constructor runs before the first instance is built, so FactoryDocument has
            // this factory before any browser view needs a view model.
            FactoryDocument.BrowserViewModelFactory = new BrowserViewModelFactory();
        }

        /// <summary>
        /// The view model id for the given browser tab.
        /// </summary>
        public static string GetViewModelId(ResourceBrowserTab browserTab)
        {
            // For example, Products gives the id "Products", which BrowserViewModelFactory.Create
            // parses back to the same member.
            return browserTab.ToString();
        }

        public ResourceBrowserPalette()
            : base(PaletteContainer.WhichPalette.ResourceBrowser, "FactoryBrowser")
        {
            // A non-empty id makes CreatePalette use the PaletteSet constructor that stores size
            // and location.
            PaletteSetId = new Guid("47EDD46A-C414-4DCC-A13E-8893748022FD");
            FactoryCore.ResourceBrowserEvents.NodeSelected += BrowserEvents_OnSelectNode;
            FactoryCore.Messenger.Register("MFADomainSyncComplete", ForceRefreshBrowser);
        }

        /// <summary>
        /// Builds the palette without displaying it if it is not yet built, then refetches every
        /// tab's view model with forceRefresh set.
        /// </summary>
        private void ForceRefreshBrowser()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (!IsInitialized)
                CreatePalette(doc);

            DoRefresh(doc, true);
        }

        private void BrowserEvents_OnSelectNode(object sender, BrowserEventArgs e)
        {
            var selectedNode = e.BrowserNodeViewModel as FactoryNodeViewModel;
            if (selectedNode == null)
            {
                return;
            }

            // NodeSelected runs inside a transaction on the node's own document database. If it
            // throws, the transaction is disposed without Commit and AutoCAD aborts it.
            using (var trans = selectedNode.FactoryDocument.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                selectedNode.NodeSelected();
                trans.Commit();
            }
        }

        /// <summary>
        /// CreatePaletteControl fills this with one view per tab, so lookups find nothing for a tab
        /// before the palette is created.
        /// </summary>
        private readonly IDictionary<ResourceBrowserTab, FactoryBrowserView> m_factoryBrowserCtrls = new Dictionary<ResourceBrowserTab, FactoryBrowserView>();

        protected override string DisplayName
        {
            get { return Resources.FactoryBrowser; }
        }

        private Control CreatePaletteControl(ResourceBrowserTab browserTab)
        {
            var factoryBrowser = new FactoryBrowserView(GetViewModelId(browserTab));
            m_factoryBrowserCtrls[browserTab] = factoryBrowser;
            return WinFormsUtils.CreateElementHost(factoryBrowser);
        }

        protected override Control CreateDefaultPaletteControl()
        {
            return CreatePaletteControl(ResourceBrowserTab.Resources);
        }

        protected override void OnCreatePalette()
        {
            // Renames the default palette to the resource tab title so OnPaletteActivated can
            // match it by name.
            Palette.Name = Resources.ResourceBrowserTab;

            // Added after the default control, these become indices 1 and 2, which matches the
            // enum values.
            PaletteSet.Add(Resources.ProductBrowserTab, CreatePaletteControl(ResourceBrowserTab.Products));
            PaletteSet.Add(Resources.ProcessBrowserTab, CreatePaletteControl(ResourceBrowserTab.Processes));

            var doc = Application.DocumentManager.MdiActiveDocument;
            // Calls OnRefresh directly because IsInitialized is still false here, and Refresh
            // would go back through Show.
            OnRefresh(doc);

            CurrentActiveTab = ResourceBrowserTab.Resources;
        }

        protected override void OnPaletteActivated(PaletteActivatedEventArgs e)
        {
            FactoryCore.Messenger.NotifyColleagues("FactoryPaletteActivated", null, e);

            // CurrentActiveTab still names the tab being left, so its selection and the document's
            // selections are cleared before the new tab is recorded.
            FactoryBrowserView currentView;
            if (m_factoryBrowserCtrls.TryGetValue(CurrentActiveTab, out currentView))
            {
                var currentViewModel = currentView.ViewModel;
                if (currentViewModel != null)
                {
                    currentViewModel.ClearSelectedNodes();

                    // Clear the current selection set so old and new selections don't get combined
                    var doc = FactoryDocument.Find(Application.DocumentManager.MdiActiveDocument);
                    if (doc != null)  // doc could be null if you create a document using new document creation dialog
                    {
                        doc.ClearSelections();
                    }


                }
            }

            // Matched by palette name; a name that matches none of the three leaves
            // CurrentActiveTab unchanged.
            if (e.Activated.Name == Resources.ResourceBrowserTab)
            {
                CurrentActiveTab = ResourceBrowserTab.Resources;
            }
            else if (e.Activated.Name == Resources.ProductBrowserTab)
            {
                CurrentActiveTab = ResourceBrowserTab.Products;
            }
            else if (e.Activated.Name == Resources.ProcessBrowserTab)
            {
                CurrentActiveTab = ResourceBrowserTab.Processes;
            }
        }

        /// <summary>
        /// The current active tab, persisted into this object's state.
        /// </summary>
        public ResourceBrowserTab CurrentActiveTab { get; private set; }

        /// <summary>
        /// A browser view model factory, specific to AutoCAD documents.
        /// </summary>
        private sealed class BrowserViewModelFactory : IBrowserViewModelFactory<Document>
        {
            public BrowserViewModel Create(Document context, string id)
            {
                if (context == null) throw new ArgumentNullException("context");
                if (string.IsNullOrEmpty(id)) throw new ArgumentNullException("id");

                // An id that is not a member name makes Enum.Parse throw ArgumentException. A
                // numeric id such as "7" parses to an undefined value and reaches the default
                // branch.
                var parsed = (ResourceBrowserTab)Enum.Parse(typeof(ResourceBrowserTab), id);

                switch (parsed)
                {
                    case ResourceBrowserTab.Resources:
                        return new ResourceBrowserViewModel(context);
                    case ResourceBrowserTab.Products:
                        return new ProductBrowserViewModel(context);
                    case ResourceBrowserTab.Processes:
                        return new ProcessBrowserViewModel(context);
                    default:
                        throw new ArgumentOutOfRangeException("id");
                }
            }
        }

        private void RefreshBrowserTab(ResourceBrowserTab browserTab, Document doc, bool forceRefresh = false)
        {
            FactoryBrowserView factoryBrowser;
            if (m_factoryBrowserCtrls.TryGetValue(browserTab, out factoryBrowser))
            {
                // There are three cases. No document clears the view. A document without a
                // FactoryDocument gets a new view model straight from the factory. Otherwise the
                // FactoryDocument supplies the view model, under a document lock, with
                // forceRefresh passed through.
                if (doc == null)
                {
                    factoryBrowser.ViewModel = null;
                    return;
                }

                var factoryDoc = FactoryDocument.Find(doc);
                if (factoryDoc == null)
                {
                    factoryBrowser.ViewModel = FactoryDocument.BrowserViewModelFactory.Create(doc, factoryBrowser.ViewModelId);
                    return;
                }

                using (factoryDoc.NativeDocument.LockDocument("FACT_RefreshBrowserTab"))
                {
                    factoryBrowser.ViewModel = factoryDoc.GetBrowserViewModel(factoryBrowser.ViewModelId, forceRefresh);
                }
            }
        }

        protected override void OnRefresh(Document doc)
        {
            DoRefresh(doc);
        }

        private void DoRefresh(Document document, bool forceRefresh = false)
        {
            // Walks every tab in enum order; RefreshBrowserTab skips any tab that has no view yet.
            foreach (ResourceBrowserTab value in Enum.GetValues(typeof(ResourceBrowserTab)))
            {
                RefreshBrowserTab(value, document, forceRefresh);
            }
        }

        public void ActivateTab(ResourceBrowserTab whichTab, bool forceShow = false)
        {
            if (PaletteSet == null & !forceShow)
            {
                return;
            }

            if (PaletteSet == null)
            {
                // Creating the palette on demand also activates the active document's
                // FactoryDocument when it has one.
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Show(doc);
                FactoryDocument fDoc = FactoryDocument.Find(doc);
                // Find returns null for a document with no factory document.
                if (fDoc != null)
                    fDoc.Activate();
            }
            else if (!PaletteSet.Visible & forceShow)
            {
                // Only a forced call reopens a hidden set. Otherwise the tab is still activated
                // below while the set stays hidden.
                PaletteSet.Visible = true;
            }

            PaletteSet.Activate((int)whichTab);
            CurrentActiveTab = whichTab;
        }

        public void RemoveAllNodes()
        {
            foreach (var browserView in m_factoryBrowserCtrls.Values)
            {
                // Views without a view model are skipped, and the views themselves stay in place.
                if (browserView != null && browserView.ViewModel != null)
                    browserView.ViewModel.ClearRootNodes();
            }
        }
    }
}
