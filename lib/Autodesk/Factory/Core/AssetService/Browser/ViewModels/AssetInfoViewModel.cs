using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>
    /// An asset of the library: its family (its .xml file in the category's folder, and the drawing and 3D view files it
    /// names). Moving and copying it to another folder are asked of the host as commands (messages ExecuteMoveAssetCommand
    /// and ExecuteCopyAssetCommand), which hand the asset back to ExecuteMoveAssetCommand or ExecuteCopyAssetCommand.
    /// </summary>
    public class AssetInfoViewModel : AssetBrowserNodeViewModel
    {
        public AssetInfoViewModel(AssetTreeViewModel tree, CategoryViewModel parent, Family family)
            : base(tree, parent, family.DisplayName ?? family.Id.ToString(), family.Id.ToString())
        {
            Family = family;
            MoveAssetCommand = new RelayCommand(() => FactoryCore.Messenger.NotifyColleagues("ExecuteMoveAssetCommand", this, this));
            CopyAssetCommand = new RelayCommand(() => FactoryCore.Messenger.NotifyColleagues("ExecuteCopyAssetCommand", this, this));
        }

        public Family Family { get; }

        public ICommand MoveAssetCommand { get; }

        public ICommand CopyAssetCommand { get; }

        /// <summary>Moves the asset's files to the folder the user picks; nothing happens when there is no asset or the user cancels.</summary>
        public static void ExecuteMoveAssetCommand(AssetInfoViewModel asset)
        {
            Transfer(asset, true);
        }

        /// <summary>Copies the asset's files to the folder the user picks; nothing happens when there is no asset or the user cancels.</summary>
        public static void ExecuteCopyAssetCommand(AssetInfoViewModel asset)
        {
            Transfer(asset, false);
        }

        /// <summary>
        /// Moves or copies the family file, the drawing file and the 3D view file to the folder picked; then the library is
        /// read again and the browsers are told (with the asset, so that its category is shown again).
        /// </summary>
        static void Transfer(AssetInfoViewModel asset, bool move)
        {
            if (asset == null) return;
            string destination;
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                destination = dialog.SelectedPath;
            }
            var category = (CategoryViewModel)asset.Parent;
            var files = new[] { Path.Combine(category.Folder, asset.Family.Id + ".xml"), asset.Family.DwgFilePath, asset.Family.DwfFilePath };
            FactoryCore.Messenger.NotifyColleagues("DataSourceBeforeUpdate");
            foreach (var file in files.Where(File.Exists))
            {
                string target = Path.Combine(destination, Path.GetFileName(file));
                if (move) File.Move(file, target);
                else File.Copy(file, target);
            }
            var dataService = asset.Tree.DataService;
            dataService.LoadDataSources(dataService.DataSourceType, true, false);
            FactoryCore.Messenger.NotifyColleagues("DataSourceUpdated", null, asset);
        }
    }
}
