using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>
    /// The publishing of asset blocks (the block chosen to create an asset from) to the destination the user picks. Once
    /// the choices are validated the blocks to publish are published through the publish context; the browsers hear of
    /// the assets each publish has ended.
    /// </summary>
    internal class PublishAssetViewModel : IDisposable
    {
        public static event EventHandler<AssetPublishedEventArgs> AssetPublished;

        private bool m_isValidated;

        public PublishAssetViewModel(CreateAssetViewModel createAssetViewModel)
        {
            BlockList = new ObservableCollection<AssetBlockViewModel>();
            if (createAssetViewModel.SelectedBlock != null)
                BlockList.Add(createAssetViewModel.SelectedBlock);

            PublishDestinationViewModel = new PublishDestinationViewModel(new PublishContext());
            PublishDestinationViewModel.LogUserIn = () => FactoryCore.UserIdentity != null && FactoryCore.UserIdentity.Login(ViewHandle);
        }

        /// <summary>The blocks that may be published, each marked to be published or not.</summary>
        public ObservableCollection<AssetBlockViewModel> BlockList { get; private set; }

        public PublishDestinationViewModel PublishDestinationViewModel { get; private set; }

        /// <summary>The context the publish runs in (its assets, progress and outcome).</summary>
        public ACADPublishContext PublishContext { get; set; }

        /// <summary>The window of the publish view (the owner of the sign-in).</summary>
        public IntPtr ViewHandle { get; set; }

        /// <summary>Raised as a publish starts, before its assets are published.</summary>
        public event EventHandler PublishStarted;

        /// <summary>Whether the last publish was cancelled.</summary>
        public bool Canceled { get; private set; }

        /// <summary>Set once the view checked the user's choices: the blocks to publish are published then.</summary>
        public bool IsValidated
        {
            get { return m_isValidated; }
            set
            {
                m_isValidated = value;
                if (value)
                    Publish();
            }
        }

        public void SelectAllBlocks(bool select)
        {
            foreach (AssetBlockViewModel block in BlockList)
                block.IsPublish = select;
        }

        /// <summary>
        /// Takes the destination chosen into the publish context, and finds for each block to publish the family it was
        /// published as before at that destination (under its asset name): published again, that family gets a new version.
        /// </summary>
        public void ApplyChanges()
        {
            TakeDestination();
            foreach (AssetBlockViewModel block in BlocksToPublish)
                block.OriginalFamily = FindPublishedFamily(block.AssetName);
        }

        /// <summary>The new assets whose folder at the destination is there already (and would be overwritten).</summary>
        public List<string> GetAssetsWithFolderNameCollisions()
        {
            string categoryFolder = PublishContext.TargetCategoryLocalPath;
            return BlocksToPublish
                .Where(b => b.OriginalFamily == null && Directory.Exists(Path.Combine(categoryFolder, b.AssetName)))
                .Select(b => b.AssetName).ToList();
        }

        /// <summary>The assets published again (as a new version of their family).</summary>
        public List<string> GetRepublishedAssets() =>
            BlocksToPublish.Where(b => b.OriginalFamily != null).Select(b => b.AssetName).ToList();

        /// <summary>The assets published again as the same family as another block of the list.</summary>
        public List<string> GetDuplicateAssets() =>
            BlocksToPublish.Where(b => b.OriginalFamily != null).GroupBy(b => b.OriginalFamily.Id)
                .Where(g => g.Count() > 1).SelectMany(g => g.Select(b => b.AssetName)).ToList();

        /// <summary>Saves the asset edited in the asset editor: its block is published again as its family (the block's original family).</summary>
        public void AssetEditSave()
        {
            TakeDestination();
            Publish();
        }

        /// <summary>Tells the browsers of the assets a publish has ended.</summary>
        internal static void OnAssetPublished(IEnumerable<ACADAssetPublishData> assets)
        {
            AssetPublished?.Invoke(null, new AssetPublishedEventArgs(assets));
        }

        public void Dispose()
        {
            PublishDestinationViewModel.Dispose();
        }

        private IEnumerable<AssetBlockViewModel> BlocksToPublish => BlockList.Where(b => b.IsPublish);

        private void TakeDestination()
        {
            PublishContext.PublishTargetType = PublishDestinationViewModel.PublishTarget;
            PublishContext.TargetDataSource = PublishDestinationViewModel.TargetDataSource;
            PublishContext.TargetCategoryPath = PublishDestinationViewModel.TargetCategoryPath;
            PublishContext.Shared = PublishDestinationViewModel.Shared;
        }

        /// <summary>The family of that name at the destination: a local folder's Family.xml, else the library's family in the category.</summary>
        private Family FindPublishedFamily(string assetName)
        {
            if (PublishContext.PublishTargetType == PublishTargetType.LocalFileSystem)
            {
                string assetFolder = Path.Combine(PublishContext.TargetCategoryLocalPath, assetName);
                return File.Exists(Path.Combine(assetFolder, "Family.xml")) ? FamilySerializer.CreateFromDirectory(assetFolder) : null;
            }

            Category category;
            return new Category(PublishContext.TargetDataSource, PublishContext.TargetCategoryLocalPath).GetFamilyByName(assetName, out category);
        }

        /// <summary>Publishes the blocks to publish: PublishStarted, then the publish; Canceled tells whether it was cancelled.</summary>
        private void Publish()
        {
            Canceled = false;
            PublishStarted?.Invoke(this, EventArgs.Empty);
            PublishContext.Assets.Clear();
            foreach (AssetBlockViewModel block in BlocksToPublish)
                PublishContext.Assets.Add(new ACADAssetPublishData(block));
            try
            {
                new ACADAssetPublisher(PublishContext).PublishAssets();
            }
            catch (OperationCanceledException)
            {
                Canceled = true;
                throw;
            }
        }
    }

    /// <summary>The assets a publish has ended, each with whether it succeeded.</summary>
    internal class AssetPublishedEventArgs : EventArgs
    {
        public AssetPublishedEventArgs(IEnumerable<ACADAssetPublishData> assets)
        {
            Assets = assets;
        }

        public IEnumerable<ACADAssetPublishData> Assets { get; private set; }
    }
}
