/*
 * Holds one product instance in the product browser tree, with its child nodes, context menu
 * commands and delete rules. A node for a root product gets its subtree from LoadChildren, while
 * the browser view model uses AddChild and RemoveChild to add or remove single nodes. Create,
 * edit, delete and part path actions don't change the model here. They first put the target
 * product into the shared edit context or command state, then send an AutoCAD command that reads
 * it. The icon depends on whether the node has children, so any change to Children raises a change
 * notice for ImageSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AcApDb = Autodesk.AutoCAD.DatabaseServices;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Objects;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class ProductNodeViewModel : FactoryNodeViewModel
    {
        public ProductNodeViewModel(ProductInstance product, BrowserNodeViewModel parent, Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument doc) : base(product, parent, doc)
        {
            // The product is checked for null only after the base constructor has already received
            // it.
            if (product == null)
                throw new ArgumentNullException("product");

            Children.CollectionChanged += Children_CollectionChanged;
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The icon switches between the product and part images as children come and go, so
            // the binding must read ImageSource again.
            OnPropertyChanged(nameof(ImageSource));
        }

        public ProductInstance ProductInstance
        {
            get { return DataObject as ProductInstance; }
        }

        protected override void AddContextMenuItems(ContextMenuItemCollection items)
        {
            base.AddContextMenuItems(items);
            items.Add(Resources.CreatePartPath, new RelayCommand(CreatePartPath, CanCreatePartPath));
            items.Add(Resources.BrowserProperties, new RelayCommand(ShowProperty));
        }

        public override void LoadChildren()
        {
            // Recurses through ChildInstances. A child's own subtree is loaded only when its
            // Children collection is not empty, and it is added after that subtree is built.
            foreach (ProductInstance childProduct in ((ProductInstance)DataObject).ChildInstances)
            {
                ProductNodeViewModel vm = new ProductNodeViewModel(childProduct, this, FactoryDocument) { Name = childProduct.DisplayName };
                // Build the child
                if (childProduct.Children.Any())
                    vm.LoadChildren();
                Children.Add(vm);
            }
        }

        public ProductNodeViewModel AddChild(ProductInstance product)
        {
            // Adds just one node. The new product's descendants are not loaded here.
            var vm = new ProductNodeViewModel(product, this, FactoryDocument) { Name = product.DisplayName };
            Children.Add(vm);
            return vm;
        }

        public void RemoveChild(ProductNodeViewModel childVM)
        {
            // Removing a node that is not a child of this one does nothing.
            if (!Children.Contains(childVM))
                return;
            Children.Remove(childVM);
        }

        public override System.Windows.Media.ImageSource ImageSource 
        {
            get
            {
                // Builds a new BitmapImage on every read: the product image when the node has
                // children, the part image for a leaf.
                var image = new System.Windows.Media.Imaging.BitmapImage(Children.Any() ? BuiltInImages.ProductUri : BuiltInImages.PartUri);
                return image;
            }
        }

        protected override bool EnableCopyContextMenuCommand()
        {
            return false;
        }

        protected override bool EnableEditContextMenuCommand()
        {
            return false;
        }

        protected override void Add()
        {
            // The edit context is filled before the command is sent, because the define-product
            // command runs later and picks up the parent product from this context.
            ICurrentEditContext context = (ICurrentEditContext)FactoryApplication.CurrentEditContext;
            context.FactoryDocument = FactoryDocument;
            context.EditObject = new SelectedProductData() { ParentProduct = ProductInstance };
            FactoryDocument.SendCommandToExecute("_FACT_DefineProduct");
        }

        protected override void Edit()
        {
            // parent product data might be null!
            ProductInstance parentProductData = null;
            // A root node has no Parent, so the command receives a null ParentProduct for a
            // top-level product.
            if (Parent != null)
                parentProductData = Parent.DataObject as ProductInstance;
            ICurrentEditContext context = (ICurrentEditContext)FactoryApplication.CurrentEditContext;
            context.FactoryDocument = FactoryDocument;
            context.EditObject = new SelectedProductData() { EditProduct = ProductInstance, ParentProduct = parentProductData };
            FactoryDocument.SendCommandToExecute("_FACT_DefineProduct");
        }

        protected override FactoryDocumentBrowserViewModel FactoryDocumentBrowserViewModel
        {
            get { return FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Products) as FactoryDocumentBrowserViewModel; }
        }

        public override void NodeSelected()
        {
            base.NodeSelected();
            ApplicationServices.Document document = FactoryDocument.NativeDocument;
            // Passing an empty id array clears AutoCAD's implied selection, so no drawing entities
            // stay selected while a product node is selected.
            var ids = new AcApDb.ObjectId[0];
            document.Editor.SetImpliedSelection(ids);
            document.Editor.UpdateScreen();

            OnFactoryObjectSelected(this, this.ProductInstance);
        }

        protected override void Delete()
        {
            FactoryDocument.SendCommandToExecute("_FACT_DeleteProduct");
        }

        protected override bool CanDelete()
        {
            if (FactoryDocument.IsDisposed)
                return true;
            // Only the last selected node checks the whole selection. Every other selected node
            // reports that it can be deleted.
            if (this != FactoryDocumentBrowserViewModel.LastSelectedItem)
                return true;
            var selected = FactoryDocumentBrowserViewModel.SelectedNodes;
            var masterData = FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances;
            foreach (var node in selected)
            {
                // A product referenced by a part path in the root operation instances blocks
                // deletion of the whole selection. A node whose data is not a ProductInstance is
                // passed as null.
                if (DeleteProductPartCommand.IsProductReferencedByPartPath(node.DataObject as ProductInstance, masterData))
                    return false;
            }
            return true;
        }

        protected override string DeleteToolTip()
        {
            return Resources.ProductDeleteFailedDetail;
        }

        private void CreatePartPath()
        {
            // The product is passed through a static member of CreatePartPathCommand, so it must
            // be set before the routing command is sent.
            CreatePartPathCommand.Part = ProductInstance;
            FactoryDocument.SendCommandToExecute("_FACT_CreateRouting");
        }

        private bool CanCreatePartPath()
        {
            if (FactoryDocument.IsDisposed)
                return true;
            // A part path needs at least one station and at least one product in the document.
            return FactoryDocument.HasStations() && FactoryDocument.HasProducts();
        }
    }
}
