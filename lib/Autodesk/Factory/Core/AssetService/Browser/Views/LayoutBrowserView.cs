using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.Factory.Core.AssetService.Browser.Views
{
    /// <summary>The layout browser palette's view: the list of its view model's layouts.</summary>
    public class LayoutBrowserView : UserControl
    {
        public LayoutBrowserView()
        {
            var list = new ListBox();
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Layouts"));
            Content = list;
        }
    }
}
