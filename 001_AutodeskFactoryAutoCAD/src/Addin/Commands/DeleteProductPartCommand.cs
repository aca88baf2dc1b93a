/*
 * Deletes the products selected on the Products tab of the resource browser. First, selected nodes
 * are reduced to product instances none of whose ancestors is also selected. Then, in one
 * transaction, each product is checked with IsProductReferencedByPartPath and removed either from
 * the models container's root products or from its parent. If a product or any of its descendants
 * is the input part of a root operation, an error is reported and the method returns without
 * committing; the browser selection is then not cleared and no refresh is requested. After a
 * commit, the selection is cleared and the document is asked to refresh its products.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Linq;
using System.Collections.Generic;
using dso=Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class DeleteProductPartCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_DeleteProduct";

        public DeleteProductPartCommand()
        {
            this.CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        protected override bool OnCanExecute()
        {
            if ( FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            //Activate the products tab
            var productBrowserPalette = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            if (productBrowserPalette.CurrentActiveTab != ResourceBrowserPalette.ResourceBrowserTab.Products)
                productBrowserPalette.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Products, true);

            var resourceService = factoryDoc.ResourceService;
            var selectedProductNodes = factoryDoc.GetBrowserViewModelSelectedNodesCopy(ResourceBrowserPalette.ResourceBrowserTab.Products);

            // With nothing selected the command stops after switching tabs, without opening a
            // transaction.
            if (selectedProductNodes.Count == 0)
                return;

            var remainingNodes = new List<BrowserNodeViewModel>();
            foreach (var node in selectedProductNodes)
            {
                var product = node.DataObject as dso.ProductInstance;
                // The private IsParentInDeletionSet here walks every ancestor, so a grandchild is
                // dropped even when only its grandparent was selected.
                if (product != null && IsParentInDeletionSet(product, selectedProductNodes) == false)
                {
                    remainingNodes.Add(node);
                }
            }

            using (var transaction = factoryDoc.NativeDatabase.TransactionManager.StartTransaction())
            {
                var modelsContainer = resourceService.FactoryModel.ModelsContainer;
                foreach (var node in remainingNodes)
                {
                    var product = (dso.ProductInstance)node.DataObject;
                    // The ObjectId overload is used, comparing against the OperationRoots ids of
                    // the models container.
                    if (IsProductReferencedByPartPath(product.ObjectId, modelsContainer.OperationRoots))
                    {
                        ErrorReporter.ReportError(Resources.ProductDeleteFailedTitle, Resources.ProductDeleteFailedDetail);
                        // Returning inside the using block disposes the transaction without
                        // Commit, and the nodes after this one are not examined.
                        return;
                    }

                    var parentProduct = product.ParentInstance;
                    if (parentProduct == null)
                    {
                        // A product without a parent is a root entry of the models container.
                        modelsContainer.RemoveRootProductInstance(product);
                    }
                    else
                    {
                        parentProduct.RemoveChild(product);
                    }
                }

                transaction.Commit();
            }

            factoryDoc.ClearBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Products);
            // The refresh is limited to products through RefreshOptions.Products.
            FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(factoryDoc, RefreshOptions.Products);
        }

        /// <summary>
        /// Searches the product and then its descendants depth-first, returning true as soon as a
        /// root operation's InputPart.Part equals one of them. A null product or an empty root list
        /// gives false. Operations below the roots are not compared.
        /// </summary>
        public static bool IsProductReferencedByPartPath(dso.ProductInstance productToCheck, IEnumerable<dso.OperationInstance> rootOperations)
        {
            if (productToCheck == null)
            {
                return false;
            }
            if (rootOperations.IsEmpty())
            {
                return false;
            }

            foreach (var operation in rootOperations)
            {
                if (operation.InputPart.Part.Equals(productToCheck))
                {
                    return true;
                }
            }

            foreach (var child in productToCheck.ChildInstances)
            {
                var found = IsProductReferencedByPartPath(child, rootOperations);
                if (found)
                {
                    return found;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches the same way over database ids, reading each root's InputProduct part id and
        /// the product's child ids through Use. A null id or no roots gives false. Example: roots
        /// using parts A and B, checking product X with child B: X matches neither, and the
        /// recursion on B returns true.
        /// </summary>
        public static bool IsProductReferencedByPartPath(ObjectId<Product> productToCheck, IEnumerable<ObjectId<Operation>> operationRoots)
        {
            if (productToCheck.IsNull)
            {
                return false;
            }
            if (operationRoots.IsEmpty())
            {
                return false;
            }
            foreach (var operationRoot in operationRoots)
            {
                var partId = operationRoot.Use(o => o.InputProduct).Part;
                if (partId.Equals(productToCheck))
                {
                    return true;
                }
            }
            foreach (var child in productToCheck.Use(p => p.Children))
            {
                var found = IsProductReferencedByPartPath(child, operationRoots);
                if (found)
                {
                    return found;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks upward from the product's parent and returns true when the parent or any further
        /// ancestor is the data object of a selected node. A root product gives false. Each
        /// selected node's data object is cast directly to ProductInstance.
        /// </summary>
        private static bool IsParentInDeletionSet(dso.ProductInstance productToCheck, IEnumerable<BrowserNodeViewModel> selectedNodes)
        {
            var parent = productToCheck.ParentInstance;
            if (parent == null)
            {
                return false;
            }

            foreach (var node in selectedNodes)
            {
                if (((dso.ProductInstance)node.DataObject).Equals(parent))
                {
                    return true;
                }
            }

            return IsParentInDeletionSet(parent, selectedNodes);
        }
    }
}
