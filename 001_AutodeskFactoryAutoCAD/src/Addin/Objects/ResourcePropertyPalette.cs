/*
 * A palette set with two tabs: an asset-instance property tab, which is the default control, and a
 * material-flow tab for the resource, operation or product selected in the browser. It subscribes
 * to static selection events from the browser node view models and from the asset instance
 * selection, and each handler ends in a refresh that builds a new view model for a tab or clears
 * it. Before a replacement view model is attached, the outgoing one is cleaned up or unhooked.
 * Expanded and collapsed states of categories are remembered by name across refreshes, and layer
 * changes on a modified block reference are pushed into the instance view model.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.AutoCAD.Runtime;

using Autodesk.Factory.Core.Wpf.Utils;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Factory.Core.Wpf.Controls;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System.Linq;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.AutoCAD.Addin.Properties;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal class ResourcePropertyPalette : FactoryPaletteSet
    {
        public enum FactoryPropertyBrowserTab
        {
            MFAProperty,
            FactoryAssetInstanceProperty,
            ProcessProperty
        }

        #region Constructor

        public ResourcePropertyPalette()
            : base(PaletteContainer.WhichPalette.ResourceProperties, "Properties")
        {
            PaletteSetId = new System.Guid("FFF8F55D-0075-49D3-8774-60A44DF48482");

            // This is a static event, so expand and collapse changes raised by any category view
            // model are recorded in m_categoryToExpanded.
            ExpandablePropertyControlCategoryViewModel.OnExpandedEvent += new System.EventHandler<PropertyControlCategoryExpandedArgs>(ExpandablePropertyControlCategoryViewModel_OnExpandedEvent);
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Refreshes the button pictures only when the instance control and its view model both
        /// exist; otherwise it does nothing.
        /// </summary>
        public void GetViewModelButtonImage()
        {
            if (m_assetIntancePropertyControl != null && m_assetIntancePropertyControl.ViewModel != null)
            {
                m_assetIntancePropertyControl.ViewModel.UpdateButtonPictures();
            }
        }

        #endregion

        #region Overridden Methods
        protected override string DisplayName
        {
            get { return Resources.FactoryResourcePropertyPaletteName; }
        }

        /// <summary>
        /// Create the default control. Currently, we show the AssetInstanceProperty palette
        /// </summary>
        protected override Control CreateDefaultPaletteControl()
        {
            // Building the instance control also subscribes to the asset instance selection
            // events, so the default tab follows selection only after this has run.
            return CreateAssetInstancePropertyPaletteControl();
        }

        /// <summary>
        /// Both controls must exist before RefreshByActiveDocument runs, because the view model
        /// setters return early while their control is null. The refresh fills both tabs from the
        /// current selection straight away.
        /// </summary>
        protected override void OnCreatePalette()
        {
            this.Palette.Name = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.FactoryPropertyPalette_FactoryAssetPropertyTab;
            PaletteSet.Add(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.FactoryPropertyPalette_MaterialFlowObjectTab, this.CreateMFAPropertyPaletteControl());
            RefreshByActiveDocument();
        }

        /// <summary>
        /// Creates both controls lazily on the first call, whichever tab is asked for. Each call
        /// then wraps an existing control with CreateElementHost. Any tab other than the two
        /// handled ones, such as ProcessProperty, gets the material-flow control.
        /// </summary>
        private Control CreatePaletteControl(FactoryPropertyBrowserTab browserTab)
        {
            if (m_propertyControl == null)
            {
                m_propertyControl = new StationPropertyControl();
            }

            if (m_assetIntancePropertyControl == null)
            {
                m_assetIntancePropertyControl = new AssetInstancePropertyControl();
            }

            switch (browserTab)
            {
                case FactoryPropertyBrowserTab.MFAProperty:
                    return m_propertyControl.CreateElementHost();
                case FactoryPropertyBrowserTab.FactoryAssetInstanceProperty:
                    return m_assetIntancePropertyControl.CreateElementHost();
                default:
                    return m_propertyControl.CreateElementHost();
            }
        }

        /// <summary>
        /// Subscribes the material-flow tab to four static events: node selected, node unselected,
        /// selected node changed and browser selection cleared.
        /// </summary>
        private Control CreateMFAPropertyPaletteControl()
        {
            var control = CreatePaletteControl(FactoryPropertyBrowserTab.MFAProperty);
            FactoryNodeViewModel.FactoryObjectSelected += FactoryNodeViewModel_FactoryObjectSelected;
            FactoryNodeViewModel.FactoryObjectUnselected += FactoryNodeViewModel_FactoryObjectUnselected;
            FactoryNodeViewModel.SelectedNodeChanged += FactoryNodeViewModel_SelectedNodeChanged;
            ResourceBrowserViewModel.FactoryObjectsClear += ResourceBrowserViewModel_SelectedNodesClear;
            return control;
        }

        private Control CreateAssetInstancePropertyPaletteControl()
        {
            var control = CreatePaletteControl(FactoryPropertyBrowserTab.FactoryAssetInstanceProperty);
            AssetInstanceSelection.SelectedAssetInstanceChanged += AssetInstanceSelection_SelectedAssetInstanceChanged;
            AssetInstanceSelection.SelectedAssetInstanceClear += AssetInstanceSelection_SelectedAssetInstanceClear;
            return control;
        }

        /// <summary>
        /// Passing null makes the setter install an empty view model.
        /// </summary>
        private void AssetInstanceSelection_SelectedAssetInstanceClear(object sender, System.EventArgs e)
        {
            this.DoRefreshForInstancePropertyPalette(null);
        }

        private void AssetInstanceSelection_SelectedAssetInstanceChanged(object sender, SelectedAssetInstanceChangedEventArgs e)
        {
            this.DoRefreshForInstancePropertyPalette(e.AssetInstances);
        }

        /// <summary>
        /// Refreshes both tabs for the sender's document, which is not necessarily the active
        /// document.
        /// </summary>
        private void FactoryNodeViewModel_SelectedNodeChanged(object sender, FactoryNodeSelectedEventArgs e)
        {
            var fnvm = (FactoryNodeViewModel)sender;
            Refresh(fnvm.FactoryDocument.NativeDocument);
        }

        /// <summary>
        /// First clears the asset instance selection in the active factory document, with the
        /// argument false, and then refreshes both tabs from the active document.
        /// </summary>
        private void ResourceBrowserViewModel_SelectedNodesClear(object sender, System.EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                var factoryDocument = FactoryDocument.Find(doc);
                if (factoryDocument != null)
                {
                    factoryDocument.AssetInstanceSelection.ClearSelection(false);
                }
            }

            RefreshByActiveDocument();
        }

        private void FactoryNodeViewModel_FactoryObjectSelected(object sender, FactoryNodeSelectedEventArgs e)
        {
            var fnvm = (FactoryNodeViewModel)sender;
            Refresh(fnvm.FactoryDocument.NativeDocument);
        }

        private void FactoryNodeViewModel_FactoryObjectUnselected(object sender, FactoryNodeSelectedEventArgs e)
        {
            var fnvm = (FactoryNodeViewModel)sender;
            Refresh(fnvm.FactoryDocument.NativeDocument);
        }

        private void ResourceNodeViewModel_ResourceSelected(object sender, ResourceSelectedEventArgs e)
        {
            var node = (ResourceNodeViewModel)sender;
            Refresh(node.FactoryDocument.NativeDocument);
        }

        /// <summary>
        /// Ends event listening on the outgoing view model and unhooks its PropertyChanged handler
        /// before the new one is hooked up. This way only the view model on display drives
        /// KeepFocus. Passing null leaves the control empty.
        /// </summary>
        private void SetMFAPropertyPaletteViewModel(PropertyDataViewModel viwModel)
        {
            if (m_propertyControl == null)
            {
                return;
            }

            if (m_propertyControl.ViewModel != null)
            {
                m_propertyControl.ViewModel.EndListenEvents();
                m_propertyControl.ViewModel.PropertyChanged -= PropertyData_PropertyChanged;
            }

            if (viwModel != null)
            {
                viwModel.StartListenEvents();
                viwModel.PropertyChanged += PropertyData_PropertyChanged;
            }

            m_propertyControl.ViewModel = viwModel;
        }

        /// <summary>
        /// Calls CleanUp on the outgoing view model. A null argument is replaced with a new empty
        /// view model, so once the control exists it never holds null.
        /// </summary>
        private void SetAssetIntancePropertyPaletteViewModel(InstancePropertyPaletteViewModel viewModel)
        {
            if (m_assetIntancePropertyControl == null)
            {
                return;
            }

            if (m_assetIntancePropertyControl.ViewModel != null)
            {
                m_assetIntancePropertyControl.ViewModel.CleanUp();
            }
            m_assetIntancePropertyControl.ViewModel = (viewModel == null) ? new InstancePropertyPaletteViewModel(Host.HostApplicationUtility.DisplayInCADSupported) : viewModel;
        }
        /// <summary>
        /// Refreshes the material-flow tab first and the asset instance tab second, both from the
        /// same document.
        /// </summary>
        protected override void OnRefresh(Document document)
        {
            RefreshMFAPropertyPalette(document);
            this.RefreshAssetInstancePropertyPalette(document);
        }

        private void RefreshByActiveDocument()
        {
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            OnRefresh(document);
        }

        /// <summary>
        /// A null document, or one with no factory document, clears the material-flow tab.
        /// </summary>
        private void RefreshMFAPropertyPalette(Document document)
        {
            if (document == null)
            {
                SetMFAPropertyPaletteViewModel(null);
                return;
            }

            var factoryDocument = FactoryDocument.Find(document);
            if (factoryDocument == null)
            {
                SetMFAPropertyPaletteViewModel(null);
                return;
            }

            DoRefreshForMFAPropertyPalette(factoryDocument);
        }

        /// <summary>
        /// Uses the selection's last selected instances, so reopening or switching documents shows
        /// that document's current instances.
        /// </summary>
        private void RefreshAssetInstancePropertyPalette(Document document)
        {
            if (document == null)
            {
                SetAssetIntancePropertyPaletteViewModel(null);
                return;
            }

            var factoryDocument = FactoryDocument.Find(document);
            if (factoryDocument == null)
            {
                SetAssetIntancePropertyPaletteViewModel(null);
                return;
            }

            this.DoRefreshForInstancePropertyPalette(factoryDocument.AssetInstanceSelection.LastSelectedAssetInstances);
        }

        /// <summary>
        /// Picks a view model from the type of the first selected node and the active browser tab.
        /// The node and any parent must not be erased, and the tab must match the type: Resources
        /// for a resource, Processes for an operation, Products for a product. The whole selection
        /// goes to the view model, although only the first node's type is checked. For example, an
        /// operation selected while the Resources tab is active falls through, and the tab is
        /// cleared.
        /// </summary>
        private void DoRefreshForMFAPropertyPalette(FactoryDocument factoryDocument)
        {
            var factoryPaletteSet = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            // The cast to FactoryObject happens lazily, when selectedNodes is enumerated by
            // FirstOrDefault and again by the view model.
            var selectedNodes = factoryDocument.GetBrowserViewModelSelectedNodes(factoryPaletteSet.CurrentActiveTab).Select((i) => (FactoryObject)i.DataObject);
            var firstNode = selectedNodes.FirstOrDefault();
            // The edit context's document is set before a view model is chosen, so it changes even
            // when the tab ends up cleared.
            FactoryApplication.CurrentEditContext.FactoryDocument = factoryDocument;
            PropertyDataViewModel viewModel = null;

            var node = firstNode as ResourceInstance;
            if (node != null && !node.ObjectId.IsErased)
            {
                if (node.ParentInstance == null || !node.ParentInstance.ObjectId.IsErased)
                {
                    if (factoryPaletteSet.CurrentActiveTab == ResourceBrowserPalette.ResourceBrowserTab.Resources)
                    {
                        viewModel = new ResourcePropertyDataViewModel(selectedNodes, factoryDocument);
                        SetMFAPropertyPaletteViewModel(viewModel);
                        return;
                    }
                }
            }


            var opNode = firstNode as OperationInstance;
            if (opNode != null && !opNode.ObjectId.IsErased)
            {
                if (opNode.ParentOperationInstance == null || !opNode.ParentOperationInstance.ObjectId.IsErased)
                {
                    if (factoryPaletteSet.CurrentActiveTab == ResourceBrowserPalette.ResourceBrowserTab.Processes)
                    {
                        viewModel = new OperationPropertyDataViewModel(selectedNodes, factoryDocument);
                        SetMFAPropertyPaletteViewModel(viewModel);
                        return;
                    }
                }
            }

            // Unlike the resource and operation branches, this branch does not return early; the
            // result reaches the setter after the block.
            var productNode = firstNode as ProductInstance;
            if (productNode != null)
            {
                if (!productNode.ObjectId.IsErased)
                {
                    if ((productNode.ParentInstance == null || !productNode.ParentInstance.ObjectId.IsErased))
                    {
                        if (factoryPaletteSet.CurrentActiveTab == ResourceBrowserPalette.ResourceBrowserTab.Products)
                        {
                            viewModel = new ProductPropertyDataViewModel(selectedNodes, factoryDocument);
                        }
                    }
                }
            }

            SetMFAPropertyPaletteViewModel(viewModel);
        }

        /// <summary>
        /// A null or empty selection leaves viewModel null, which the setter turns into an empty
        /// palette. Each instance is migrated to the current schema and then loaded. If the
        /// selection mixes recipes, the palette is cleared at once, so mixed selections show
        /// nothing.
        /// </summary>
        private void DoRefreshForInstancePropertyPalette(IList<Autodesk.AutoCAD.DatabaseServices.ObjectId> selectedAssetInstances)
        {
            InstancePropertyPaletteViewModel viewModel = null;
            if (selectedAssetInstances != null && selectedAssetInstances.Any())
            {
                // The lock is taken on the active document for the whole migrate-and-load loop.
                using (Autodesk.Factory.AutoCAD.Runtime.DocumentExtensions.LockDocument(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, "FACT_DoRefreshForInstancePropertyPalette()"))
                {
                    List<FactoryAssetInstanceModel> itemDataModelList = new List<FactoryAssetInstanceModel>();
                    foreach (var selectedAssetInstance in selectedAssetInstances)
                    {
                        // udpate asset instance version and schema info if needed
                        Autodesk.Factory.DwgUtils.AssetInstanceDataMigrator.EnsureAssetInstanceSchemaIsUpToDate(selectedAssetInstance);

                        FactoryAssetInstanceModel itemDataModel = Host.FactoryDataModelHandler.GetAssetInstanceModel(selectedAssetInstance);
                        itemDataModelList.Add(itemDataModel);
                        // Each new model is compared with all those already added. Since the
                        // earlier ones already match each other, this keeps one AssetID across the
                        // list. For example, with three instances where the third differs, the
                        // third is still migrated before the palette is cleared.
                        if (itemDataModelList.Any((n) => (n.Recipe.AssetID != itemDataModel.Recipe.AssetID)))
                        {
                            this.SetAssetIntancePropertyPaletteViewModel(null);
                            return;
                        }
                    }

                    viewModel = new InstancePropertyPaletteViewModel(itemDataModelList, Host.HostApplicationUtility.DisplayInCADSupported);

                    // Set expand and collapse for each category in the same way as the last time
                    foreach (var categoryViewModel in viewModel.PropertyCategories)
                    {
                        var categoryName = categoryViewModel.CategoryName;
                        if (this.m_categoryToExpanded.Keys.Contains(categoryName))
                        {
                            categoryViewModel.IsExpanded = this.m_categoryToExpanded[categoryName];
                        }
                    }
                }
            }
            SetAssetIntancePropertyPaletteViewModel(viewModel);
        }

        /// <summary>
        /// Inserts the category's state on first sight and overwrites it afterwards, so the map
        /// always holds the last state seen for each name.
        /// </summary>
        void ExpandablePropertyControlCategoryViewModel_OnExpandedEvent(object sender, PropertyControlCategoryExpandedArgs e)
        {
            string categoryName = e.CategoryName;
            if (!this.m_categoryToExpanded.Keys.Contains(categoryName))
            {
                this.m_categoryToExpanded.Add(categoryName, e.IsExpanded);
            }
            else
            {
                this.m_categoryToExpanded[categoryName] = e.IsExpanded;
            }
        }

        /// <summary>
        /// Reacts only to the "Editing" property, so the palette set keeps focus exactly while the
        /// view model reports that editing is in progress.
        /// </summary>
        private void PropertyData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = sender as PropertyDataViewModel;
            if (viewModel != null)
            {
                if (e.PropertyName == "Editing")
                {
                    PaletteSet.KeepFocus = viewModel.Editing;
                }
            }
        }
        #endregion Overridden Methods

        #region Custom
        /// <summary>
        /// Acts only on block references and only when the instance view model exists. If the layer
        /// matches the current one under an invariant-culture, case-sensitive compare, nothing
        /// changes. Otherwise the new layer is written to the view model and the instance layer
        /// model, and the Layer property's UserChanged flag is cleared.
        /// </summary>
        public void OnNativeObjectModified(object obj)
        {
            if (m_assetIntancePropertyControl == null || m_assetIntancePropertyControl.ViewModel == null)
            {
                return;
            }

            var assetInst = obj as Autodesk.AutoCAD.DatabaseServices.BlockReference;
            if (assetInst == null)
                return;
            string newLayer = assetInst.Layer;
            if (string.Compare(m_assetIntancePropertyControl.ViewModel.LayerName, newLayer, System.StringComparison.InvariantCulture) == 0)
                return;
            m_assetIntancePropertyControl.ViewModel.LayerName = newLayer;
            m_assetIntancePropertyControl.ViewModel.SetInstancesLayerModelOfPropertyPalette(newLayer);
            ExpandablePropertyControlPropertyViewModel vm = m_assetIntancePropertyControl.ViewModel.GetPropertyViewModel(Autodesk.Factory.Core.Properties.Resource.Layer, Autodesk.Factory.Core.Properties.Resource.Layer);
            if (vm != null)
            {
                vm.UserChanged = false;
            }
        }

        #endregion Custom

        #region Data Mmebers
        /// <summary>
        /// Null until CreatePaletteControl first runs; the setters and OnNativeObjectModified check
        /// for this.
        /// </summary>
        private StationPropertyControl m_propertyControl;
        private AssetInstancePropertyControl m_assetIntancePropertyControl;
        //A dictionary to save all the categories of the asset recipe property tab and a bool flag to determine if a category is extended or not. 
        //This is used so that when the user move on to another asset instance and if that instance has the same categories, it will keep the same extended/collapsed setting.
        private Dictionary<string, bool> m_categoryToExpanded = new Dictionary<string, bool>();
        #endregion Data Members
    }
}
