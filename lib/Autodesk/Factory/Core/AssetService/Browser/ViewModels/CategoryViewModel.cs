namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>A category of the asset browser: a library folder and the assets in it.</summary>
    public class CategoryViewModel : AssetBrowserNodeViewModel
    {
        public CategoryViewModel(AssetTreeViewModel tree, CategoryViewModel parent, string folder)
            : base(tree, parent, System.IO.Path.GetFileName(folder), System.IO.Path.GetFileName(folder))
        {
            Folder = folder;
        }

        public string Folder { get; }
    }
}
