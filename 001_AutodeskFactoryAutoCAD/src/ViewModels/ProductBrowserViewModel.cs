/*
 * Keeps the product browser tree for one AutoCAD document in step with the product model. The tree
 * is built from the model's root products through LoadTree, with each root node loading its own
 * descendants. After Advise subscribes to the models container, product create, copy and delete
 * events add or remove single nodes instead of rebuilding the whole tree. Rename events are
 * checked so that a product's display name is unique among its siblings. UnAdvise removes the same
 * two handlers, and the shared renaming flag stops the rename handler from re-entering itself
 * while it writes a new name.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Core.Objects;
using Autodesk.Factory.Core.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class ProductBrowserViewModel : FactoryDocumentBrowserViewModel
    {
        /// <summary>
        /// Set only while ModelsContainer_FactoryObjectRenamed writes a display name, so that a
        /// rename event raised by that write returns at once.
        /// </summary>
        private bool renaming;

        public ProductBrowserViewModel(Document acadDoc) : base(acadDoc)
        {
            BrowserContextMenuVisibility = true;
            // Fills the tree right away, so a new browser shows the current products without
            // waiting for a model event.
            RefreshTree();
        }

        #region gui event handler

        protected override void AddContextMenuItems(ContextMenuItemCollection items)
        {
            base.AddContextMenuItems(items);
            items.Add(Resource.IDS_FACTORY_CONTEXTMENU_CREATE, new RelayCommand(Add));
        }

        private void Add()
        {
            // The product is defined by an AutoCAD command run through the document, not created
            // here.
            NativeDocument.SendCommandToExecute("_FACT_DefineProduct");
        }

        #endregion

        #region model event handler

        private void ModelsContainer_ChangesCommitted(object sender, EventArgs e)
        {
            RefreshTree();
        }

        private void ModelsContainer_ProductContainerModified(  object sender, 
                                                                ObjectContainerModifiedEventArgs<ProductInstance> e)
        {
            // Every change code, including Update, is recorded for undo before the tree is
            // touched.
            RecordChangeForUndo(e.ChangeCode);
            switch (e.ChangeCode)
            {
                case ModifyCode.Create:
                case ModifyCode.CreateCopy:
                    // Only a fresh Create opens the new node for name editing. A CreateCopy is
                    // added and selected but not put into edit mode.
                    bool isNameEditMode = (e.ChangeCode == ModifyCode.Create);
                    var pi = e.ObjectModified;
                    ProductNodeViewModel vm = null;
                    if (pi.ParentInstance == null)
                    {
                        vm = new ProductNodeViewModel(e.ObjectModified, null, FactoryDocument)
                        {
                            NameEditMode = isNameEditMode,
                            NameEditable = true,
                            Name = e.ObjectModified.DisplayName
                        };
                        AddRootNode(vm);
                    }
                    else
                    {
                        ProductNodeViewModel parentVM = null;
                        // Searches each root depth-first for the node whose data is the new
                        // instance's parent. The first root that holds it wins.
                        foreach (var node in RootNodes)
                        {
                            if (node.DataObject.Equals(pi.ParentInstance))
                            {
                                parentVM = node as ProductNodeViewModel;
                                break;
                            }
                            parentVM = GetParentNode(pi, node);
                            if (parentVM != null)
                                break;
                        }

                        // If no node for the parent is in the tree, the event is dropped and
                        // nothing is selected or refreshed.
                        if (parentVM == null)
                            return;
                        vm = parentVM.AddChild(pi);
                    }
                    SelectNode(e.ObjectModified, isNameEditMode);
                    FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(FactoryDocument, RefreshOptions.Browser);
                    break;
                case ModifyCode.Delete:
                    ProductNodeViewModel nodeVM = null;
                    if (e.ObjectModified.ParentInstance == null)
                    {
                        // The node is looked up before DeleteRootNode removes it, so that its
                        // factory events can still be unhooked below.
                        nodeVM = GetNodeByTag(RootNodes, e.ObjectModified) as ProductNodeViewModel;
                        DeleteRootNode(e.ObjectModified);
                    }
                    else
                    {
                        ProductNodeViewModel vm0 = null;
                        foreach (var vm1 in RootNodes)
                        {
                            vm0 = GetParentNode(e.ObjectModified, vm1);
                            if (vm0 != null) 
                                break;
                        }
                        // If no root contains the parent node, there is nothing in the tree to
                        // remove.
                        if (vm0 != null)
                            nodeVM = GetNodeByTag(vm0.Children, e.ObjectModified) as ProductNodeViewModel;
                        if (nodeVM != null)
                        {
                            // Deselects the node before removing it, so the browser's selection
                            // does not keep a node that is no longer in the tree.
                            nodeVM.IsSelected = false;
                            vm0.RemoveChild(nodeVM);
                        }
                    }

                    // Unhooks the removed node in both the root and child cases. If no node was
                    // found, nothing is unhooked.
                    if (nodeVM != null)
                        nodeVM.UnHookFactoryEvent();
                    break;
                case ModifyCode.Update:
                    break;
            }
        }

        /// <summary>
        /// There's two work you need to do when ProductInstance rename:
        /// 1. Update it's display name to make the name is unique in the collection it existing.
        /// 2. Update the tree view display.
        /// </summary>
        private void ModelsContainer_FactoryObjectRenamed(object sender, ObjectModifiedEventArgs<FactoryObject> e)
        {
            if (renaming)
                return;

            // Renames of factory objects that are not product instances are ignored.
            if (!(e.ObjectModified is ProductInstance productInstance)) return;

            var document = (ModelsContainer)sender;
            // Names must be unique only within the owning collection: the model's product roots
            // for a top-level product, or the parent's children otherwise.
            var ownerCollection = (productInstance.ParentInstance == null) ? document.ProductRoots : productInstance.ParentInstance.Children;
            // Returns early when HasPropertyValue finds no match for this instance's current
            // display name. Otherwise a replacement name is produced by GetUniqueName.
            var id = productInstance.ObjectId;
            // if the name is unique do nothing
            if (!ownerCollection.HasPropertyValue(id, (ObjectId<Autodesk.Factory.AutoCAD.Models.Product> id1) => { return id1.Use(pi => { return pi.DisplayName; }) == productInstance.DisplayName; }))
                return;
            // Get a unique name
            var displayName = ownerCollection.GetUniqueName(id, id1 => { return id1.Use(pi => { return pi.DisplayName; }); });

            // get the browser node by DataObject
            var node = AllContainingChildren.Where(child => child.DataObject == productInstance);
            // get the single browser node
            var nodeVM = node.SingleOrDefault();

            // The flag is cleared in finally, so an exception while renaming cannot leave later
            // rename events ignored.
            renaming = true;
            try
            {
                // update display name
                productInstance.DisplayName = displayName;
                // update tree view node name
                if (nodeVM != null)
                    nodeVM.Name = productInstance.DisplayName;
            }
            finally
            {
                renaming = false;
            }
        }

        #endregion

        /// <summary>
        /// Depth-first search from vm for the node whose data object equals op's parent. vm itself
        /// is tested first, then each child and its subtree in order. It returns null when no node
        /// matches, or when the match is not a ProductNodeViewModel.
        /// </summary>
        private ProductNodeViewModel GetParentNode(ProductInstance op, BrowserNodeViewModel vm)
        {
            if (vm.DataObject.Equals(op.ParentInstance))
                return vm as ProductNodeViewModel;
            foreach (var node in vm.Children)
            {
                if (node.DataObject.Equals(op.ParentInstance))
                    return node as ProductNodeViewModel;
                var parentVM = GetParentNode(op, node);
                if (parentVM != null)
                    return parentVM;
            }
            return null;
        }

        private void LoadTree_()
        {
            // In development check document is not null.
            if (FactoryDocument == null)
                return;

            // The transaction is open for the whole load, so every product read by the node
            // constructors and LoadChildren happens inside it.
            using (NativeDocument.Database.TransactionManager.StartTransaction())
            {
                var resourceService = FactoryDocument.ResourceService;
                var modelContainer = resourceService.FactoryModel.ModelsContainer;
                foreach (var id in modelContainer.ProductRoots)
                {
                    // A ProductInstance wraps each root product id for the node to bind to.
                    var pi = new ProductInstance(modelContainer, id);

                    var vm = new ProductNodeViewModel(pi, null, FactoryDocument)
                    {
                        NameEditable = true,
                        Name = pi.DisplayName
                    };
                    // Loads the whole subtree before the root is added to the tree. Root nodes
                    // built here are editable but not opened in edit mode.
                    vm.LoadChildren();
                    AddRootNode(vm);
                }
            }
        }

        protected override void LoadTree()
        {
            LoadTree_();
        }

        protected override void Advise()
        {
            base.Advise();
            // Both handlers go on the same models container and must be removed in UnAdvise, or
            // the container keeps this view model alive and calls it after it closes.
            if (FactoryDocument != null)
            {
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ProductInstanceContainerModified += ModelsContainer_ProductContainerModified;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.FactoryObjectRenamed += ModelsContainer_FactoryObjectRenamed;
            }
        }
        protected override void UnAdvise()
        {
            base.UnAdvise();
            if (FactoryDocument != null)
            {
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ProductInstanceContainerModified -= ModelsContainer_ProductContainerModified;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.FactoryObjectRenamed -= ModelsContainer_FactoryObjectRenamed;
            }
        }

        protected override void OnDeleteKeyPressed()
        {
            // The Delete key acts only while the Products tab of the resource browser palette is
            // active.
            if (Addin.PaletteContainer.GetPaletteSet<Addin.Objects.ResourceBrowserPalette>().CurrentActiveTab !=
                Addin.Objects.ResourceBrowserPalette.ResourceBrowserTab.Products)
                return;

            // Only the first selected node handles the key, and only when it is a
            // FactoryNodeViewModel.
            if (!(SelectedNodes.FirstOrDefault() is FactoryNodeViewModel vm))
                return;

            vm.OnDeleteKeyPressed();
        }
    }
}
