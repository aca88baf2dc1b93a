using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Adapters;
using Autodesk.Factory.Core.AssetService.Managers;
using Autodesk.Factory.Core.AssetService.Utility;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>
    /// Where assets are published to, chosen by the user and kept in the publish context: the kind of target (with its data
    /// source), the category, whether the assets are shared. The online library (CLOUD) needs someone signed in: choosing
    /// it asks LogUserIn to sign the user in, and it is not taken when that fails.
    /// </summary>
    public class PublishDestinationViewModel : ObservableObject, IDisposable
    {
        readonly PublishContext m_context;
        bool m_showAssets = true, m_termsOfUseAccepted;

        public PublishDestinationViewModel(PublishContext context)
        {
            m_context = context;
            string categoryPath = context.TargetCategoryPath;
            SetTarget(context.PublishTargetType, true);
            if (categoryPath != null)
                TargetCategoryPath = categoryPath;
        }

        /// <summary>Signs the user in; true when someone is signed in afterwards.</summary>
        public Func<bool> LogUserIn { get; set; }

        /// <summary>The kinds of target the user may choose.</summary>
        public IEnumerable<PublishTargetType> PublishTargets => Enum.GetValues(typeof(PublishTargetType)).Cast<PublishTargetType>().Where(t => t != PublishTargetType.None);

        public PublishTargetType PublishTarget
        {
            get { return m_context.PublishTargetType; }
            set
            {
                if (value == PublishTargetType.CLOUD && value != m_context.PublishTargetType
                    && string.IsNullOrEmpty(FactoryCore.UserIdentity?.UserId) && (LogUserIn == null || !LogUserIn()))
                {
                    OnPropertyChanged(nameof(PublishTarget));
                    return;
                }
                SetTarget(value, (value == PublishTargetType.LocalFileSystem) != (m_context.PublishTargetType == PublishTargetType.LocalFileSystem));
            }
        }

        /// <summary>The data source of the target: the user's folders for a local target, else the online library.</summary>
        public AssetDataSource TargetDataSource
        {
            get { return m_context.TargetDataSource; }
            private set { m_context.TargetDataSource = value; OnPropertyChanged(nameof(TargetDataSource)); }
        }

        /// <summary>The category published to: a folder for a local target, else a category path within the library.</summary>
        public string TargetCategoryPath
        {
            get { return m_context.TargetCategoryPath; }
            set { m_context.TargetCategoryPath = value ?? string.Empty; OnPropertyChanged(nameof(TargetCategoryPath)); OnPropertyChanged(nameof(TargetCategoryRelativePath)); }
        }

        /// <summary>The category as the user sees it: its path within the library, a local target's folder as it is.</summary>
        public string TargetCategoryRelativePath => TargetCategoryPath;

        public bool Shared
        {
            get { return m_context.Shared; }
            set { m_context.Shared = value; OnPropertyChanged(nameof(Shared)); }
        }

        /// <summary>Whether the view shows the assets of the category.</summary>
        public bool ShowAssets
        {
            get { return m_showAssets; }
            set { m_showAssets = value; OnPropertyChanged(nameof(ShowAssets)); }
        }

        /// <summary>Whether the signed-in user accepted the terms of use of the online library; accepting is kept for that user.</summary>
        public bool TermsOfUseAccepted
        {
            get { return m_termsOfUseAccepted; }
            set
            {
                m_termsOfUseAccepted = value;
                string userId = FactoryCore.UserIdentity?.UserId;
                if (value && !string.IsNullOrEmpty(userId))
                    TermsOfUseUtil.AcceptTermsOfUse(userId);
                OnPropertyChanged(nameof(TermsOfUseAccepted));
            }
        }

        /// <summary>
        /// Takes the target and its data source; with firstCategory (a target of the other kind, local or not, than
        /// before) also its first category: a local target's the asset library's folder, the library's top one else.
        /// </summary>
        void SetTarget(PublishTargetType target, bool firstCategory)
        {
            m_context.PublishTargetType = target;
            AssetDataAdapter adapter = target == PublishTargetType.LocalFileSystem ? new LocalFileSystemAssetDataAdapter()
                : target == PublishTargetType.CLOUD ? new CloudAssetDataAdapter()
                : (AssetDataAdapter)new ServerAssetDataAdapter();
            TargetDataSource = new AssetDataSource(adapter);
            if (firstCategory)
                TargetCategoryPath = target == PublishTargetType.LocalFileSystem ? FactoryCore.AssetDataService.LibraryFolder : string.Empty;
            OnPropertyChanged(nameof(PublishTarget));
        }

        /// <summary>The choices stay in the publish context; nothing else is held.</summary>
        public void Dispose()
        {
        }
    }
}
