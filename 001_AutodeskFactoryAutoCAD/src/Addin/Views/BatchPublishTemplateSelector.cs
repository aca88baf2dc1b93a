/*
 * Chooses the template for batch-publish tree items. Block items get the resource
 * "TextBoxDataTemplate", folder and file items get "EmptyDataTemplate", and any other item falls
 * back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    public class BatchPublishTemplateSelector : DataTemplateSelector
    {
        #region DataTemplateSelector overrides
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (item is ViewModels.BatchPublishBlockViewModel)
            {
                // FindResource searches up from the container and throws if the key is not found.
                // The container must be a FrameworkElement, or element is null here.
                return element.FindResource("TextBoxDataTemplate") as DataTemplate;
            }
            else if (item is ViewModels.BatchPublishFolderViewModel || item is ViewModels.BatchPublishFileViewModel)
            {
                return element.FindResource("EmptyDataTemplate") as DataTemplate;
            }
            else
            {
                return base.SelectTemplate(item, container);
            }
        }
        #endregion
    }
}
