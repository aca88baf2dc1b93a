/*
 * Wraps one block definition for list binding, capturing its name, ids and its publish and
 * 3D-association state when constructed. The thumbnail is not cached up front: each read opens the
 * block definition again through its database. BlockBrowserViewModel creates these nodes and
 * updates their name and publish state when the definition changes.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

using Autodesk.AutoCAD.ApplicationServices;

using System.Windows.Media;
using Autodesk.AutoCAD.Windows.Data;


namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>
    /// Container for a BlockDefinition (blockName + blockId). 
    /// This is needed because untold headaches resulting from updating the ListboxItems in 
    /// UpdateBlockList resulted in removing/re-adding all the items.
    /// This shouldn't happen if we're binding UI list items to *this* type, which has a fixed
    /// blockId.
    /// </summary>
    sealed class BlockBrowserNodeViewModel : ObservableObject
    {
        #region Constructors
        /// <summary>
        /// Reads the stored asset data; an AutoCAD runtime exception while reading is treated the
        /// same as a block without asset data.
        /// </summary>
        public BlockBrowserNodeViewModel(BlockTableRecord blockDef)
        {
            BlockName = blockDef.Name;
            BlockDefId = blockDef.ObjectId;
            DictionaryId = blockDef.ExtensionDictionary;

            Factory.Core.AssetPublish.Objects.ACADAssetData assetData = null;
            try
            {
                assetData = ACADAssetPublishUtils.GetAssetDataFromBlock(blockDef, true);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                assetData = null;
            }

            if (assetData != null)
            {
                LastPublishDestination = assetData.LastPublishDestination;
                // A block counts as published exactly when it has a non-empty last publish
                // destination; the 3D flag is derived the same way from Associate3DPath.
                WasPublished = !string.IsNullOrEmpty(LastPublishDestination);
                Associate3DPath = assetData.Associate3DPath;
                Has3DAssociated = !string.IsNullOrEmpty(Associate3DPath);
            }
            else
            {
                WasPublished = false;
                Has3DAssociated = false;
            }

            
        }
        #endregion

        #region Data Members
        public string BlockName
        {
            get
            {
                return m_blockName;
            }
            set
            {
                m_blockName = value;
                // BlockNamePreview is recomputed here, so a rename also refreshes the preview
                // title, and both notifications are raised.
                BlockNamePreview = BlockName + " " + Resources.BlockBrowser_BlockPreview;
                OnPropertyChanged("BlockName");
                OnPropertyChanged("BlockNamePreview");
            }
        }
        private string m_blockName;

        /// <summary>
        /// BlockName with ' preview' appended
        /// </summary>
        public string BlockNamePreview { get; private set; }

        /// <summary>
        /// BlockTableRecord ObjectId (block definition).
        /// </summary>
        public ObjectId BlockDefId { get; private set; }

        /// <summary>
        /// Extension dictionary ObjectId
        /// </summary>
        public ObjectId DictionaryId { get; private set; }

        public ImageSource Thumbnail
        {
            get
            {
                // Each read opens an open-close transaction on the block's own database. The
                // record is opened with erased objects allowed, so an erased definition does not
                // throw; the image is refreshed only for a live block, otherwise the last stored
                // image, or null, is returned.
                Transaction tr = BlockDefId.Database.TransactionManager.StartOpenCloseTransaction();
                using (tr)
                {
                    BlockTableRecord btr =
                        tr.GetObject(BlockDefId, OpenMode.ForRead, true)
                        as BlockTableRecord;
                    if (btr != null && !btr.IsErased)
                    {
                        m_thumbnail = CMLContentSearchPreviews.GetBlockTRThumbnail(btr);
                    }
                    tr.Commit();
                }
                return m_thumbnail;
            }
            // A value set here is replaced on the next read whenever the block definition is still
            // live.
            set { m_thumbnail = value; OnPropertyChanged("Thumbnail"); }
        }
        private ImageSource m_thumbnail;

        public bool WasPublished
        {
            get { return m_bWasPublished; }
            set { m_bWasPublished = value; OnPropertyChanged("WasPublished"); }
        }
        private bool m_bWasPublished;

        public string LastPublishDestination
        {
            get { return m_lastPublishDestination; }
            set { m_lastPublishDestination = value; OnPropertyChanged("LastPublishDestination"); }
        }
        private string m_lastPublishDestination;

        public bool Has3DAssociated
        {
            get { return m_bHas3DAssociated; }
            set { m_bHas3DAssociated = value; OnPropertyChanged("Has3DAssociated"); }
        }
        private bool m_bHas3DAssociated;

        public string Associate3DPath
        {
            get { return m_associate3DPath; }
            set { m_associate3DPath = value; OnPropertyChanged("Associate3DPath"); }
        }
        private string m_associate3DPath;

        /// <summary>
        /// BlockBrowserViewModel uses the active block's preview title only while this is true.
        /// </summary>
        public bool IsActive
        {
            get { return m_isActive; }
            set { m_isActive = value; OnPropertyChanged("IsActive"); }
        }
        private bool m_isActive;
        #endregion
    }
}
