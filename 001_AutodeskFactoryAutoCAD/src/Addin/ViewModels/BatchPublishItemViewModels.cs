using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>An item of the batch publish tree: a folder, a drawing file or a block of one.</summary>
    internal abstract class BatchPublishItemViewModel : ObservableObject
    {
        protected BatchPublishItemViewModel(string name, string pathName)
        {
            Name = name;
            PathName = pathName;
        }

        /// <summary>The folder's, file's or block's name.</summary>
        public string Name { get; protected set; }

        /// <summary>The folder's or drawing file's full path (a block's: its drawing's).</summary>
        public string PathName { get; protected set; }

        public virtual BlockBrowserPreviewType PreviewType => BlockBrowserPreviewType.None;

        /// <summary>The item's preview image; none but a block's. (Not virtual: a WPF type in a virtual member's signature keeps the class from loading where WPF is missing.)</summary>
        public ImageSource Thumbnail => (this as BatchPublishBlockViewModel)?.ReadThumbnail();
    }

    /// <summary>
    /// A folder of drawings: its subfolders and drawing files (.dwg) that hold blocks to publish, those without any left
    /// out; the blocks whose names are excluded are not shown.
    /// </summary>
    internal class BatchPublishFolderViewModel : BatchPublishItemViewModel
    {
        public BatchPublishFolderViewModel(string folder, IEnumerable<string> excludedBlocks, bool lookForAssets)
            : base(Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), folder)
        {
            Children = new ObservableCollection<BatchPublishItemViewModel>();
            foreach (string subfolder in Directory.GetDirectories(folder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var folderViewModel = new BatchPublishFolderViewModel(subfolder, excludedBlocks, lookForAssets);
                if (folderViewModel.Children.Count > 0)
                    Children.Add(folderViewModel);
            }
            foreach (string file in Directory.GetFiles(folder, "*.dwg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var fileViewModel = new BatchPublishFileViewModel(file, excludedBlocks, lookForAssets);
                if (fileViewModel.Blocks.Count > 0)
                    Children.Add(fileViewModel);
            }
        }

        public ObservableCollection<BatchPublishItemViewModel> Children { get; private set; }

        /// <summary>Shows, in each drawing below, only the blocks whose names are not excluded.</summary>
        public void ApplyFilters(IEnumerable<string> excludedBlocks)
        {
            foreach (BatchPublishItemViewModel child in Children)
            {
                (child as BatchPublishFolderViewModel)?.ApplyFilters(excludedBlocks);
                (child as BatchPublishFileViewModel)?.ApplyFilters(excludedBlocks);
            }
        }

        /// <summary>Marks every block shown below to be published, or none.</summary>
        public void SelectAll(bool selectAll)
        {
            foreach (BatchPublishItemViewModel child in Children)
            {
                (child as BatchPublishFolderViewModel)?.SelectAll(selectAll);
                var file = child as BatchPublishFileViewModel;
                if (file != null)
                    foreach (BatchPublishBlockViewModel block in file.Blocks)
                        block.ShouldPublish = selectAll;
            }
        }
    }

    /// <summary>
    /// A drawing file and the blocks it can publish: its block definitions that may become assets (named, not a layout or an
    /// external reference, not an asset already); a drawing without any offers its model space (when it holds anything),
    /// named after the file. When assets are looked for, a block with asset data is offered under its asset name.
    /// </summary>
    internal class BatchPublishFileViewModel : BatchPublishItemViewModel
    {
        private readonly List<BatchPublishBlockViewModel> m_allBlocks = new List<BatchPublishBlockViewModel>();

        public BatchPublishFileViewModel(string dwgPath, IEnumerable<string> excludedBlocks, bool lookForAssets)
            : base(Path.GetFileName(dwgPath), dwgPath)
        {
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(dwgPath, FileOpenMode.OpenForReadAndAllShare, true, null);
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    var blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                    foreach (ObjectId id in blockTable)
                    {
                        var blockDef = (BlockTableRecord)transaction.GetObject(id, OpenMode.ForRead);
                        if (!AssetBuilderUtil.BlockCanBePublished(blockDef))
                            continue;

                        ACADAssetData assetData = lookForAssets ? ACADAssetPublishUtils.GetAssetDataFromBlock(blockDef) : null;
                        string assetName = string.IsNullOrEmpty(assetData?.Name) ? blockDef.Name : assetData.Name;
                        m_allBlocks.Add(new BatchPublishBlockViewModel(blockDef.Name, dwgPath, assetName, false));
                    }

                    var modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    if (m_allBlocks.Count == 0 && modelSpace.Cast<ObjectId>().Any())
                    {
                        string name = Path.GetFileNameWithoutExtension(dwgPath);
                        m_allBlocks.Add(new BatchPublishBlockViewModel(BlockTableRecord.ModelSpace, dwgPath, name, true));
                    }
                    transaction.Commit();
                }
            }

            Blocks = new ObservableCollection<BatchPublishBlockViewModel>();
            ApplyFilters(excludedBlocks);
        }

        /// <summary>The blocks shown (those not excluded).</summary>
        public ObservableCollection<BatchPublishBlockViewModel> Blocks { get; private set; }

        /// <summary>Shows the blocks whose names are not excluded (case ignored); a block hidden is not published.</summary>
        public void ApplyFilters(IEnumerable<string> excludedBlocks)
        {
            var excluded = new HashSet<string>(excludedBlocks ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            Blocks.Clear();
            foreach (BatchPublishBlockViewModel block in m_allBlocks)
            {
                if (excluded.Contains(block.Name))
                    block.ShouldPublish = false;
                else
                    Blocks.Add(block);
            }
        }
    }

    /// <summary>
    /// A block of a drawing file to publish as an asset (or the drawing's model space), under its asset name, to its
    /// target category (none: the destination chosen for all).
    /// </summary>
    internal class BatchPublishBlockViewModel : BatchPublishItemViewModel
    {
        private string m_assetName;
        private bool m_shouldPublish = true;

        public BatchPublishBlockViewModel(string name, string pathName, string assetName, bool isModelSpace)
            : base(name, pathName)
        {
            m_assetName = assetName;
            IsModelSpace = isModelSpace;
        }

        public string AssetName
        {
            get { return m_assetName; }
            set { m_assetName = value; OnPropertyChanged(nameof(AssetName)); }
        }

        public bool ShouldPublish
        {
            get { return m_shouldPublish; }
            set { m_shouldPublish = value; OnPropertyChanged(nameof(ShouldPublish)); }
        }

        /// <summary>Whether the item is the drawing's model space rather than a block.</summary>
        public bool IsModelSpace { get; private set; }

        /// <summary>The category the asset is published to instead of the destination chosen for all; empty for that one.</summary>
        public string TargetOverride { get; set; }

        public override BlockBrowserPreviewType PreviewType => BlockBrowserPreviewType.BlockPreview;

        /// <summary>The block's preview, read from its drawing.</summary>
        internal ImageSource ReadThumbnail()
        {
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(PathName, FileOpenMode.OpenForReadAndAllShare, true, null);
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    var blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var blockDef = (BlockTableRecord)transaction.GetObject(blockTable[Name], OpenMode.ForRead);
                    return Autodesk.AutoCAD.Windows.Data.CMLContentSearchPreviews.GetBlockTRThumbnail(blockDef);
                }
            }
        }

        /// <summary>
        /// Copies the model space's entities into a block named after the asset, in a new drawing of the same units saved to
        /// a temporary file; the item becomes that block of that file.
        /// </summary>
        public void ConvertModelSpaceToBlockInTempFile()
        {
            string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
            using (Database source = new Database(false, true))
            using (Database target = new Database(true, true))
            {
                source.ReadDwgFile(PathName, FileOpenMode.OpenForReadAndAllShare, true, null);
                target.Insunits = source.Insunits;

                ObjectIdCollection entityIds = new ObjectIdCollection();
                using (Transaction transaction = source.TransactionManager.StartTransaction())
                {
                    var blockTable = (BlockTable)transaction.GetObject(source.BlockTableId, OpenMode.ForRead);
                    foreach (ObjectId id in (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                        entityIds.Add(id);
                    transaction.Commit();
                }

                ObjectId blockId;
                using (Transaction transaction = target.TransactionManager.StartTransaction())
                {
                    var blockTable = (BlockTable)transaction.GetObject(target.BlockTableId, OpenMode.ForWrite);
                    var blockDef = new BlockTableRecord { Name = AssetName };
                    blockId = blockTable.Add(blockDef);
                    transaction.AddNewlyCreatedDBObject(blockDef, true);
                    transaction.Commit();
                }

                source.WblockCloneObjects(entityIds, blockId, new IdMapping(), DuplicateRecordCloning.Ignore, false);
                target.SaveAs(tempFile, DwgVersion.Current);
            }

            PathName = tempFile;
            Name = AssetName;
        }
    }
}
