/*
 * Runs a batch-publish dialog: the user picks a folder of drawings and a destination, a tree of
 * folder, file and block view models is built from that folder, and the OK command validates and
 * publishes the checked blocks. Setting DwgLocation, or changing the publish target through the
 * destination command, rebuilds Folders through BuildViewModel. A change to the excluded-blocks
 * list reapplies the filters to the existing tree instead of rebuilding it. OkExecute saves the
 * exclusion list, collects the checked blocks, validates asset names (filling each block's
 * TargetOverride along the way), opens each distinct drawing once, tags every block definition as
 * an asset and hands the gathered assets to ACADAssetPublisher. The view supplies GetFolder,
 * GetDestination, CloseView and ValidationReport; ExcludedViewModel and PublishContext must be set
 * before BuildViewModel or OkExecute read them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Utility;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Factory.Core.AssetService.Objects;
using System.IO;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    class BatchPublishViewModel : ObservableObject, IDisposable
    {
        #region Constructors
        public BatchPublishViewModel()
        {
            // Asks the view for a folder, starting from the current location; the assignment goes
            // through the DwgLocation setter, which rebuilds the tree. Nothing happens when
            // GetFolder is null.
            DwgLocationCommand = new RelayCommand(() =>
            {
                if (GetFolder != null)
                {
                    DwgLocation = GetFolder(DwgLocation);
                }
            });

            OkCommand = new RelayCommand(OkExecute);

            Folders = new ObservableCollection<BatchPublishFolderViewModel>();
            previewType = BlockBrowserPreviewType.None;
            
            extrusionHeight = 0;

            // Set up Publish Destination initial settings
            PublishDestinationViewModel = new PublishDestinationViewModel(new PublishContext());
            PublishDestinationViewModel.ShowAssets = false;
            PublishDestinationViewModel.PublishTarget = PublishTargetType.LocalFileSystem;
            PublishDestinationViewModel.Shared = false;
            // The destination view model is given LogUserIn as its login callback.
            PublishDestinationViewModel.LogUserIn = LogUserIn;
            // Kept equal to the destination view model's target, so the destination command can
            // detect a change by comparing the two.
            PublishTarget = PublishTargetType.LocalFileSystem;

            // The destination text starts as the relative path of the default target category.
            PublishDestination = PublishDestinationViewModel.TargetCategoryRelativePath;

            PublishDestinationCommand = new RelayCommand(() =>
            {
                if (GetDestination != null)
                {
                    PublishDestination = GetDestination(PublishDestination, PublishDestinationViewModel);

                    // A target switch changes whether BuildViewModel looks for assets, so the tree
                    // is rebuilt; a new destination on the same target only updates the text.
                    if (PublishDestinationViewModel.PublishTarget != PublishTarget)
                    {
                        PublishTarget = PublishDestinationViewModel.PublishTarget;
                        BuildViewModel();
                    }
                }
            });
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Callbacks supplied by the view; each is skipped while null. ValidationReport receives
        /// the collision or republish message built in ValidateAssetNames.
        /// </summary>
        public Action CloseView;

        public Action<string> ValidationReport;

        /// <summary>
        /// Window handle passed to the login call in LogUserIn.
        /// </summary>
        public IntPtr ViewHandle { get; set; }

        public ObservableCollection<BatchPublishFolderViewModel> Folders { get; private set; }

        public BatchPublishItemViewModel SelectedItem
        {
            get { return selectedItem; }
            // Copies the item's Thumbnail and PreviewType into this view model's own notifying
            // properties so the preview pane updates; no change notification is raised for
            // SelectedItem itself.
            set
            {
                selectedItem = value;
                Thumbnail = selectedItem.Thumbnail;
                PreviewType = selectedItem.PreviewType;
            }
        }
        private BatchPublishItemViewModel selectedItem;

        public ImageSource Thumbnail
        {
            get { return thumbnail; }
            set { thumbnail = value; OnPropertyChanged("Thumbnail"); }
        }
        private ImageSource thumbnail;

        public BlockBrowserPreviewType PreviewType
        {
            get { return previewType; }
            set
            {
                previewType = value;
                OnPropertyChanged("PreviewType");
            }
        }
        private BlockBrowserPreviewType previewType;

        public ICommand DwgLocationCommand { get; private set; }

        public Func<string, string> GetFolder { get; set; }

        public string DwgLocation
        {
            get { return dwgLocation; }
            // Every assignment rebuilds the tree, even when the value is unchanged.
            set { dwgLocation = value; OnPropertyChanged("DwgLocation"); BuildViewModel(); }
        }
        private string dwgLocation;

        public ICommand PublishDestinationCommand { get; private set; }

        public Func<string, PublishDestinationViewModel, string> GetDestination { get; set; }

        private PublishDestinationViewModel PublishDestinationViewModel { get; set; }

        public string PublishDestination
        {
            get { return publishDestination; }
            set { publishDestination = value; OnPropertyChanged("PublishDestination"); }
        }
        private string publishDestination;

        public double ExtrusionHeight
        {
            get { return extrusionHeight; }
            set { extrusionHeight = value; OnPropertyChanged("ExtrusionHeight"); }
        }
        private double extrusionHeight;

        private PublishTargetType PublishTarget { get; set; }

        public ExcludedBlocksViewModel ExcludedViewModel
        {
            get { return excludedViewModel; }
            set
            {
                excludedViewModel = value;
                // Replaces any handler set earlier on that list. On each list change every root
                // folder reapplies the filters, and the default collection view is refreshed so
                // bound controls show the filtered tree.
                excludedViewModel.ListChanged = () =>
                {

                    using (new WaitCursor())
                    {
                        foreach (BatchPublishFolderViewModel folder in Folders)
                        {
                            folder.ApplyFilters(ExcludedViewModel.BlockList);
                        }

                        System.Windows.Data.CollectionViewSource.GetDefaultView(Folders).Refresh();
                    }
                };
            }
        }
        private ExcludedBlocksViewModel excludedViewModel;

        public ACADPublishContext PublishContext { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Propagates the check state to each root folder, which passes it on to its own items.
        /// </summary>
        public void SelectAll(bool selectAll)
        {
            foreach (BatchPublishFolderViewModel folder in this.Folders)
            {
                folder.SelectAll(selectAll);
            }
        }
        #endregion

        #region Events
        public event EventHandler PublishStarted;
        #endregion

        #region Commands
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// Computes the publish subfolder for a block from its drawing's location below
        /// DwgLocation. Example: DwgLocation C:\Dwgs, block file C:\Dwgs\Sub\Pump.dwg gives root
        /// C:\Dwgs\, relative path Sub/Pump.dwg and folder Sub; for a local target and a
        /// non-model-space block this becomes Sub\Pump, joined to TargetCategoryPath. A file
        /// directly in the root gives Pump locally, but an empty override for other targets.
        /// </summary>
        private string GetTargetOverride(BatchPublishBlockViewModel blockViewModel)
        {
            string blockPath = blockViewModel.PathName;
            string dwgLocationRoot = this.DwgLocation;
            // The trailing separator makes Uri treat the root as a directory; without it
            // MakeRelativeUri would resolve against the parent folder and the relative path would
            // include the root's own name.
            if (dwgLocationRoot.Length > 0 && dwgLocationRoot[dwgLocationRoot.Length - 1] != Path.DirectorySeparatorChar)
            {
                dwgLocationRoot += Path.DirectorySeparatorChar;
            }
            Uri sourceFolderUri = new Uri(dwgLocationRoot);
            Uri pathUri = new Uri(blockPath);
            string relativePath = sourceFolderUri.MakeRelativeUri(pathUri).ToString();

            if (relativePath == null)
            {
                relativePath = string.Empty;
            }
            // MakeRelativeUri escapes characters such as spaces (%20), so the path is unescaped
            // before being used as a folder name.
            relativePath = Uri.UnescapeDataString(relativePath);

            string assetSubFolder = Path.GetDirectoryName(relativePath);

            if (this.PublishTarget == PublishTargetType.LocalFileSystem && !blockViewModel.IsModelSpace)
            {
                assetSubFolder = Path.Combine(assetSubFolder, Path.GetFileNameWithoutExtension(blockPath));
            }

            // An empty override leaves the block to be published to the default destination.
            string targetOverride = string.Empty;
            if (!string.IsNullOrWhiteSpace(assetSubFolder))
            {
                targetOverride = Path.Combine(this.PublishDestinationViewModel.TargetCategoryPath, assetSubFolder);
            }

            return targetOverride;
        }

        private void OkExecute()
        {
            // The exclusion list is persisted before validation, so it is saved even when the
            // publish is then refused.
            ContentSettings contentSettings = new ContentSettings(ContentSettings.CurrentSettings);
            contentSettings.BatchPublishBlocksToExclude = this.ExcludedViewModel.DelimitedList;
            ContentSettings.UpdateContentSettings(contentSettings);

            List<BatchPublishBlockViewModel> blockList = new List<BatchPublishBlockViewModel>();

            // BuildViewModel adds at most one root folder, so Folders[0] is the whole tree.
            if (Folders.Count > 0)
            {
                CollectBlocks(Folders[0], blockList);
            }

            // Validation also fills each block's TargetOverride, which the loop below copies into
            // the asset; it must run first. On failure the dialog stays open and nothing is
            // published.
            if (!ValidateAssetNames(blockList))
            {
                return;
            }

            // The view is closed and PublishStarted raised only after validation has passed.
            if (CloseView != null)
            {
                CloseView();
            }

            if (PublishStarted != null)
            {
                this.PublishStarted(this, null);
            }

            // set up asset publisher
            this.PublishContext.PublishTargetType = this.PublishDestinationViewModel.PublishTarget;
            this.PublishContext.TargetDataSource = this.PublishDestinationViewModel.TargetDataSource;
            this.PublishContext.TargetCategoryPath = this.PublishDestinationViewModel.TargetCategoryPath;
            this.PublishContext.Shared = this.PublishDestinationViewModel.Shared;
            this.PublishContext.ReplaceBlocks = false;

            // loop through files 
            // -- set ExtrudeHeight
            // -- set name
            // publish 
            Dictionary<string, Database> databases = new Dictionary<string, Database>();
            int blockCount = blockList.Count;
            for (int iBlock = 0; iBlock < blockCount; ++iBlock)
            {
                var blockViewModel = blockList[iBlock];

                // If the block is a model (not a block) being published, then convert it into a block in 
                // a temp file and change the path to the temp file.
                if (blockViewModel.IsModelSpace)
                {
                    // Runs before the cache lookup so the lookup and read below use the path set
                    // by the conversion.
                    blockViewModel.ConvertModelSpaceToBlockInTempFile();
                }

                Database db = null;
                if (databases.ContainsKey(blockViewModel.PathName))
                {
                    db = databases[blockViewModel.PathName];
                }
                else
                {
                    // Side database with no default drawing and no associated document, filled
                    // only by ReadDwgFile.
                    db = new Database(false, true);
                    db.ReadDwgFile(blockViewModel.PathName, FileOpenMode.OpenForReadAndAllShare, true, null);
                    databases.Add(blockViewModel.PathName, db);
                }

                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    ObjectId blockDefId = db.BlockTableId;
                    BlockTable blockTable = (BlockTable)blockDefId.GetObject(OpenMode.ForRead);
                    // The block definition is found by its name in the drawing's block table.
                    BlockTableRecord blockDef = (BlockTableRecord)blockTable[blockViewModel.Name].GetObject(OpenMode.ForRead);

                    AssetBlockViewModel assetViewModel = new AssetBlockViewModel(blockDef);
                    assetViewModel.AssetName = blockViewModel.AssetName;
                    // The height is stored as text, using the current culture's number format.
                    assetViewModel.ExtrusionHeight = this.extrusionHeight.ToString();
                    assetViewModel.IsAsset = true;
                    assetViewModel.PublishDestinationOverride = blockViewModel.TargetOverride;

                    // Save is called inside the transaction, which is committed once the asset has
                    // been added to the publish context.
                    assetViewModel.Save();

                    this.PublishContext.Assets.Add(new ACADAssetPublishData(assetViewModel));

                    transaction.Commit();
                }
            }

            // Publishes every asset gathered in PublishContext.Assets in one call.
            ACADAssetPublisher publisher = new ACADAssetPublisher(this.PublishContext);
            publisher.PublishAssets();

            foreach (var database in databases)
            {
                database.Value.Dispose();
            }
        }

        /// <summary>
        /// Depth-first walk of the tree: folders recurse into their children in order, files add
        /// only blocks whose ShouldPublish is true, and other item types add nothing.
        /// </summary>
        private void CollectBlocks(BatchPublishItemViewModel viewModel, List<BatchPublishBlockViewModel> blockList)
        {
            BatchPublishFolderViewModel folderViewModel = viewModel as BatchPublishFolderViewModel;
            if (folderViewModel != null)
            {
                foreach (var itemViewModel in folderViewModel.Children)
                {
                    CollectBlocks(itemViewModel, blockList);
                }
            }
            else
            {
                BatchPublishFileViewModel fileViewModel = viewModel as BatchPublishFileViewModel;
                if (fileViewModel != null)
                {
                    foreach (BatchPublishBlockViewModel blockViewModel in fileViewModel.Blocks)
                    {
                        if (blockViewModel.ShouldPublish)
                        {
                            blockList.Add(blockViewModel);
                        }
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Does nothing when DwgLocation is null or not an existing directory, so the previous tree
        /// stays shown.
        /// </summary>
        private void BuildViewModel()
        {
            if (Directory.Exists(DwgLocation))
            {
                using (new WaitCursor())
                {
                    Folders.Clear();

                    // Look for assets if publish target is local file system or catalog otherwise
                    bool lookForAssets = (this.PublishTarget == PublishTargetType.LocalFileSystem);
                    BatchPublishFolderViewModel folderViewModel =
                        new BatchPublishFolderViewModel(DwgLocation, ExcludedViewModel.BlockList, lookForAssets);

                    // Do not show empty folders
                    if (folderViewModel.Children.Count > 0)
                    {
                        Folders.Add(folderViewModel);
                    }
                }
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            PublishDestinationViewModel.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Returns true only when login succeeds and a non-blank user id is then available. The
        /// terms-of-use flag is set when the user has accepted them and is never cleared here.
        /// </summary>
        private bool LogUserIn()
        {
            bool logIn = false;

            // The switcher is held only around the Login call and is disposed as soon as it
            // returns.
            using (new LoadUserCloudAssetsOnLogInSwitcher(false))
            {
                logIn = FactoryCore.UserIdentity.Login(this.ViewHandle);
            }
            if (logIn)
            {
                if (string.IsNullOrWhiteSpace(FactoryCore.UserIdentity.UserId))
                {
                    // Prevent setting 'TermsOfUseAccepted' below if UserId is missing.
                    // Set to false to indicate publish authentication failed.
                    logIn = false;
                }
                // Determine if the terms of use have been accepted
                else if (TermsOfUseUtil.IsTermsOfUseAccepted(FactoryCore.UserIdentity.UserId))
                {
                    this.PublishDestinationViewModel.TermsOfUseAccepted = true;
                }
            }

            return logIn;
        }

        /// <summary>
        /// Rejects the publish when two checked blocks map to the same key or when an asset already
        /// exists at its destination; collisions are reported first and alone. Key example:
        /// C:\Dwgs\Sub\Pump.dwg with asset Motor gives C:\Dwgs\Sub\Pump\Motor locally but
        /// C:\Dwgs\Sub\Motor otherwise, so for other targets two drawings in one folder collide on
        /// equal asset names. Keys are compared case-sensitively.
        /// </summary>
        private bool ValidateAssetNames(List<BatchPublishBlockViewModel> blockList)
        {
            HashSet<string> hashSet = new HashSet<string>();
            List<string> badNames = new List<string>();
            List<string> publishedNames = new List<string>();

            foreach (var viewModel in blockList)
            {
                viewModel.TargetOverride = GetTargetOverride(viewModel);

                string tempName = string.Empty;
                if (PublishTarget == PublishTargetType.LocalFileSystem)
                {
                    tempName = Path.Combine(Path.GetDirectoryName(viewModel.PathName), Path.GetFileNameWithoutExtension(viewModel.PathName), viewModel.AssetName);
                }
                else
                {
                    tempName = Path.Combine(Path.GetDirectoryName(viewModel.PathName), viewModel.AssetName);
                }

                // A block whose key repeats is listed as a collision and is not also checked for
                // an existing publication.
                if (!hashSet.Add(tempName))
                {
                    // Reported names take the form drawing name then asset name, for example
                    // Pump\Motor.
                    badNames.Add(Path.Combine(Path.GetFileNameWithoutExtension(viewModel.PathName), viewModel.AssetName));
                }
                else if (this.IsPublished(viewModel))
                {
                    publishedNames.Add(Path.Combine(Path.GetFileNameWithoutExtension(viewModel.PathName), viewModel.AssetName));
                }
            }

            if (badNames.Count > 0)
            {
                StringBuilder badNamesStr = new StringBuilder();
                // The singular or plural warning text is chosen by the count, and each name
                // follows on its own indented line.
                badNamesStr.Append(badNames.Count == 1 ? Resources.PublishAsset_AssetNameCollision_Warning1 : Resources.PublishAsset_AssetNameCollision_Warning2);
                badNamesStr.Append("\n");

                foreach (string badName in badNames)
                {
                    badNamesStr.Append("\n\t").Append(badName);
                }

                if (ValidationReport != null)
                {
                    ValidationReport(badNamesStr.ToString());
                }

                return false;
            }

            if (publishedNames.Count > 0)
            {
                StringBuilder publishedNamesStr = new StringBuilder();
                publishedNamesStr.Append(publishedNames.Count == 1 ? Resources.PublishAsset_Republish_Warning3 : Resources.PublishAsset_Republish_Warning4);
                publishedNamesStr.Append("\n");

                foreach (string publishedName in publishedNames)
                {
                    publishedNamesStr.Append("\n\t").Append(publishedName);
                }

                if (ValidationReport != null)
                {
                    ValidationReport(publishedNamesStr.ToString());
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Locally, an asset counts as published when Family.xml exists at &lt;TargetOverride or
        /// PublishDestination&gt;\&lt;AssetName&gt;, e.g. C:\Out\Sub\Pump\Motor\Family.xml. For
        /// other targets the asset name is looked up as a family under the data source's root
        /// category.
        /// </summary>
        private bool IsPublished(BatchPublishBlockViewModel block)
        {
            bool isPublished = false;

            if (PublishTarget == PublishTargetType.LocalFileSystem)
            {
                if (File.Exists(Path.Combine(!string.IsNullOrWhiteSpace(block.TargetOverride) ? block.TargetOverride : PublishDestination, block.AssetName, "Family.xml")))
                {
                    isPublished = true;
                }
            }
            else
            {
                var category = PublishDestinationViewModel.TargetDataSource.RootCategory;
                Category categoryOut;
                if (category.GetFamilyByName(block.AssetName, out categoryOut) != null)
                {
                    isPublished = true;
                }
            }

            return isPublished;
        }
        #endregion
    }
}
