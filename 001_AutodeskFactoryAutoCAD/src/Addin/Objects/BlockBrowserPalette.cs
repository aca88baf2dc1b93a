/*
 * Hosts the block browser panel inside a Factory palette set and keeps its view model in step with
 * the active drawing. When the palette is created it builds a WPF BlockBrowserControl inside a
 * WinForms element host, subscribes to asset-published and file-associated events, and loads a
 * BlockBrowserViewModel for the active document's database. Document activation hooks keep the
 * selection in step: a single block reference picked in the drawing selects its definition in the
 * browser if that definition can be published, and anything else clears the browser selection.
 * Reactor callbacks, events and external commands reach the control only after null and visibility
 * checks.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.Core.Wpf.Utils;
using Autodesk.Factory.AutoCAD.Addin.Commands;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    class BlockBrowserPalette : FactoryPaletteSet
    {
        /// <summary>
        /// Set only by CreateDefaultPaletteControl, so it stays null until the palette control is
        /// built; every path that touches the view model checks for this first, except the
        /// implied-selection callback.
        /// </summary>
        BlockBrowserControl m_browserControl = null;

        #region Ctor, Dtor

        public BlockBrowserPalette()
            : base(PaletteContainer.WhichPalette.BlockBrowser, "BlockBrowser")
        {
            // Fixed identifier for the palette set, set after the base constructor so the same
            // palette set is used each time it is created.
            PaletteSetId = new Guid("3E063986-A188-4814-BC6E-8B5DB907A036");
        }

        #endregion

        protected override string DisplayName
        {
            get { return Properties.Resources.CommandProperty_BlockBrowserCommand_Name; }
        }

        /// <summary>
        /// Keeps a reference to the WPF control before wrapping it, because every later call (view
        /// model swaps, reactor forwarding, selection sync) goes straight to m_browserControl
        /// rather than through the host.
        /// </summary>
        protected override System.Windows.Forms.Control CreateDefaultPaletteControl()
        {
            m_browserControl = new BlockBrowserControl();
            return WinFormsUtils.CreateElementHost(m_browserControl);
        }

        protected override void OnCreatePalette()
        {
            // Both events are static, so these subscriptions outlive any single document; the
            // handlers drop events while NeedtoNotify is false.
            PublishAssetViewModel.AssetPublished += new EventHandler<AssetPublishedEventArgs>(PublishAssetViewModel_AssetPublished);
            Associate3dCommand.FileAssociated += new EventHandler<FileAssociatedEventArgs>(Associate3d_FileAssociated);

            // Must run after the control exists so SetViewModel does not silently drop the new
            // view model.
            RefreshByActiveDocument();
        }

        /// <summary>
        /// While the active document is inside the asset builder environment the highlight is left
        /// in place on hide; otherwise it is removed. With no active document the highlight is also
        /// removed.
        /// </summary>
        protected override void OnPaletteHide()
        {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
            {
                Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument factoryDoc = Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument.Find(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
                if (factoryDoc != null && factoryDoc.AssetBuilderContext != null && factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment)
                {
                    return;
                }
            }

            AssetBlockViewModel.RemoveHighlight();
        }

        protected override void OnRefresh(Document document)
        {
            // A fresh view model is built from the document's database on every refresh; a null
            // document (no drawing open) clears the browser by assigning a null view model.
            SetViewModel(document == null ? null : new BlockBrowserViewModel(document.Database));
        }

        private void SetViewModel(BlockBrowserViewModel viewModel)
        {
            // A refresh that arrives before CreateDefaultPaletteControl has run is ignored rather
            // than stored.
            if (m_browserControl == null)
            {
                return;
            }
            m_browserControl.ViewModel = viewModel;
        }

        // Start listening for doc activation to detect external selection
        public void OnDocumentActivated(Document document)
        {
            // Must be paired with OnDocumentDeactivated; activating the same document twice
            // without deactivation adds the handler twice, so it would run twice per selection
            // change.
            document.ImpliedSelectionChanged += callback_ImpliedSelectionChanged;
        }

        public void OnDocumentDeactivated(Document document)
        {
            document.ImpliedSelectionChanged -= callback_ImpliedSelectionChanged;
        }

        // Respond to a selection being made outside of the panel
        // We test for implied, single, prefocus items -- and if there are none, we clear
        // the surface selection
        private void callback_ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // Ignore notifications if the palette is not visible
            if (PaletteSet == null || !PaletteSet.Visible)
            {
                return;
            }

            // if the selection is driven from block browser, do nothing
            if (m_browserControl.ViewModel.SelectedFromBlockBrowser)
            {
                return;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // SelectImplied reads the current pickfirst set; a failed or non-OK result means
            // nothing is preselected, so the browser selection is cleared.
            PromptSelectionResult result = doc.Editor.SelectImplied();
            if (result == null || result.Status != PromptStatus.OK)
            {
                m_browserControl.ViewModel.SetSelectedBlock(ObjectId.Null, true);
                return;
            }

            // there's something in the SS
            var set = result.Value;
            // Only a single picked object maps to a block; selecting, for example, three entities
            // clears the browser selection rather than choosing one of them.
            if (set.Count != 1)
            {
                m_browserControl.ViewModel.SetSelectedBlock(ObjectId.Null, true);
                return;
            }

            ObjectId entId = set.GetObjectIds()[0];

            // An open-close transaction is used for read-only access; it is committed on every
            // exit path.
            using (Transaction trans = doc.Database.TransactionManager.StartOpenCloseTransaction())
            {
                BlockReference blockRef = trans.GetObject(entId, OpenMode.ForRead) as BlockReference;
                if (blockRef != null)
                {
                    // If the picked reference's definition is already the selected node, nothing
                    // changes, which avoids resetting the view model for a repeat pick.
                    if (m_browserControl.ViewModel.SelectedBlock != null
                        && m_browserControl.ViewModel.SelectedBlock.BlockDefId == blockRef.BlockTableRecord)
                    {
                        trans.Commit();
                        return;
                    }

                    // Only definitions that AssetBuilderUtil accepts as publishable are selected;
                    // a picked reference to any other definition, or a non-block entity, falls
                    // through to the clear below.
                    if (AssetBuilderUtil.BlockCanBePublished(trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord))
                    {
                        // Drawing-driven selection passes true as the second argument, while the
                        // external SetSelectedBlock API below passes false.
                        m_browserControl.ViewModel.SetSelectedBlock(blockRef.BlockTableRecord, true);
                        trans.Commit();
                        return; 
                    }
                }

                m_browserControl.ViewModel.SetSelectedBlock(ObjectId.Null, true);
                trans.Commit();
            }
        }

        #region reactor

        /// <summary>
        /// Implement method to support database reactors in derived classes.
        /// Was has been called on a block definition does influence.
        /// </summary>
        /// <param name="sender"> Block Definition. </param>
        /// <param name="blockDef"> New block definition. </param>
        public void OnBlockDefinitionErased(object sender, BlockTableRecord blockDef)
        {
            // Each reactor callback is forwarded only while the palette should be visible and its
            // control and view model exist; otherwise the change is dropped.
            if (NeedtoNotify())
            {
                m_browserControl.OnBlockDefinitionErased(blockDef);
            }
        }

        /// <summary>
        /// Implement method to support database reactors in derived classes.
        /// Was has been called on a block definition when it is appended.
        /// </summary>
        public void OnBlockDefinitionAppended(object sender, BlockTableRecord blockDef)
        {
            if (NeedtoNotify())
            {
                m_browserControl.OnBlockDefinitionAppended(blockDef);
            }
        }

        /// <summary>
        /// Implement method to support database reactors in derived classes.
        /// Was has been called on a block which is modified.
        /// </summary>
        /// <param name="sender"> Block Definition. </param>
        /// <param name="blockDef"> New block definition. </param>
        public void OnBlockDefinitionModified(object sender, BlockTableRecord blockDef)
        {
            if (NeedtoNotify())
            {
                m_browserControl.OnBlockDefinitionModified(blockDef);
            }
        }

        #endregion

        #region AssetPublished event
        void PublishAssetViewModel_AssetPublished(object sender, AssetPublishedEventArgs e)
        {
            if (NeedtoNotify())
            {
                // Forwarded only when NeedtoNotify passes, so publishes while the palette is
                // hidden are dropped here.
                m_browserControl.OnAssetPublished(e);
            }
        }
        #endregion

        #region FileAssociated event
        void Associate3d_FileAssociated(object sender, FileAssociatedEventArgs e)
        {
            if (NeedtoNotify())
            {
                m_browserControl.OnFileAssociated(e);
            }
        }
        #endregion

        #region API for external canmmands
        public BlockBrowserNodeViewModel SelectedBlock()
        {
            // Returns null when the control or its view model has not been created, so callers
            // must handle a null node.
            return (m_browserControl == null || m_browserControl.ViewModel == null) ? null : m_browserControl.ViewModel.SelectedBlock;
        }

        public void SetSelectedBlock(ObjectId blockDefId)
        {
            if (m_browserControl == null || m_browserControl.ViewModel == null)
            {
                return;
            }

            // Unlike selection picked in the drawing, commands select with the second argument
            // false.
            m_browserControl.ViewModel.SetSelectedBlock(blockDefId, false);
        }

        /// <summary>
        /// Get or set the active block which has warning or error when saving/associating.
        /// </summary>
        public BlockBrowserNodeViewModel ActiveBlock
        {
            get { return (m_browserControl == null || m_browserControl.ViewModel == null) ? null : m_browserControl.ViewModel.ActiveBlock; }
            // The setter does nothing when no view model exists, so an assignment before the
            // palette is built is lost.
            set { if (m_browserControl != null && m_browserControl.ViewModel != null) m_browserControl.ViewModel.ActiveBlock = value; }
        }

        public void SetPreviewTypeWarning()
        {
            if (m_browserControl == null || m_browserControl.ViewModel == null)
            {
                return;
            }

            // Silently skipped when the view model is missing, as with the other command entry
            // points.
            m_browserControl.ViewModel.PreviewType = BlockBrowserPreviewType.NoBlockWarning;
        }
        #endregion

        private void RefreshByActiveDocument()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // A null MdiActiveDocument (no drawing open) reaches OnRefresh and leaves the browser
            // with no view model.
            OnRefresh(doc);
        }

        private bool NeedtoNotify()
        {
            // ShouldBeVisible comes from the base palette set; all three checks must pass before
            // forwarding, since forwarded calls dereference the control and its view model.
            if (!ShouldBeVisible() || m_browserControl == null || m_browserControl.ViewModel == null)
            {
                return false;
            }

            return true;
        }
    }
}
