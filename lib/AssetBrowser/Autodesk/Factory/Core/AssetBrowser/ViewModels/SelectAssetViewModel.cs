using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetBrowser.ViewModels
{
    /// <summary>
    /// Picking an asset of the library for an action the host gives (DoAction, called with the family picked): the library's
    /// tree, and whether the parameter values of the objects acted on are copied, where the host supports it.
    /// </summary>
    public class SelectAssetViewModel : ObservableObject
    {
        bool m_copyParameterValues;

        public SelectAssetViewModel()
        {
            TreeViewModel = new AssetTreeViewModel(FactoryCore.AssetDataService);
        }

        public AssetTreeViewModel TreeViewModel { get; }

        /// <summary>What is done with the family picked.</summary>
        public Action<Family> DoAction { get; set; }

        /// <summary>Shows the help of the host's command.</summary>
        public Action DoHelp { get; set; }

        /// <summary>Whether the dialog is shown in the CAD program.</summary>
        public bool IsAutoCAD { get; set; }

        /// <summary>Whether the objects acted on have parameter values to copy (the option is offered only then).</summary>
        public bool IsCopyParameterValuesSupported { get; set; }

        /// <summary>Whether the objects' parameter values are copied to the asset placed for them.</summary>
        public bool CopyParameterValues
        {
            get { return m_copyParameterValues; }
            set { m_copyParameterValues = value; OnPropertyChanged(nameof(CopyParameterValues)); }
        }

        /// <summary>The family of the asset selected in the tree; null while no asset is selected.</summary>
        public Family SelectedFamily => Nodes(TreeViewModel.RootNodes).OfType<AssetInfoViewModel>().FirstOrDefault(asset => asset.IsSelected)?.Family;

        /// <summary>Does the host's action with the family selected; false (nothing done) while no asset is selected.</summary>
        public bool Execute()
        {
            Family family = SelectedFamily;
            if (family == null)
                return false;
            DoAction?.Invoke(family);
            return true;
        }

        static IEnumerable<AssetBrowserNodeViewModel> Nodes(IEnumerable<AssetBrowserNodeViewModel> nodes) =>
            nodes.SelectMany(node => new[] { node }.Concat(Nodes(node.Children)));
    }
}
