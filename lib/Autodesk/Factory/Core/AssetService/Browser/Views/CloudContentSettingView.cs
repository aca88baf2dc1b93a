/*
 * Builds the content options panel in code: a vertical stack of two labelled text boxes, each
 * bound by property name to a view model that the control creates as its own data context.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;

namespace Autodesk.Factory.Core.AssetService.Browser.Views
{
    /// <summary>The content options' view over a view model of its own.</summary>
    public class CloudContentSettingView : UserControl
    {
        public CloudContentSettingView()
        {
            DataContext = new CloudContentSettingViewModel();
            var panel = new StackPanel();
            panel.Children.Add(new Label { Content = "Asset library folder" });
            panel.Children.Add(BoundTextBox(nameof(CloudContentSettingViewModel.LibraryFolder)));
            panel.Children.Add(new Label { Content = "Inventor project for libraries" });
            panel.Children.Add(BoundTextBox(nameof(CloudContentSettingViewModel.InventorDocumentProjectForLibraries)));
            Content = panel;
        }

        static TextBox BoundTextBox(string path)
        {
            var box = new TextBox();
            // Each keystroke reaches the view model at once, rather than only when the box loses
            // focus, as a TextBox binding does by default.
            box.SetBinding(TextBox.TextProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return box;
        }
    }
}
