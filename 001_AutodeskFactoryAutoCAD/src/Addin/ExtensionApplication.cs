/*
 * Hooks the add-in into AutoCAD's load and unload cycle. The constructor installs the assembly
 * resolver first. OnInitialize then subscribes to application and ribbon events and links
 * messenger messages to queued asset commands. It runs base initialization and sets up file
 * management, palettes, document events and context menus. It also starts loading asset data on a
 * background task and registers the host and entity handlers. Move and copy messages place their
 * view model in FactoryCommandParameterPool before queuing the command that reads it, and white
 * layer colors are rewritten on every load from and save to storage. OnTerminate removes those
 * subscriptions, releases the license and saves settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using static Autodesk.AutoCAD.Runtime.SystemObjects;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.AutoCAD.Core.DataModel;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AdSSO;
using Autodesk.Factory.Core;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.Core.Wpf.Themes;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.FileManagementSystem.Common.Interface;
using Autodesk.Factory.FileManagementSystem.Vault;
using Autodesk.Factory.License;
using Autodesk.Windows;
using Autodesk.Factory.FactoryApiCurrency.AssetLibrary;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.Core.Data.Interfaces;
using Autodesk.Factory.Core.DataModel;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Data.FactoryDataModel.Entities;
using Autodesk.Factory.Core.Analytics;
using Autodesk.Factory.DwgUtils;
using Microsoft.Win32;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// RuntimeApplication supplies the OnInitialize and OnTerminate hooks overridden below;
    /// base.OnInitialize runs partway through startup, not first.
    /// </summary>
    public class ExtensionApplication : RuntimeApplication
    {
        /// <summary>
        /// Registering the resolver in the constructor puts it in place before OnInitialize touches
        /// any dependent assembly; OnTerminate removes the same handler.
        /// </summary>
        public ExtensionApplication()
        {
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.Handler;
        }

        /// <summary>
        /// Reads the _PKSER system variable; the cast throws InvalidCastException if the variable
        /// returns a value that is not a string.
        /// </summary>
        static string GetAutoCADSerialNumber()
        {
            return (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("_PKSER");
        }


        /// <summary>
        /// Both declarations bind the same DLL and differ only in method name suffix and entry
        /// point.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// filePath is an output buffer: a StringBuilder marshalled as LPWStr lets the native
            /// side write into it, up to the length passed in maxFilePathLength.
            /// </summary>
            [DllImport("userdata.dll", CharSet = CharSet.Unicode, EntryPoint = "?GetProductSpecificFilePath@@YGIPB_WPA_WK@Z")]
            public static extern UInt16 GetProductSpecificFilePath_x86(
                [MarshalAs(UnmanagedType.LPWStr)] string fileName,
                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder filePath,
                UInt64 maxFilePathLength);

            [DllImport("userdata.dll", CharSet = CharSet.Unicode, EntryPoint = "?GetProductSpecificFilePath@@YAIPEB_WPEA_WK@Z")]
            public static extern UInt16 GetProductSpecificFilePath_x64(
                [MarshalAs(UnmanagedType.LPWStr)] string fileName,
                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder filePath,
                UInt64 maxFilePathLength);
        }

        /// <summary>
        /// True in a 64-bit process, where a pointer is 8 bytes; in a 32-bit process IntPtr is 4
        /// bytes and this returns false.
        /// </summary>
        private static bool Is64Bit
        {
            get
            {
                return 8 == Marshal.SizeOf(typeof(IntPtr));
            }
        }

        /// <summary>
        /// Reads the core setting on every access, so a change to
        /// EnableProcessSimulationIntegration takes effect without a restart.
        /// </summary>
        public static bool ShowSendToFSimulateButton
        {
            get
            {
                return FactoryCoreSettings.EnableProcessSimulationIntegration;
            }
        }

        /// <summary>
        /// Raised before AutoCAD starts quitting; nothing here clears the flag afterwards.
        /// </summary>
        private void OnQuitWillStart(object sender, EventArgs e)
        {
            AddinDocumentManager.Quitting = true;
        }

        /// <summary>
        /// Runs on every opening of the help drop-down; AddFactoryAboutMenu skips adding when the
        /// item already exists.
        /// </summary>
        private void HelpMenuDropDown(object sender, EventArgs e)
        {
            //Add the Factory Help about menu on the next version of help menu
            CommandEntryPoints.AddFactoryAboutMenu();
        }

        /// <summary>
        /// Messenger target for "ExecuteMoveAssetCommand". The view model is stored before
        /// _FACT_MoveAsset is queued because the queued command runs later and reads it from the
        /// pool. ActivateDocument brings the document to the front before the command runs.
        /// </summary>
        private void SendMoveAssetCommandToExecute(AssetInfoViewModel targetAssetInfoVM)
        {
            FactoryCommandParameterPool
                .SetCommandParameter(FactoryCommandParameterPool.PARAMETER_COMMAND_MOVEASSET_ASSETINFO,
                    targetAssetInfoVM);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.SendCommandToExecute("_FACT_MoveAsset", 
                SendCommandOptions.ClearReplayOnActivatingDocument | SendCommandOptions.ActivateDocument);
        }

        /// <summary>
        /// Same pattern as the move handler, using the copy key and the copy command.
        /// </summary>
        private void SendCopyAssetCommandToExecute(AssetInfoViewModel targetAssetInfoVM)
        {
            FactoryCommandParameterPool
                .SetCommandParameter(FactoryCommandParameterPool.PARAMETER_COMMAND_COPYASSET_ASSETINFO,
                    targetAssetInfoVM);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.SendCommandToExecute("_FACT_CopyAsset", 
                SendCommandOptions.ClearReplayOnActivatingDocument | SendCommandOptions.ActivateDocument);
        }


        /// <summary>
        /// Unlike the move and copy handlers, this puts nothing in the pool before queuing
        /// _FACT_InsertGroup.
        /// </summary>
        private void SendPlaceGroupCommandToExecute()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.SendCommandToExecute("_FACT_InsertGroup", 
                SendCommandOptions.ClearReplayOnActivatingDocument | SendCommandOptions.ActivateDocument);
        }

        /// <summary>
        /// Unsubscribing first makes this run exactly once, deferring the quick access toolbar
        /// entry and the palette restore until AutoCAD first goes idle after initialization.
        /// </summary>
        private void Application_OnIdle(object sender, EventArgs e)
        {
            Application.Idle -= Application_OnIdle;
            LayoutBrowserCommand.AddToQAT();
            LayoutBrowserPalette.Restore();
        }

        protected override void OnInitialize()
        {
            // Uses the editor of the document active at load time; every initialization message
            // below goes to its command line.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.ApplicationServices.Application.DisplayingOptionDialog += Application_DisplayingOptionDialog;
            Application.QuitWillStart += OnQuitWillStart;
            ComponentManager.HelpButton.DropDownOpened += HelpMenuDropDown; 
            Application.Idle += Application_OnIdle;

            // Core code raises these message names without referencing AutoCAD; the handlers turn
            // them into queued commands on the active document.
            FactoryCore.Messenger.Register<AssetInfoViewModel>("ExecuteCopyAssetCommand", SendCopyAssetCommandToExecute);
            FactoryCore.Messenger.Register<AssetInfoViewModel>("ExecuteMoveAssetCommand", SendMoveAssetCommandToExecute);
            FactoryCore.Messenger.Register("ExecutePlaceGroupCommand", SendPlaceGroupCommandToExecute);

            // Set before plugins load and base initialization, so errors reported through
            // ErrorReporter from here on appear as task dialogs.
            ErrorReporter.Reporter = new TaskDialogErrorReporter();

            FactoryAddin.LoadPlugins(ed);
        
            
            try
            {
                // A missing file during base initialization adds an explanatory line on the
                // command line and is rethrown, so loading still fails.
                base.OnInitialize();
            }
            catch (FileNotFoundException)
            {
                //Report message as well as the activex resource dependency error.
                ed.WriteMessage(Resources.ResourceSchemaMissingMsg);
                throw;
            }

            //initialize the file sniffers and file management systems
            FactoryFileManagementSystem.Initialize(new AutoCADFileReferenceSniffer(), new List<IFileReferenceSniffer>()
                {new InventorFileReferenceSniffer(), new NavisworksFileReferenceSniffer()}, VaultManagementSystem.Instance);

            // Any failure in theme, palette or document-event setup is written to the command line
            // with the full exception text and rethrown, which aborts the rest of initialization.
            try
            {
                PaletteThemes.CurrentTheme = new PaletteTheme();
                PaletteContainer.InitPaletteSets();
                AddinDocumentManager.AddDocumentEvents();
                // Runs after AddDocumentEvents, so the handlers are attached before the default
                // document is announced to the document manager.
                FactoryApplication.DocumentManager.DefaultDocumentCreated();
            }
            catch (System.Exception e)
            {
                string errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.AddinInitializationErrorMsg, e.ToString());
                ed.WriteMessage(errorMessage); 
                throw;
            }

            // Attached here and detached in OnTerminate.
            FactoryBlockReferenceContextMenu.Attach();

            //Provides custom context menu support for items in an IAssetChain.
            AssetChainContextMenu.Attach();

            RunInUiThread.Initialize();
            FactoryCore.UserIdentity = AdSSOWebServices.UserIdentity;

            // The flags combine with bitwise OR, so the filter admits every listed category; the
            // 2D-only preference below adds one more flag.
            AssetDataService.AssetFilter = AssetDataFilter.FilterMechanical | AssetDataFilter.FilterMechanical
                                           | AssetDataFilter.FilterElectrical 
                                           | AssetDataFilter.FilterHVAC
                                           | AssetDataFilter.FilterElectrical
                                           | AssetDataFilter.FilterTransportation
                                           | AssetDataFilter.FilterPlumbing
                                           | AssetDataFilter.FilterMiscellaneous; //139578

            if (FactoryApplication.AppPreferences.OnlyShowAssetsWith2D)
                AssetDataService.AssetFilter |= AssetDataFilter.FilterV;

            // The culture is captured on the calling thread before the task starts and applied
            // inside it, so the thread-pool thread that loads data uses the same UI language.
            CultureInfo callingThreadUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                //carry on the calling thread's UI culture
                System.Threading.Thread.CurrentThread.CurrentUICulture = callingThreadUICulture;

                // The task is started but not awaited: OnInitialize continues, and later code may
                // run before the data sources have finished loading. Exceptions thrown inside the
                // task are not observed here.
                FactoryCore.AssetDataService.LoadDataSources(DataSourceType.Authoring , true, false);
            });
            
            // These host handlers connect core code to AutoCAD-specific implementations; a single
            // AutoCADHostApplicationUtility instance serves both as the host utility and as the
            // string value converter.
            Host.FactoryDataModelHandler = new AutoCADFactoryDataModelUtility();
            Host.FactoryAssetHandler = new AutoCADAssetOperator();
            Host.FactoryDocumentHandler = new AutoCADFactoryDocumentUtility();
            AutoCADHostApplicationUtility hostApplicationUtility = new AutoCADHostApplicationUtility();
            Host.HostApplicationUtility = hostApplicationUtility;
            Host.StringValueConverter = hostApplicationUtility;

            #region EntityHandlers

            // Maps each data-model entity type to its AutoCAD handler; the registry is cached
            // under "ACAD" and made current, so lookups resolve to these handlers.
            EntityHandlerRegistry autocadHandlerRegistry = new EntityHandlerRegistry();
            autocadHandlerRegistry.AddHandler(typeof(FactoryLayerModel), new LayerHandler());
            autocadHandlerRegistry.AddHandler(typeof(FactoryAssetInstanceModel), new AssetInstanceHandler());
            autocadHandlerRegistry.AddHandler(typeof(FactorySublayoutInstanceModel), new SublayoutInstanceHandler());
            autocadHandlerRegistry.AddHandler(typeof(PointCloudEntity), new PointCloudHandler());
            autocadHandlerRegistry.AddHandler(typeof(DWGUnderlayEntity), new DWGUnderlayHandler());
            autocadHandlerRegistry.AddHandler(typeof(FactoryFloor), new FloorHandler());

            EntityHandlerRegistry.RegistryCache.Add("ACAD", autocadHandlerRegistry);
            EntityHandlerRegistry.CurrentHostHandlerRegistry = autocadHandlerRegistry;

            #endregion

            //Set analytics product type to ACA, ACM or MEP
            SetAnalyticsProductType();

            // Reads Host.HostApplicationUtility, so it must come after the host utility is
            // assigned above.
            FactoryAboutBox.HostName = Host.HostApplicationUtility.ProductName;
            FactoryAboutBox.ReleaseName = RegistrySettings.ReleaseName;

            // adjust the RGB values of white (ACI 7) layer colors after loading from and before saving to storage
            DataManagementSystem.AfterDataModelLoadedFromStorage = AdjustLayerColorWhiteFromRGBToACAD;
            DataManagementSystem.BeforeDataModelSavedToStorage = AdjustLayerColorWhiteFromACADToRGB;
        }

        /// <summary>
        /// After load, white layers get RGB 0,0,0.
        /// </summary>
        private void AdjustLayerColorWhiteFromRGBToACAD (FactoryModel model)
        {
            AdjustWriteLayerColor(model, 0);
        }

        /// <summary>
        /// Before save, white layers get RGB 255,255,255, reversing the load adjustment.
        /// </summary>
        private void AdjustLayerColorWhiteFromACADToRGB(FactoryModel model)
        {
            AdjustWriteLayerColor(model, 255);
        }

        /// <summary>
        /// Changes only layers whose color is by ACI with index 7; all other layers keep their RGB.
        /// Example: a layer stored as ByACI, index 7, RGB 255,255,255 becomes 0,0,0 after loading
        /// and goes back to 255,255,255 before saving. A null model, layout model or layer list
        /// ends the method without changes.
        /// </summary>
        private void AdjustWriteLayerColor(FactoryModel model, byte setRGBTo)
        {
            var layerList = model?.GetLayoutModel()?.FactoryLayerList;
            if (layerList == null)
                return;
            foreach (var layerModel in layerList)
            {
                Autodesk.Factory.Core.Data.AssetService.Objects.FactoryLayerColor layerModelLayerColor = layerModel.LayerColor;
                if (layerModelLayerColor != null 
                    && layerModelLayerColor.ByACI && layerModelLayerColor.ColorIndex == 7)  // case white
                    layerModelLayerColor.Red = layerModelLayerColor.Blue = layerModelLayerColor.Green = setRGBTo;                
            }
        }

        //Retrieve registry value: HKEY_LOCAL_MACHINE\{AcadProductRootKey}\ProductId
        //and map its ending (04, 05, 06) to the product type
        private void SetAnalyticsProductType()
        {
            // Initialize runs outside the try, so its exceptions propagate; only the registry
            // lookup and mapping are guarded, and on any failure Product keeps whatever value it
            // had.
            AnalyticsDataRecorder.Initialize();
            try
            {
                // Registry.GetValue yields null when the key or the value is absent (the default
                // here is null), which ends the method early.
                object productId = Registry.GetValue("HKEY_LOCAL_MACHINE\\" + HostApplicationServices.Current.MachineRegistryProductRootKey, "ProductId", null);
                if (productId == null)
                    return;
                string productIdString = productId.ToString();
                // Only the last two characters decide: an ID ending in "05" gives "ACM", and any
                // ending other than 04, 05 or 06 leaves Product unchanged.
                if (productIdString.EndsWith("04"))
                    AnalyticsDataRecorder.Product = "ACA";
                else
                    if (productIdString.EndsWith("05"))
                        AnalyticsDataRecorder.Product = "ACM";
                    else 
                        if (productIdString.EndsWith("06"))
                            AnalyticsDataRecorder.Product = "MEP";
            }
            catch
            {
                //do nothing and leave the product name setting to default
            }
        }

        /// <summary>
        /// Handles each opening of the Options dialog. It creates three fresh tab instances and
        /// wires each tab's OK, Cancel, Help and Apply handlers, and no tab object is reused
        /// between openings.
        /// </summary>
        void Application_DisplayingOptionDialog(object sender, TabbedDialogEventArgs e)
        {
            AutoCADFactoryOptionsTab tab = new AutoCADFactoryOptionsTab(Application.DocumentManager.MdiActiveDocument);

            // Add our new tab
            e.AddTab(Resources.FactoryOptionsTabName, new TabbedDialogExtension(tab,
            new TabbedDialogAction(tab.OnOk),
            new TabbedDialogAction(tab.OnCancel),
            new TabbedDialogAction(tab.OnHelp),
            new TabbedDialogAction(tab.OnApply)));

            AutoCADContentOptionTab contentTab = new AutoCADContentOptionTab();
            e.AddTab(Resources.ContentOptionsTabName, new TabbedDialogExtension(contentTab,
                new TabbedDialogAction(contentTab.OnOk),
                new TabbedDialogAction(contentTab.OnCancel),
                new TabbedDialogAction(contentTab.OnHelp),
                new TabbedDialogAction(contentTab.OnApply)));

            AutoCADAnnotationOptionTab annotationPannel = new AutoCADAnnotationOptionTab();
            e.AddTab(Resources.AnnotationOptionsTabName, new TabbedDialogExtension(annotationPannel,
                new TabbedDialogAction(annotationPannel.OnOk),
                new TabbedDialogAction(annotationPannel.OnCancel), 
                new TabbedDialogAction(annotationPannel.OnHelp),
                new TabbedDialogAction(annotationPannel.OnApply)));
        }

        /// <summary>
        /// Removes the handlers added in OnInitialize and the constructor, detaches the context
        /// menus, releases the license and saves settings before base termination; the Idle handler
        /// needs no removal because it unsubscribes itself.
        /// </summary>
        protected override void OnTerminate()
        {
            PaletteContainer.DisposePaletteSets();
            AddinDocumentManager.RemoveDocumentEvents();
            AppDomain.CurrentDomain.AssemblyResolve -= AssemblyResolver.Handler;
            Autodesk.AutoCAD.ApplicationServices.Application.DisplayingOptionDialog -= Application_DisplayingOptionDialog;
            Application.QuitWillStart -= OnQuitWillStart;
            ComponentManager.HelpButton.DropDownOpened -= HelpMenuDropDown;
            FactoryBlockReferenceContextMenu.Detach();
            AssetChainContextMenu.Detach();
            AddInLicenseWrapper.Instance().ReleaseLicense();
            ACFDAUtil.UnregisterFactoryAddin();
            SettingsManager.Save();
            base.OnTerminate();
        }

        /// <summary>
        /// Turns the product LCID into a culture name, for example 1033 gives "en-US"; an LCID that
        /// .NET does not know makes the CultureInfo constructor throw.
        /// </summary>
        public static string GetAutoCADLanguage()
        {
            return new CultureInfo(DynamicLinker.ProductLcid).Name; 
        }
    }
}
