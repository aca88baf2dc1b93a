using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;

namespace Autodesk.Factory.Core.AssetBrowser.Views
{
    /// <summary>Where assets are published to (its data context is a publish destination view model): the kind of target, the category, sharing and the terms of use.</summary>
    public class PublishDestinationView : UserControl
    {
        public PublishDestinationView()
        {
            var target = new ComboBox { Margin = new Thickness(0, 0, 0, 4) };
            target.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(PublishDestinationViewModel.PublishTargets)));
            target.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(PublishDestinationViewModel.PublishTarget)) { Mode = BindingMode.TwoWay });
            var category = new TextBox { MinWidth = 300, Margin = new Thickness(0, 0, 0, 4) };
            category.SetBinding(TextBox.TextProperty, new Binding(nameof(PublishDestinationViewModel.TargetCategoryPath)) { Mode = BindingMode.TwoWay });
            var shared = new CheckBox { Content = "Shared", Margin = new Thickness(0, 0, 0, 4) };
            shared.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(PublishDestinationViewModel.Shared)) { Mode = BindingMode.TwoWay });
            var terms = new CheckBox { Content = "I accept the terms of use" };
            terms.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(PublishDestinationViewModel.TermsOfUseAccepted)) { Mode = BindingMode.TwoWay });

            var panel = new StackPanel();
            panel.Children.Add(target);
            panel.Children.Add(category);
            panel.Children.Add(shared);
            panel.Children.Add(terms);
            Content = panel;
        }
    }
}
