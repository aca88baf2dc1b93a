using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>
    /// The asset browser: the tree of the library's categories and assets, and the category being shown. The tree is read
    /// again whenever the data sources were updated (message DataSourceUpdated).
    /// </summary>
    public class AssetBrowserViewModel : ObservableObject
    {
        public AssetBrowserViewModel(AssetDataService dataService)
        {
            TreeViewModel = new AssetTreeViewModel(dataService);
            AssetBrowserContext = new AssetBrowserContext(this);
            FactoryCore.Messenger.Register("DataSourceUpdated", TreeViewModel.Reload);
        }

        public AssetTreeViewModel TreeViewModel { get; }

        public AssetBrowserContext AssetBrowserContext { get; }
    }

    /// <summary>What the parts of the asset browser share: the browser, and the category it shows.</summary>
    public class AssetBrowserContext : ObservableObject
    {
        CategoryViewModel m_currentCategoryViewModel;

        public AssetBrowserContext(AssetBrowserViewModel assetBrowserViewModel)
        {
            AssetBrowserViewModel = assetBrowserViewModel;
        }

        public AssetBrowserViewModel AssetBrowserViewModel { get; }

        /// <summary>The category shown; setting it selects it in the tree.</summary>
        public CategoryViewModel CurrentCategoryViewModel
        {
            get { return m_currentCategoryViewModel; }
            set
            {
                m_currentCategoryViewModel = value;
                if (value != null) value.IsSelected = true;
                OnPropertyChanged(nameof(CurrentCategoryViewModel));
            }
        }
    }
}
