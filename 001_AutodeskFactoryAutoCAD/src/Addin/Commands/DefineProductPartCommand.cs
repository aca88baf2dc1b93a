/*
 * Starts defining or editing a product: the command switches the resource browser to its Products
 * tab and then runs a DefineProductPartRequest on the current edit object. The shared
 * FactoryApplication.CurrentEditContext carries the target document and the object being edited
 * into the request. OnExecute sets that state before the request and resets it afterwards, so
 * nothing leaks into the next command.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Objects;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using System.ComponentModel.Design;
using System.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Command that creates or edits a product
    /// </summary>
    internal sealed class DefineProductPartCommand : FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_DefineProduct";

        /// <summary>
        /// Registered in the FACT group as a modal command. The entry point only delegates to the
        /// base Execute, which is expected to consult OnCanExecute and then call OnExecute with a
        /// FactoryDocument.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING,  CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        protected override bool OnCanExecute()
        {
            // Enabled only when the ribbon view model reports model space and no in-place
            // reference edit.
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        public DefineProductPartCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            //Activate the products tab
            var productBrowserPalette = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            if (productBrowserPalette.CurrentActiveTab != ResourceBrowserPalette.ResourceBrowserTab.Products)
                productBrowserPalette.ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Products, true);

            var currentEditContext = FactoryApplication.CurrentEditContext;
            currentEditContext.FactoryDocument = factoryDoc;
            try
            {
                // The cast yields null when nothing is being edited or the edit object is not a
                // SelectedProductData. In that case the request gets null together with the
                // default product name from resources.
                var productData = currentEditContext.EditObject as SelectedProductData;
                new DefineProductPartRequest(productData, Resources.DefaultProductName).Execute(factoryDoc);
            }
            finally
            {
                // Cleared in finally so that neither the document nor the edit object stays in the
                // shared context after the request, even if the request throws.
                currentEditContext.FactoryDocument = null;
                currentEditContext.EditObject = null;
            }
        }

    }
}
