using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>A node of the asset browser's tree: a category or an asset.</summary>
    public abstract class AssetBrowserNodeViewModel : ObservableObject
    {
        bool m_isExpanded, m_isSelected;

        protected AssetBrowserNodeViewModel(AssetTreeViewModel tree, AssetBrowserNodeViewModel parent, string name, string key)
        {
            Tree = tree;
            Parent = parent;
            Name = name;
            Key = key;
        }

        public AssetTreeViewModel Tree { get; }

        public AssetBrowserNodeViewModel Parent { get; }

        public string Name { get; }

        /// <summary>The node's name among its siblings: its folder's or its file's name.</summary>
        public string Key { get; }

        public ObservableCollection<AssetBrowserNodeViewModel> Children { get; } = new ObservableCollection<AssetBrowserNodeViewModel>();

        /// <summary>The keys from the root down to this node.</summary>
        public string NodePath => Parent == null ? Key : Parent.NodePath + "/" + Key;

        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set { m_isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set { m_isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }
    }

    /// <summary>
    /// The asset browser's tree over the asset library: the library as its category, holding an asset per family the data
    /// service loaded. The category stays across reloads; its assets are read again.
    /// </summary>
    public class AssetTreeViewModel
    {
        public AssetTreeViewModel(AssetDataService dataService)
        {
            DataService = dataService;
            RootNodes.Add(new CategoryViewModel(this, null, dataService.LibraryFolder));
            Reload();
        }

        public AssetDataService DataService { get; }

        public ObservableCollection<CategoryViewModel> RootNodes { get; } = new ObservableCollection<CategoryViewModel>();

        /// <summary>Reads the category's assets again from the families the data service holds.</summary>
        public void Reload()
        {
            var library = RootNodes[0];
            library.Children.Clear();
            foreach (var family in DataService.AssetDataSources.Values.OrderBy(f => f.DisplayName ?? f.Id.ToString()))
                library.Children.Add(new AssetInfoViewModel(this, library, family));
        }

        /// <summary>The node at the path (see AssetBrowserNodeViewModel.NodePath); null when there is none.</summary>
        public AssetBrowserNodeViewModel Find(string path)
        {
            return RootNodes.Select(root => Find(root, path)).FirstOrDefault(node => node != null);
        }

        static AssetBrowserNodeViewModel Find(AssetBrowserNodeViewModel node, string path)
        {
            if (node.NodePath == path) return node;
            return path.StartsWith(node.NodePath + "/") ? node.Children.Select(child => Find(child, path)).FirstOrDefault(found => found != null) : null;
        }
    }
}
