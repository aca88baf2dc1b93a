/*
 * Builds the progress panel in code over a view model it makes for itself, so the step, progress,
 * counts and token source are set on that view model through DataContext, and the bindings, made
 * by property name, follow its change notifications.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Autodesk.Factory.Core.AssetPublish.ViewModels;

namespace Autodesk.Factory.Core.AssetPublish.Views
{
    /// <summary>The progress of a run (its own new view model is its data context): the step under way, a progress bar, the objects done, and Cancel.</summary>
    public class ProgressView : UserControl
    {
        public ProgressView()
        {
            // The bindings below resolve against this object. Cancel stays disabled until its
            // CancelTokenSource is set, since the command can run only with a source and with
            // Cancellable true.
            DataContext = new ProgressViewModel();

            var step = new TextBlock { Margin = new Thickness(0, 0, 0, 4) };
            step.SetBinding(TextBlock.TextProperty, new Binding(nameof(ProgressViewModel.StepMessage)));
            // Minimum 0 and Maximum 1 match the view model's Progress range, so a Progress of 0.25
            // fills a quarter of the bar.
            var bar = new ProgressBar { Minimum = 0, Maximum = 1, Width = 320, Height = 16 };
            bar.SetBinding(RangeBase.ValueProperty, new Binding(nameof(ProgressViewModel.Progress)));
            var done = new TextBlock { Margin = new Thickness(0, 4, 0, 0) };
            done.SetBinding(TextBlock.TextProperty, new Binding(nameof(ProgressViewModel.ObjectsCompleteMessage)));
            // BooleanToVisibilityConverter turns false into Collapsed, so a hidden count takes no
            // room in the panel.
            done.SetBinding(VisibilityProperty, new Binding(nameof(ProgressViewModel.ShowObjectsCompleteMessage)) { Converter = new BooleanToVisibilityConverter() });
            var cancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            cancel.SetBinding(Button.CommandProperty, new Binding(nameof(ProgressViewModel.CancelCommand)));

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(step);
            panel.Children.Add(bar);
            panel.Children.Add(done);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }
}
