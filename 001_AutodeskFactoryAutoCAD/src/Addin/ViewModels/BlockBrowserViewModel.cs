/*
 * Lists the publishable block definitions of one drawing, sorted by name, and tracks the selected
 * block and the active block. The block-editor callbacks keep the list in step when definitions
 * are erased, appended or modified. A selection made in the list highlights the block in the
 * drawing, while SetSelectedBlock with the graphics flag selects without highlighting. When
 * nothing is selected, SelectedBlock falls back to the active block.
 */
using System;
using System.Collections.Generic;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

using System.Windows.Input;

using Autodesk.Factory.AutoCAD.Addin.Utilities;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    sealed class BlockBrowserViewModel : ObservableObject
    {
        #region Constructors
        public BlockBrowserViewModel(Database db)
        {
            SelectedFromBlockBrowser = false;
            SelectedFromGraphics = false;

            m_database = db;

            // Only reads are needed, so a read-only pass over the block table in an open-close
            // transaction is enough.
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId itRecordId in (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))
                {
                    BlockTableRecord blockDef =
                        (BlockTableRecord)tr.GetObject(itRecordId, OpenMode.ForRead);

                    // Only definitions that AssetBuilderUtil accepts as publishable appear in the
                    // list.
                    if (!AssetBuilderUtil.BlockCanBePublished(blockDef))
                        continue;

                    m_Blocks.Add(new BlockBrowserNodeViewModel(blockDef));
                }
                tr.Commit();
            }

            // Sorted with string.CompareTo, which compares by the current culture; the callbacks
            // re-sort the same way after each append or rename.
            m_Blocks.Sort((x, y) =>
                x.BlockName.CompareTo(y.BlockName)
                );

            // Goes through the setter, which raises change notifications; the setter changes
            // PreviewType only for a non-null block, so the preview type is reset explicitly.
            SelectedBlock = null;
            PreviewType = BlockBrowserPreviewType.None;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// For exposing the precontent UI lists to the client.
        /// </summary>
        public List<BlockBrowserNodeViewModel> BlockList { get { return m_Blocks; } }

        public bool SelectedFromBlockBrowser { get; private set; }

        public bool SelectedFromGraphics { get; private set; }

        public BlockBrowserNodeViewModel SelectedBlock
        {
            get 
            {
                // With no explicit selection the active block is returned, but m_SelectedBlock
                // itself stays null.
                if (null == m_SelectedBlock && null != m_ActiveBlock)
                {
                    return m_ActiveBlock;
                }
                
                return m_SelectedBlock; 
            }
            set 
            {
                // SelectedFromBlockBrowser is true only while this setter runs for a list
                // selection, so handlers of the notifications raised here can tell where the
                // selection came from.
                if (!SelectedFromGraphics)
                {
                    SelectedFromBlockBrowser = true;
                }

                m_SelectedBlock = value;

                OnPropertyChanged("SelectedBlock");
                OnPropertyChanged("BlockNamePreview");

                if (null != m_SelectedBlock)
                {
                    PreviewType = BlockBrowserPreviewType.BlockPreview;
                    // A graphics selection already shows the block in the drawing, so highlighting
                    // happens only for list selections. Clearing the selection leaves PreviewType
                    // unchanged.
                    if (!SelectedFromGraphics)
                    {
                        AssetBlockViewModel.HighlightBlock(SelectedBlock.BlockDefId);
                    }
                }

                if (!SelectedFromGraphics)
                {
                    SelectedFromBlockBrowser = false;
                }
            }
        }

        public BlockBrowserNodeViewModel ActiveBlock
        {
            get { return m_ActiveBlock; }
            set { m_ActiveBlock = value; OnPropertyChanged("ActiveBlock"); }
        }

        /// <summary>
        /// Preview = SelectedBlock.BlockName + ' preview'
        /// </summary>
        public string BlockNamePreview
        {
            get
            {
                // Unlike the SelectedBlock getter, the active block is used only while its
                // IsActive flag is set.
                if (null == m_SelectedBlock && null != m_ActiveBlock && m_ActiveBlock.IsActive)
                {
                    return m_ActiveBlock.BlockNamePreview;
                }

                if (null == m_SelectedBlock)
                {
                    return Properties.Resources.BlockBrowser_BlockPreview;    // if no block selected use the block editor title
                }
                else
                {
                    return m_SelectedBlock.BlockNamePreview;  // block selected use blockname + ' preview'
                }
            }
        }


        public BlockBrowserPreviewType PreviewType
        {
            get { return m_previewType; }
            set
            {
                m_previewType = value;
                OnPropertyChanged("PreviewType");
            }
        }
        #endregion

        #region ICommand Members
        public ICommand EnterAssetBuilderCommand
        {
            get
            {
                // A new command object is created on every read.
                return new RelayCommand(AssetBuilderUtil.DoEnterAssetBuilderCommand);
            }
        }
        #endregion

        #region BlockEditor callbacks
        /// <summary>
        /// Returns false when the block is not in the list. The erased node is compared with
        /// SelectedBlock, which may be the active-block fallback; a match hides the preview but
        /// does not clear the selection.
        /// </summary>
        public bool OnBlockDefinitionErased(BlockTableRecord blockDef)
        {
            // Find the corresponding viewModel
            BlockBrowserNodeViewModel viewModel =
                m_Blocks.Find(p => p.BlockDefId == blockDef.ObjectId);

            if (null == viewModel)
                return false;

            m_Blocks.Remove(viewModel);

            if (viewModel == SelectedBlock)
                PreviewType = BlockBrowserPreviewType.None;

            return true;
        }

        public bool OnBlockDefinitionAppended(BlockTableRecord blockDef)
        {
            // Unpublishable definitions are ignored and false is returned; true means the list
            // gained a node.
            if (!AssetBuilderUtil.BlockCanBePublished(blockDef))
                return false;

            m_Blocks.Add(new BlockBrowserNodeViewModel(blockDef));

            m_Blocks.Sort((x, y) =>
                x.BlockName.CompareTo(y.BlockName)
                );

            return true;
        }

        /// <summary>
        /// A rename updates the name, re-sorts and returns true without refreshing publish state;
        /// any other change refreshes publish and 3D state from the asset data and returns false.
        /// So true means the list order or names changed.
        /// </summary>
        public bool OnBlockDefinitionModified(BlockTableRecord blockDef)
        {
            // Find the corresponding viewModel
            BlockBrowserNodeViewModel viewModel =
                m_Blocks.Find(p => p.BlockDefId == blockDef.ObjectId);

            if (null == viewModel)
                return false;

            // Attributes
            if (viewModel.BlockName != blockDef.Name)
            {
                viewModel.BlockName = blockDef.Name;
                if (viewModel == m_SelectedBlock)
                {
                    OnPropertyChanged("BlockNamePreview");
                }
                m_Blocks.Sort((x, y) =>
                    x.BlockName.CompareTo(y.BlockName)
                    );

                return true;
            }

            Factory.Core.AssetPublish.Objects.ACADAssetData assetData = null;
            try
            {
                assetData = ACADAssetPublishUtils.GetAssetDataFromBlock(blockDef, true);
            }
            catch (Exception)
            {
                assetData = null;
            }

            if (assetData != null)
            {
                viewModel.LastPublishDestination = assetData.LastPublishDestination;
                viewModel.WasPublished = !string.IsNullOrEmpty(viewModel.LastPublishDestination);

                viewModel.Associate3DPath = assetData.Associate3DPath;
                viewModel.Has3DAssociated = !string.IsNullOrEmpty(viewModel.Associate3DPath);
            }
            else
            {
                viewModel.LastPublishDestination = string.Empty;
                viewModel.WasPublished = false;

                viewModel.Associate3DPath = string.Empty;
                viewModel.Has3DAssociated = false;
            }

            return false;
        }

        #endregion

        #region Data Members
        /// <summary>
        /// Source of blocks
        /// </summary>
        private readonly List<BlockBrowserNodeViewModel> m_Blocks = new List<BlockBrowserNodeViewModel>();

        private Database m_database;

        private BlockBrowserNodeViewModel m_SelectedBlock;

        private BlockBrowserNodeViewModel m_ActiveBlock;

        private BlockBrowserPreviewType m_previewType;
        #endregion

        
                
        /// <summary>
        /// A null id, or an id not in the list, clears the selection. With the graphics flag set,
        /// SelectedFromGraphics is raised only around the setter call, so the setter skips
        /// highlighting and leaves SelectedFromBlockBrowser unchanged.
        /// </summary>
        public void SetSelectedBlock(ObjectId blockDefId, bool bSelectedFromGraphics = false)
        {
            BlockBrowserNodeViewModel blockViewModel = null;
            if (!blockDefId.IsNull)
            {
                blockViewModel = m_Blocks.Find(p => p.BlockDefId == blockDefId);
            }

            if (bSelectedFromGraphics)
            {
                SelectedFromGraphics = true;
            }
            SelectedBlock = blockViewModel;
            if (bSelectedFromGraphics)
            {
                SelectedFromGraphics = false;
            }
        }
    }
}
