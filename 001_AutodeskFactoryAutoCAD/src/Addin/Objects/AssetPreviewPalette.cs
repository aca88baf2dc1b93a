using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Wpf.Utils.Base;
using ACOMP = Autodesk.AutoCAD.DatabaseServices;
using AdskAssetViewer;
using System.IO;
using AdskAssetViewerClr;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Preview palette object for Asset Preview Palette
    /// </summary>
    sealed class AssetPreviewPalette : FactoryPaletteSet, IDisposable
    {
        /// <summary>
        /// Static, so the browser StateChanged handler is attached at most once per process, even
        /// if more than one preview palette is built.
        /// </summary>
        private static bool HookAssetBrowserStateEvents = false;

        public AssetPreviewPalette()
            : base(PaletteContainer.WhichPalette.AssetPreview, "AssetPreview")
        {
            // This GUID value will be used by AutoCAD to maintain palette size and location.
            // ***** DO NOT CHANGE THIS GUID VALUE *****
            PaletteSetId = new Guid("1615518F-0482-4D32-9D5C-7BA35D5A099E");

            // Register PreviewingAsset event to load asset data to preview palette
            FactoryCore.AssetBrowserEvents.PreviewingAsset += new EventHandler<BrowserEventArgs>(BrowserEvents_OnAssetPreview);
            // Both handlers are attached in the constructor and never detached here, so they keep
            // this palette reachable for as long as the shared AssetBrowserEvents exists.
            FactoryCore.AssetBrowserEvents.NodeSelected += BrowserEvents_OnSelectNode;
        }

        /// <summary>
        /// Property to get the caption of the Asset Preview palette
        /// </summary>
        protected override string DisplayName
        {
            get
            {
                return Resources.AssetPreviewPalette_Caption;
            }
        }

        /// <summary>
        /// Both fields stay null until CreateDefaultPaletteControl runs, which is why the event
        /// handlers and Dispose check previewControl before use.
        /// </summary>
        AdskAssetViewerClr.AssetPreviewViewModel assetPreviewViewModel;
        AdskAssetViewer.AssetViewerUserControl previewControl;

        /// <summary>
        /// Method to create control that is going to be hosted in Asset Preview Palette
        /// </summary>
        protected override Control CreateDefaultPaletteControl()
        {
            assetPreviewViewModel = new AdskAssetViewerClr.AssetPreviewViewModel();
            AdskAssetViewerClr.AssetPreviewView view = new AdskAssetViewerClr.AssetPreviewView(assetPreviewViewModel);
            previewControl = view.DwfPreviewControl;
            return view.CreateElementHost();
        }

        /// <summary>
        /// Method to handle PreviewingAsset event from asset browser and show preview panel
        /// </summary>
        /// <param name="sender">The source asset browser</param>
        /// <param name="e">Event parameter</param>
        private void BrowserEvents_OnAssetPreview(object sender, BrowserEventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The palette is shown before the file check, so it becomes visible even when the
            // asset has no drawing file to load.
            Show(doc);
            if (null != previewControl)
            {
                // The cast gives null when DataObject is not a Family, and that case returns
                // like a missing drawing file.
                Family objFamily = e.DataObject as Family;
                // A missing drawing file leaves the earlier preview and properties as they were,
                // and returns before the browser StateChanged hook below is attached.
                if (null == objFamily || !File.Exists(objFamily.DwfFilePath))
                    return;
                previewControl.DwfFilePath = objFamily.DwfFilePath;
                assetPreviewViewModel.UpdateProperties(objFamily);
            }
            // state changed event can only be hooked during App Life
            // assuming FAB doesn't have other cases to deliver BrowserEvents_OnAssetPreview event
            if (!HookAssetBrowserStateEvents)
            {
                // The hook is attached here rather than in the constructor because the browser
                // palette set may not exist yet when this palette is built.
                PaletteSet setAssetBrowser = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.AssetBrowser).PaletteSet;
                if (null != setAssetBrowser)
                {
                    setAssetBrowser.StateChanged += delegate (object senderObject, PaletteSetStateEventArgs eventArgument)
                    {
                        if (eventArgument.NewState == StateEventIndex.Hide)
                        {
                            // Only Hide is mirrored; when the browser palette shows again, this
                            // palette stays hidden until the next preview request.
                            Hide(false);
                        }
                    };
                }
                // The flag is set even when the browser palette set is null, so the hook is not
                // tried again.
                HookAssetBrowserStateEvents = true;
            }
        }

        /// <summary>
        /// Method to handle NodeSelected event from asset browser and update preview panel
        /// </summary>
        /// <param name="sender">The source asset browser</param>
        /// <param name="e">Event parameter</param>
        private void BrowserEvents_OnSelectNode(object sender, BrowserEventArgs e)
        {
            // Selection changes update the preview only while this palette is visible; a hidden
            // palette ignores them.
            if (null != PaletteSet && PaletteSet.Visible && null != previewControl)
            {
                Family family = e.DataObject as Family;
                if (null != family)
                {
                    previewControl.DwfFilePath = family.DwfFilePath;
                }
                else
                {
                    // A non-Family selection clears the drawing, and UpdateProperties then
                    // receives null.
                    previewControl.DwfFilePath = string.Empty;
                }
                assetPreviewViewModel.UpdateProperties(family);
            }
        }

        public void Dispose()
        {
            if (null != previewControl)
            {
                previewControl.Dispose();
            }
            // There is no finalizer in this class, so this call has no effect on this type itself.
            GC.SuppressFinalize(this);
        }
    }
}
