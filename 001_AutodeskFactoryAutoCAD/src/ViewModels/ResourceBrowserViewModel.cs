/*
 * Builds and maintains the resource browser tree for one AutoCAD document. The constructor clears
 * the root nodes and loads one editable node for each child of the model's root resource instance,
 * and each node loads its own descendants. Advise subscribes to models-container events and to the
 * document's drawing-area selection events, and UnAdvise detaches the same handlers while the
 * document is locked. Container Add events record an undo change and append a root node, Delete
 * events unhook and remove the node, and connection changes rebuild the whole tree. Drawing-area
 * selection changes are copied into the tree's selection only while the Resources tab is active,
 * and clearing that selection raises the static FactoryObjectsClear event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Properties;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// View Model for the ResourceBrowserPalette's TreeView
    /// </summary>
    internal sealed class ResourceBrowserViewModel : FactoryDocumentBrowserViewModel
    {
        public ResourceBrowserViewModel(Autodesk.AutoCAD.ApplicationServices.Document acadDoc) : base(acadDoc)
        {
            // The context menu is switched on and old root nodes are cleared before loading, so
            // the tree starts with only the resources the model holds now.
            BrowserContextMenuVisibility = true;
            ClearRootNodes();
            LoadTree_();
        }
        protected override void AddContextMenuItems(ContextMenuItemCollection items)
        {
            // Base items come first and the create item is appended after them; its command calls
            // Add, which sends the create-station command to this document.
            base.AddContextMenuItems(items);

            items.Add(Resource.IDS_FACTORY_CONTEXTMENU_CREATE,
               new RelayCommand(new Action(Add)),
               helpInformation: StringResources.ResourceBrowser_CreateStationTooltip);
        }

        private void Add()
        {
            // The flags make AutoCAD activate this document and its window, so the command runs in
            // the drawing the browser belongs to.
            NativeDocument.SendCommandToExecute("_FACT_CreateStation", SendCommandOptions.ActivateDocument | SendCommandOptions.ActivateDocumentWindow);
        }


        #region Callback

        private void ModelsContainer_ResourceConnectionModified(
            object sender, ConnectionModifiedEventArgs<ResourceInstance> e)
        {
            // Records the undo change with the event's change code, then rebuilds the whole tree
            // instead of updating only the affected nodes.
            RecordChangeForUndo(e.ChangeCode);
            RefreshTree();
        }

        /// <summary>
        /// Advise attaches this handler and UnAdvise detaches it, but a modified resource instance
        /// changes nothing in the tree here.
        /// </summary>
        private void ModelsContainer_ResourceInstanceModified(object sender, ObjectModifiedEventArgs<ResourceInstance> e)
        {
        }

        protected override void AddRootResource(ResourceInstance resourceInstance)
        {
            // A root node has no parent node. Unlike nodes built in LoadTree_, this node does not
            // call LoadChildren here.
            var node = new ResourceNodeViewModel(resourceInstance, null, FactoryDocument)
            {
                NameEditable = true
            };

            AddRootNode(node);
            // Selects the new node and raises the selection-change event, so listeners see the
            // added resource as the current selection.
            SelectNode(resourceInstance, raiseSelectChangeEvent: true);

            // A browser-only refresh is requested only while the Resources tab is showing; on any
            // other tab the node is just added.
            if (PaletteContainer
                .GetPaletteSet<ResourceBrowserPalette>().CurrentActiveTab == ResourceBrowserPalette.ResourceBrowserTab.Resources)
            {
                // Need to refresh the tree after adding an node
                FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(
                    FactoryDocument, Runtime.Objects.RefreshOptions.BrowserOnly);
            }
        }

        /// <summary>
        /// Private overload of the base AddRootNode(node). It records the undo change for the added
        /// object before building its node.
        /// </summary>
        private void AddRootNode(ModifyCode changeCode, ResourceInstance resourceInstance)
        {
            RecordChangeForUndo(changeCode, (FactoryObject)resourceInstance);
            AddRootResource(resourceInstance);
        }

        private void ModelsContainer_ResourceInstanceContainerModified(object sender, ObjectContainerModifiedEventArgs<ResourceInstance> e)
        {
            // Only Add and Delete are handled; any other change code falls through both checks and
            // does nothing.
            if (e.ChangeCode == ModifyCode.Add)
            {
                AddRootNode(e.ChangeCode, e.ObjectModified);
            }
            if (e.ChangeCode == ModifyCode.Delete)
            {
                RecordChangeForUndo(e.ChangeCode);
                // The node is found by its tag. It is null when the instance has no node in the
                // tree, and then only the delete and selection clearing below run.
                var node = GetNodeByTag(RootNodes, e.ObjectModified) as ResourceNodeViewModel;
                if (node != null)
                {
                    // Unhooks the node's event handlers before the node is removed, so the dropped
                    // node no longer reacts to factory events.
                    node.UnHookFactoryEvent();
                }
                DeleteRootNode(e.ObjectModified);
                // Clears the document's stored Resources-tab selection as well, so no selected
                // node still points at the deleted instance.
                FactoryDocument.ClearBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Resources);
            }
        }

        #endregion


        private void LoadTree_()
        {
            // Without a factory document the tree stays empty.
            if (FactoryDocument == null)
            {
                return;
            }

            // The model is read inside a transaction on the document's database, which lasts only
            // for this read.
            using (NativeDocument.Database.TransactionManager.StartTransaction())
            {
                // The root instance gets no node of its own; its children become the tree's root
                // nodes. A null root leaves the tree empty.
                var rootInstance = FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance;

                if (rootInstance != null)
                {
                    foreach (var child in rootInstance.ChildInstances)
                    {
                        var node = new ResourceNodeViewModel(child, null, FactoryDocument)
                        {
                            NameEditable = true
                        };
                        // Builds the whole subtree before the node is added, so each root node
                        // arrives complete.
                        node.LoadChildren();

                        AddRootNode(node);
                    }
                }
            }
        }

        #region CallbackForTreeView
        protected override void LoadTree()
        {
            // Lets the base class reload through the same routine that the constructor calls
            // directly.
            LoadTree_();
        }
        #endregion

        #region Event

        protected override void Advise()
        {
            // The base subscriptions are attached first. The container handlers are attached only
            // when a factory document exists, and the selection helper does its own null check.
            base.Advise();

            if (FactoryDocument != null)
            {
                var container = FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
                container.ResourceInstanceContainerModified += ModelsContainer_ResourceInstanceContainerModified;
                container.ResourceInstanceModified += ModelsContainer_ResourceInstanceModified;
                container.ResourceConnectionModified += ModelsContainer_ResourceConnectionModified;
            }

            AdviseDrawingAreaResourceSelectionEvent();
        }

        protected override void UnAdvise()
        {
            base.UnAdvise();

            if (FactoryDocument != null)
            {
                // The container handlers are detached under a document lock named "UnAdvise", and
                // the three handlers match the ones Advise attached.
                using (NativeDocument.LockDocument("UnAdvise"))
                {
                    var container = FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
                    container.ResourceInstanceContainerModified -= ModelsContainer_ResourceInstanceContainerModified;
                    container.ResourceInstanceModified -= ModelsContainer_ResourceInstanceModified;
                    container.ResourceConnectionModified -= ModelsContainer_ResourceConnectionModified;
                }
            }

            UnAdviseDrawingAreaResourceSelectionEvent();
        }

        protected override void OnDeleteKeyPressed()
        {
            // Does not take effect when selecting nodes with browser inactive.
            if (PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().CurrentActiveTab
                != ResourceBrowserPalette.ResourceBrowserTab.Resources)
            {
                return;
            }

            var node = SelectedNodes.FirstOrDefault() as FactoryNodeViewModel;
            if (node != null)
            {
                node.OnDeleteKeyPressed();
            }
        }

        #endregion

        #region Drawing Area Selection Event

        private void AdviseDrawingAreaResourceSelectionEvent()
        {
            if (FactoryDocument == null)
            {
                return;
            }

            // The SelectedResourceChanged and SelectedResourcesClear handlers attached here are
            // the same ones UnAdviseDrawingAreaResourceSelectionEvent detaches.
            FactoryDocument.Selection.SelectedResourceChanged += Callback_DrawingAreaSelectedResourceChanged;
            FactoryDocument.Selection.SelectedResourcesClear += Callback_DrawingAreaSelectedResourcesClear;
        }

        private void UnAdviseDrawingAreaResourceSelectionEvent()
        {
            if (FactoryDocument == null)
            {
                return;
            }

            FactoryDocument.Selection.SelectedResourceChanged -= Callback_DrawingAreaSelectedResourceChanged;
            FactoryDocument.Selection.SelectedResourcesClear -= Callback_DrawingAreaSelectedResourcesClear;
        }

        private void Callback_DrawingAreaSelectedResourceChanged(object sender, SelectedResourceChangedEventArgs e)
        {
            // Drawing-area selection is ignored while another tab is showing, when the event
            // carries no instance, or when no node in the tree matches it.
            if (!IsResourcePaletteActive())
            {
                return;
            }

            // Find the respective node
            ResourceInstance resInstance = e.ResourceInstance;

            if (resInstance == null)
            {
                return;
            }

            ResourceNodeViewModel node = FindBrowserNode(RootNodes, resInstance);
            if (node == null)
            {
                return;
            }

            if (e.IsSelected)
            {
                // The node joins the tree selection with raiseSelectChangeEvent false, and the
                // selection is then reported through the static
                // FactoryNodeViewModel.OnFactoryObjectSelected helper.
                AddSelectedNode(node, raiseSelectChangeEvent: false);
                FactoryNodeViewModel.OnFactoryObjectSelected(node, resInstance);
            }
            else
            {
                // Deselection mirrors the branch above: the node leaves the tree selection and the
                // static unselect helper is called.
                RemoveSelectedNode(node);
                FactoryNodeViewModel.OnFactoryObjectUnselected(node, resInstance);
            }
        }

        private void Callback_DrawingAreaSelectedResourcesClear(object sender, EventArgs e)
        {
            if (!IsResourcePaletteActive())
            {
                return;
            }

            // Clears the tree selection and then raises the static clear event with this view
            // model as sender.
            ClearSelectedNodes();
            OnFactoryObjectsClear(this);
        }

        private ResourceNodeViewModel FindBrowserNode(IEnumerable<BrowserNodeViewModel> browserNodes, ResourceInstance resInstance)
        {
            // Searches depth-first through the sibling list and returns the first match found.
            foreach (var browserNode in browserNodes)
            {
                var match = FindBrowserNode(browserNode, resInstance);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }
        private ResourceNodeViewModel FindBrowserNode(BrowserNodeViewModel rootBrowserNode, ResourceInstance resInstance)
        {
            // A node that is not a ResourceNodeViewModel returns null without its children being
            // searched.
            if (rootBrowserNode == null || resInstance == null)
            {
                return null;
            }

            var otherNode = rootBrowserNode as ResourceNodeViewModel;
            if (otherNode == null)
            {
                return null;
            }

            // Nodes match on instance Id, not on reference, so a different ResourceInstance object
            // with the same Id still finds the node. Example: for A holding B holding C, a search
            // for C checks A, then B, then C.
            if (otherNode.ResourceInstance.Id.Equals(resInstance.Id))
            {
                return otherNode;
            }

            return FindBrowserNode(rootBrowserNode.Children, resInstance);
        }
        #endregion

        /// <summary>
        /// The event is static, so subscribers hear clear events from the browser of every
        /// document.
        /// </summary>
        public static event EventHandler FactoryObjectsClear;
        private static void OnFactoryObjectsClear(object sender)
        {
            if (FactoryObjectsClear != null)
            {
                // Subscribers receive null event args, so the sender is the only data they get.
                FactoryObjectsClear(sender, null);
            }
        }

        private bool IsResourcePaletteActive()
        {
            // True only when the palette set's current tab is Resources.
            if (PaletteContainer
                 .GetPaletteSet<ResourceBrowserPalette>().CurrentActiveTab == ResourceBrowserPalette.ResourceBrowserTab.Resources)
            {
                return true;
            }
            return false;
        }
    }
}
