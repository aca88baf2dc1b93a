using System;
using System.Windows.Forms;
using acapp = Autodesk.AutoCAD.ApplicationServices.Application;
using acsys = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ACOMP = Autodesk.AutoCAD.DatabaseServices;
using ACW = Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Browser.Views;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using FCE = Autodesk.Factory.Core.Events;
using WPF = System.Windows;
using System.Windows.Input;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.Misc;
using ACA = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.Wpf.Utils.Base;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Palette object for AssetBrowserControl. Used for creating both Category and Asset Browser.
    /// </summary>
    class AssetBrowserPalette : FactoryPaletteSet
    {
        /// <summary>
        /// Stays null until CreateDefaultPaletteControl runs; DataSourceBeforeUpdate dereferences
        /// it.
        /// </summary>
        private AssetBrowserViewModel browserViewModel = null;
        /// <summary>
        /// Non-null only between a DataSourceBeforeUpdate and the DataSourceUpdated that follows
        /// it.
        /// </summary>
        private BrowserStateRestore browserStateRestore = null;
        public AssetBrowserPalette() : base(PaletteContainer.WhichPalette.AssetBrowser, "AssetBrowser")
        {
            // This GUID value will be used by AutoCAD to maintain palette size and location.
            // ***** DO NOT CHANGE THIS GUID VALUE *****
            PaletteSetId = new Guid("967EE617-C0A9-4997-AEBD-4642714B529A");   // AssetBrowser  
        }

        protected override string DisplayName
        {
            get
            {
                return Resources.AssetBrowser_Name;
            }
        }

        protected override ACW.DockSides InitialDockState
        {
            get
            {
                return ACW.DockSides.Right;
            }
        }

        protected override Control CreateDefaultPaletteControl()
        {
            // Set before the view model is built, so the browser sees the app type from the start.
            ActiveVariants.CurrentAppType = "AutoCAD";

            browserViewModel = new AssetBrowserViewModel(FactoryCore.AssetDataService);
            var view = new AssetBrowserView();
            view.DataContext = browserViewModel;
            // These subscriptions happen once per control creation and are never removed here;
            // creating the control again would attach them a second time.
            FactoryCore.AssetBrowserEvents.DoubleClicked += new EventHandler<FCE.BrowserEventArgs>(this.BrowserEvents_OnDoubleClick);
            FactoryCore.AssetBrowserEvents.DragStarted += new EventHandler<FCE.BrowserEventArgs>(this.BrowserEvents_OnStartDrag);
            FactoryCore.AssetBrowserEvents.OnKeyDown += new EventHandler<FCE.BrowserKeyEventArgs>(this.BrowserEvents_OnKeyDown);
            FactoryCore.Messenger.Register<string>("FactoryAssetEdit", this.EditAsset);
            FactoryCore.Messenger.Register("DataSourceBeforeUpdate", this.DataSourceBeforeUpdate);
            FactoryCore.Messenger.Register<AssetInfoViewModel>("DataSourceUpdated", this.DataSourceUpdated);
            return view.CreateElementHost();
        }

        protected override void OnCreatePalette()
        {
            // KeepFocus keeps keyboard focus in the palette, so the Enter key handled in
            // BrowserEvents_OnKeyDown reaches the browser.
            PaletteSet.KeepFocus = true;
        }

        private void EditAsset(string assetFolder)
        {
            AssetEditUtil.EditAsset(assetFolder, true);
        }

        private void DataSourceBeforeUpdate()
        {
            // The tree state is captured before the data source changes, so it can be restored
            // when DataSourceUpdated runs.
            browserStateRestore = new BrowserStateRestore(browserViewModel.AssetBrowserContext.AssetBrowserViewModel.TreeViewModel);
        }

        private void DataSourceUpdated(AssetInfoViewModel assetInfoVM)
        {
            // Assumes DataSourceBeforeUpdate came first; without it this field is null and this
            // call throws.
            browserStateRestore.Dispose();
            browserStateRestore = null;
            if (null != assetInfoVM)
            {
                // Reselects the updated asset's parent category; the cast requires that Parent is
                // a CategoryViewModel.
                browserViewModel.AssetBrowserContext.CurrentCategoryViewModel = (CategoryViewModel)assetInfoVM.Parent;
            }
        }

        /// <summary>
        /// Method to handle DoubleClicked event and create family instance if passing condition validation
        /// </summary>
        /// <param name="sender">The source asset browser</param>
        /// <param name="e">Event parameter</param>
        private void BrowserEvents_OnDoubleClick(object sender, FCE.BrowserEventArgs e)
        {
            if (ValidateConditionForAssetInstance(sender, e))
            {
                // Placement runs as a queued command and reads the asset from the document value
                // FACT_AssetContext, set during validation.
                acsys.DocumentManager.MdiActiveDocument.SendCommandToExecute("_FACT_AssetInstance",
                    SendCommandOptions.NoEchoAndFlush);
            }
        }

        /// <summary>
        /// Method to handle KeyDown event and create family instance if passing condition validation
        /// </summary>
        /// <param name="sender">The source asset browser</param>
        /// <param name="e">Event parameter</param>
        private void BrowserEvents_OnKeyDown(object sender, FCE.BrowserKeyEventArgs e)
        {
            // Only Enter places an asset; every other key is ignored here.
            if (e.Key != Key.Return)
                return;

            if (ValidateConditionForAssetInstance(sender, e))
            {
                acsys.DocumentManager.MdiActiveDocument.SendCommandToExecute("_FACT_AssetInstance",
                    SendCommandOptions.NoEchoAndFlush);
            }
        }

        /// <summary>
        /// Method to handle DragStarted event and create family instance if passing condition validation
        /// </summary>
        /// <param name="sender">The source asset browser</param>
        /// <param name="e">Event parameter</param>
        private void BrowserEvents_OnStartDrag(object sender, FCE.BrowserEventArgs e)
        {
            // Only a left-button drag starts placement; drags with other buttons are ignored.
            if (Control.MouseButtons == MouseButtons.Left &&
                ValidateConditionForAssetInstance(sender, e))
            {
                using (Button defaultControl = new Button())
                {
                    // DYNMODE is passed on, so the drag follows the user's dynamic input setting.
                    short dynmode = (short)acsys.GetSystemVariable("DYNMODE");
                    acapp.DoDragDrop(defaultControl, dynmode, DragDropEffects.All, new AssetDropTarget());
                }
            }
        }

        /// <summary>
        /// Method to check if conditions are set to create an family instance.
        /// </summary>
        /// <param name="sender">The source asset browser</param>
        /// <param name="e">Event parameter</param>
        /// <returns>true if conditions are set. false otherwise.</returns>
        private bool ValidateConditionForAssetInstance(object sender, FCE.BrowserEventArgs e)
        {
            bool result = false;
            // Assumes an active document; with none open, doc is null and the
            // HasInProgressRunningCommand call throws.
            ACA.Document doc = acapp.DocumentManager.MdiActiveDocument;
            if (e.DataObject is AssetVariantContext || e.DataObject is Family)
            {
                // Placement is refused while another command is running, and the user is told why.
                if (doc.HasInProgressRunningCommand())
                {
                    ErrorReporter.ReportError(Resources.AssetInstance_Error_Caption, Resources.AssetInstance_Error_InProgress_Command);
                    return result;
                }
                // The context is stored on the document only when validation succeeds, so a
                // rejected request leaves the previous value in place.
                doc.SetValue<object>("FACT_AssetContext", e.DataObject);
                result = true;
            }
            return result;
        }
    }
}
