/*
 * Shows one check box whose checked state is bound two-way, by property name, to a layer view
 * model that the control creates as its own data context.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;

namespace Autodesk.Factory.Core.AssetService.Browser.Views
{
    /// <summary>The layer options' view over a view model of its own.</summary>
    public class LayerSettingView : UserControl
    {
        public LayerSettingView()
        {
            DataContext = new LayerSettingViewModel();
            var check = new CheckBox { Content = "Enable automatic layering", ToolTip = "Put new objects on layers by type" };
            // The path is resolved against the data context set above.
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(LayerSettingViewModel.EnableAutomaticLayering)));
            Content = check;
        }
    }
}
