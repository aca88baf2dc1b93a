using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    internal sealed class AssetBuilderEnvironmentHelper
    {
        /// <summary>
        /// 1. When switching between the Edit Block mode and Asset Builder mode, we need to update the title name of 
        ///    tab PublishAsset and its panel and the tab itself.
        /// 2. When we are under the Edit Block mode, we need to update the content and expanded content property for tool PublishAsset
        /// InvalidateRibbonItem in UI thread has to be called under Idle message otherwise it will crash with error "Invalid task queue state"
        /// </summary>
        public static void UpdateAssetBuilderRibbonTitle()
        {
            var doc = FactoryDocument.Find(Application.DocumentManager.MdiActiveDocument);
            if (doc == null || doc.AssetBuilderContext == null || ComponentManager.Ribbon == null)
                return;

            // Sets AssetBuilderRibbonLoaded flag to true if AssetBuilder tab has been created in this acad session, so that the right help source is used
            UpdateAssetBuilderRibbonHelpSource();

            bool editingBlock = doc.AssetBuilderContext.InEditMode;

            // Updates "Publish Asset"/"Save Asset" ribbon tool
            RibbonPanel panel;
            RibbonTab tab;
            // The FindItem out parameters give the panel and tab that hold the PublishAsset
            // button. They are null when the button is missing, so the panel and tab updates below
            // are skipped too.
            RibbonItem button = ComponentManager.Ribbon.FindItem("PublishAsset", false, out panel, out tab, true);
            if (button != null)
            {
                string name = editingBlock ? Resources.Ribbon_AssetEditor_SaveAsset : Resources.Ribbon_PublishAsset;
                // Each property is written only when it differs, ignoring case, so repeat calls
                // that would set the same text do not touch the ribbon item.
                if (string.Compare(button.Text, name, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    button.Text = name;
                }

                if (button.ToolTip is RibbonToolTip toolTip)
                {
                    name = editingBlock ? Resources.Ribbon_AssetEditor_SaveAsset_Title : Resources.CommandProperty_PublishAssetCommand_Title;
                    if (string.Compare(toolTip.Title, name, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        toolTip.Title = name;
                    }

                    // Content is compared as a string; content that is not a string is always
                    // replaced.
                    name = editingBlock ? Resources.Ribbon_AssetEditor_SaveAsset_Content : Resources.CommandProperty_RefreshAssetsCommand_Content;
                    if (string.Compare(toolTip.Content as string, name, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        toolTip.Content = name;
                    }

                    // ExpandedContent is cleared in publish mode and filled only when empty in
                    // edit mode, so any expanded content already there in edit mode is kept.
                    if (!editingBlock && (toolTip.ExpandedContent != null))
                    {
                        toolTip.ExpandedContent = null;
                    }

                    if (editingBlock && (toolTip.ExpandedContent == null))
                    {
                        toolTip.ExpandedContent = Resources.Ribbon_AssetEditor_SaveAsset_ExpandedContent;
                    }
                }
            }

            // Updates "Publish Asset"/"Save Asset" ribbon tool panel
            if (panel != null)
            {
                string name = editingBlock ? Resources.Ribbon_AssetEditor_SavePanel : Resources.Ribbon_AssetBuilder_PublishPanel;
                if (string.Compare(panel.Source.Title, name, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    panel.Source.Title = name;
                }
            }

            // Updates "Publish Asset"/"Save Asset" ribbon tool tab
            if (tab != null)
            {
                string name = editingBlock ? Resources.RibbonTab_AssetEditor_Title : Resources.RibbonTab_AssetBuilder_Title;
                if (string.Compare(tab.Title, name, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    tab.Title = name;
                }

                // The ribbon is refreshed only while the Asset Builder tab is visible; a hidden
                // tab picks up its new title the next time it is shown.
                if (AssetBuilderRibbonTab != null && AssetBuilderRibbonTab.IsVisible)
                {
                    RibbonUtil.UpdateRibbons();
                }
            }

            // Updates title of "Finish Asset Editor"/"Close Asset Builder" ribbon tool
            var closeButton = ComponentManager.Ribbon.FindItem("FactoryAsset_CloseAssetBuilder", false, true);
            if (closeButton != null)
            {
                string name = editingBlock ? Resources.Ribbon_FinishAssetEditor : Resources.CommandProperty_CloseAssetBuilderCommand_Name;
                if (string.Compare(closeButton.Text, name, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    closeButton.Text = name;
                }

                if (closeButton.ToolTip is RibbonToolTip toolTip)
                {
                    name = editingBlock ? Resources.Ribbon_AssetEditor_FinishAssetEditor_Title : Resources.CommandProperty_CloseAssetBuilderCommand_Title;
                    if (string.Compare(toolTip.Title, name, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        toolTip.Title = name;
                    }

                    name = editingBlock ? Resources.Ribbon_AssetEditor_FinishAssetEditor_Content : Resources.CommandProperty_ConnectorConnectCommand_Content;
                    if (string.Compare(toolTip.Content as string, name, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        toolTip.Content = name;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the flag and sets the right help source for Asset Editor after Asset Builder ribbon tab is created for the first time in the acad session
        /// This way, if Asset Editor command is executed first, the asset editor help source would be used for F1 from Asset Editor ribbon tab, vice versa
        /// </summary>
        private static void UpdateAssetBuilderRibbonHelpSource()
        {
            // Once the flag is set, later calls skip the tab search and removal.
            if (FactoryAddin.RibbonViewModel.AssetBuilderRibbonLoaded)
                return;

            var ribbon = ComponentManager.Ribbon;
            var assetBuilderTabs = ribbon.Tabs.Where(t => string.Compare(t.Id, "FACTAPPLICATION.AssetBuilderTab", StringComparison.OrdinalIgnoreCase) == 0);

            // Remove main AssetBuilder tab
            var assetBuilderTab = assetBuilderTabs.Where(t => !t.IsContextualTab).FirstOrDefault();
            if (assetBuilderTab != null)
            {
                ribbon.Tabs.Remove(assetBuilderTab);
            }

            // If contextual AssetBuilder tab panels have been loaded (ie, AssetBuilder panels are loaded to Asset Editor tab), and AB tab has been created and set to active
            var assetBuilderContextualTab = assetBuilderTabs.Where(t => t.IsContextualTab).FirstOrDefault();
            // The flag and the help source change only once the contextual tab actually has
            // panels; until then this check runs again on every title update.
            if (assetBuilderContextualTab != null && assetBuilderContextualTab.Panels.Count() > 0)
            {
                FactoryAddin.RibbonViewModel.AssetBuilderRibbonLoaded = true;
                FactoryHelp.UpdateFactoryHelpSource();
            }
        }

        /// <summary>
        /// If the Asset Builder tab is showing, make sure that it has the correct IsVisible state; most likely
        /// this logic should be verified and set the corresponding IsVisible state after we sets the panels.
        /// </summary>
        public static void UpdateAssetBuilderRibbon()
        {
            UpdateAssetBuilderRibbonTitle();

            // This only hides the tab, never shows it; showing is left to ActiveAssetBuilderTab.
            if (AssetBuilderRibbonTab != null && AssetBuilderRibbonTab.IsVisible && !AssetBuilderRule.ShowAssetBuilderTab)
            {
                AssetBuilderRibbonTab.IsVisible = false;
            }
        }

        public static RibbonTab AssetBuilderRibbonTab
        {
            get
            {
                // Any failure in the ribbon lookup is reported as no tab, so callers only need a
                // null check.
                try
                {
                    var ribbon = ComponentManager.Ribbon;
                    return ribbon?.FindTab("FACTAPPLICATION.AssetBuilderTab");
                }
                catch
                {

                }

                return null;
            }
        }

        public static RibbonTab BlockEditorTab
        {
            get { return FindRibbonTab("ID_BlockEditorTab"); }
        }

        public static RibbonTab BlockEditorCloseTab
        {
            get { return FindRibbonTab("ID_BlockEditorCloseTab"); }
        }

        private static RibbonTab FindRibbonTab(string containsString)
        {
            try
            {
                var ribbonTabList = ComponentManager.Ribbon.Tabs.ToList();
                // This matches any tab whose Id contains the text, so the first tab in ribbon
                // order wins. A tab with a null Id throws, and the catch then returns null, the
                // same as a tab that is not found.
                return ribbonTabList.Find((p) => p.Id.Contains(containsString));
            }
            catch
            {
                return null;
            }
        }

        public static void RestoreBlockEditorEnvironment()
        {
            RibbonTab blockEditorTab = BlockEditorTab;
            if (blockEditorTab != null && !blockEditorTab.IsVisible)
            {
                blockEditorTab.IsVisible = true;
            }

            RibbonTab blockEditorCloseTab = BlockEditorCloseTab;
            if (blockEditorCloseTab != null && !blockEditorCloseTab.IsVisible)
            {
                blockEditorCloseTab.IsVisible = true;
            }
        }

        /// <summary>
        /// Show Block Editor ribbon tabs to the users
        /// </summary>
        public static void UpdateBlockEditorEnvironment()
        {
            if (ComponentManager.Ribbon == null || Application.DocumentManager.MdiActiveDocument == null)
                return;

            var doc = FactoryDocument.Find(Application.DocumentManager.MdiActiveDocument);
            if (doc == null)
            {
                // When the active document is not a Factory document, the block editor tabs that
                // Asset Builder may have hidden are shown again.
                RestoreBlockEditorEnvironment();
                return;
            }

            // Tabs are hidden only inside the Asset Builder environment; otherwise their
            // visibility is left as it is.
            if (doc.AssetBuilderContext != null && doc.AssetBuilderContext.IsUnderAssetBuilderEnvironment)
            {
                HideEditBlockTabs();
            }
        }

        /// <summary>
        /// Active AB tab no matter if it is visible
        /// </summary>
        public static void ActiveAssetBuilderTab()
        {
            RibbonTab tab = AssetBuilderRibbonTab;
            if (tab != null)
            {
                // IsVisible is set before IsActive so a tab that was hidden can still become the
                // active tab.
                tab.IsVisible = true;
                tab.IsActive = true;
            }
        }

        /// <summary>
        /// Active BE tab no matter if it is visible
        /// </summary>
        public static void ActiveBlockEditorTab()
        {
            RibbonTab blockEditorTabObj = BlockEditorTab;
            if (blockEditorTabObj != null)
            {
                blockEditorTabObj.IsVisible = true;
                blockEditorTabObj.IsActive = true;
            }
        }

        /// <summary>
        /// Monitors Block Editor Close Tab state and active Asset Builder tab accordingly
        /// </summary>
        public static void HideBlockEditorEnvironmentAsNeeded()
        {
            // Each call adds another subscription, and every copy keeps hiding the block editor
            // tabs on every idle pass until the unhook condition in Application_Idle is met.
            Application.Idle += Application_Idle;
        }

        private static void Application_Idle(object sender, System.EventArgs e)
        {
            if (Autodesk.Windows.ComponentManager.Ribbon == null || Application.DocumentManager.MdiActiveDocument == null)
            {
                // Idle fires repeatedly; the handler unhooks itself once there is no ribbon, no
                // active document, or the document has left the Asset Builder environment, so it
                // never outlives the session it was attached for.
                Application.Idle -= Application_Idle;
                return;
            }

            var doc = FactoryDocument.Find(Application.DocumentManager.MdiActiveDocument);
            if (doc == null || doc.AssetBuilderContext == null || !doc.AssetBuilderContext.IsUnderAssetBuilderEnvironment)
            {
                Application.Idle -= Application_Idle;
                return;
            }

            // The block editor can show its close tab again after the tabs were hidden, so each
            // idle pass checks for that and hides them again while still inside Asset Builder.
            if (BlockEditorCloseTab != null && BlockEditorCloseTab.IsVisible)
            {
                HideEditBlockTabs();
            }
        }

        /// <summary>
        /// Hide Edit Block tabs in ADSK
        /// </summary>
        public static void HideEditBlockTabs()
        {
            var blkTab = BlockEditorTab;
            if (blkTab == null)
                return;

            // If BlockEditorTab is missing, this returns before the close tab is looked at, so the
            // close tab is not hidden in that case.
            if (blkTab.IsVisible)
            {
                blkTab.IsVisible = false;
            }

            var blkCloseTab = BlockEditorCloseTab;
            if (blkCloseTab == null)
                return;

            if (blkCloseTab.IsVisible)
            {
                blkCloseTab.IsVisible = false;

                // Sets Finish Asset Editor ribbon title if needed, when leaving editor through Bhide
                UpdateAssetBuilderRibbonTitle();
            }
        }

        /// <summary>
        /// Called in both leave Asset Builder process and leave Asset Editor process
        /// </summary>
        /// <param name="doc"></param>
        public static void PreLeaveAssetBuilderEnvironment(FactoryDocument doc)
        {
            if (doc == null || doc.AssetBuilderContext == null)
                return;

            AssetBuilderUtil.SaveAssociate3DInformation(doc);

            // Removes Import3dModel entity if it has no geometry
            AssetBuilderUtil.RemoveImport3dModel(doc);

            // IsUnderAssetBuilderEnvironment is cleared after the 3D data is saved and the empty
            // Import3dModel entity is removed, and before SaveEnterLeaveAB records the leave.
            if (doc.AssetBuilderContext != null)
                doc.AssetBuilderContext.IsUnderAssetBuilderEnvironment = false;

            // Save AB related information under Asset Properties object
            AssetBuilderUtil.SaveEnterLeaveAB(doc, false);

            // Restores ActiveBlock  in BlockBrowser
            var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
            if ((blockBrowserPalette.PaletteSet != null) && (blockBrowserPalette.ActiveBlock != null))
            {
                // The node is kept before ActiveBlock is cleared so its BlockDefId can still be
                // used to restore the selection.
                var blockBrowserNodeVM = blockBrowserPalette.ActiveBlock;
                blockBrowserPalette.ActiveBlock.IsActive = false;
                blockBrowserPalette.ActiveBlock = null;

                // If there is no selected block existed in the paletteSet after switching, then update selected block as the previous one.
                if (blockBrowserPalette.SelectedBlock() == null)
                    blockBrowserPalette.SetSelectedBlock(blockBrowserNodeVM.BlockDefId);
            }
        }

        public static void OnLeaveAssetBuilderEnvironment(FactoryDocument doc, bool asyncCloseBlockEditor = false)
        {
            // Asset data is saved and IsUnderAssetBuilderEnvironment is cleared before the block
            // editor closes, so idle or ribbon handlers that run during the close no longer treat
            // the document as under Asset Builder.
            PreLeaveAssetBuilderEnvironment(doc);

            // Close block editor
            if (asyncCloseBlockEditor)
                doc.NativeDocument.SendStringToExecute("(command\"_.BCLOSE\"\"_Discard\") ", false, false, false);
            else
                doc.NativeDocument.Editor.Command("_.BCLOSE", "_Discard");

            PostLeaveAssetBuilderEnvironment();
        }

        private static void PostLeaveAssetBuilderEnvironment()
        {
            // Sets the Factory Ribbon as current
            RibbonUtil.ActivateFactoryRibbonTab();
        }
    }
}
