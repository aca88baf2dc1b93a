/*
 * Code-behind for a block browser list. Unity injects its view model through the Dependency
 * property, which also makes it the DataContext. Notices that a block definition was erased,
 * appended or modified go to the view model, and the list redraws only when the view model returns
 * true. Publish and 3D-file association events find the matching node in the view model's
 * BlockList by block definition id and update its path. The WasPublished and Has3DAssociated flags
 * follow from whether that path is empty. Double-clicking a row starts the asset builder command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.AutoCAD.DatabaseServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Unity;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
	/// <summary>
	/// Interaction logic for BlockBrowserControl.xaml
	/// </summary>
	internal partial class BlockBrowserControl : UserControl
	{
        private BlockBrowserViewModel m_viewModel;

        #region Properties

        /// <summary>
        /// Assigning the view model also replaces the DataContext, so the XAML bindings follow the
        /// new instance.
        /// </summary>
        [Dependency]
        public BlockBrowserViewModel ViewModel
        {
            get { return m_viewModel; }
            set
            {
                m_viewModel = value;
                DataContext = m_viewModel;
            }
        }

        #endregion Properties

        #region Constructor

		public BlockBrowserControl()
		{
			InitializeComponent();
		}


        #endregion

        #region Protected Methods

        protected void OnMouseDoubleClick(object sender, EventArgs args)
        {
            // Only double-clicks on rows start the command; double-clicks elsewhere are ignored.
            if (sender is DataGridRow)
            {
                AssetBuilderUtil.DoEnterAssetBuilderCommand();
            }
        }

        #endregion Protected Methods

        #region Private Methods

        private void RefreshBlockList()
        {
            // Refresh makes the view re-read its items, so changes in the view model's list show
            // up.
            blockList.Items.Refresh();
        }

        #endregion Private Methods

        #region Event handling

        public void OnBlockDefinitionErased(BlockTableRecord blockDef)
        {
            // The view model's return value decides whether the list is redrawn.
            if (ViewModel.OnBlockDefinitionErased(blockDef))
            {
                RefreshBlockList();
            }
        }

        public void OnBlockDefinitionAppended(BlockTableRecord blockDef)
        {
            if (ViewModel.OnBlockDefinitionAppended(blockDef))
            {
                RefreshBlockList();
            }
        }

        public void OnBlockDefinitionModified(BlockTableRecord blockDef)
        {
            if (ViewModel.OnBlockDefinitionModified(blockDef))
            {
                RefreshBlockList();
            }
        }

        public void OnAssetPublished(AssetPublishedEventArgs e)
        {
            foreach (var p in e.Assets)
            {
                // Failed publishes leave their nodes unchanged, and blocks with no node in the
                // list are skipped.
                if (p.Succeeded)
                {
                    var blockDefId = p.AssetBlockVM.BlockDefId;
                    var blockNode = ViewModel.BlockList.Find(x => x.BlockDefId == blockDefId);
                    if (blockNode != null)
                    {
                        blockNode.LastPublishDestination = p.AssetBlockVM.LastPublishDestination;
                        // A null or empty destination marks the block as not published.
                        blockNode.WasPublished = !string.IsNullOrEmpty(blockNode.LastPublishDestination);
                    }
                }
            }
        }

        public void OnFileAssociated(FileAssociatedEventArgs e)
        {
            var blockDefId = e.BlockDefID;
            // Find returns null when no node has this id, and then nothing changes.
            var blockNode = ViewModel.BlockList.Find(x => x.BlockDefId == blockDefId);
            if (blockNode != null)
            {
                blockNode.Associate3DPath = e.Associated3DModelPath;
                blockNode.Has3DAssociated = !string.IsNullOrEmpty(blockNode.Associate3DPath);
            }
        }
        #endregion Event handling
    }
}
