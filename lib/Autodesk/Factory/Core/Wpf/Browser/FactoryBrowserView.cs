using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.Core.Wpf.Browser
{
    /// <summary>
    /// A resource browser palette tab: the tree of the browser view model it is given, for the tab its id names. Selections,
    /// keys and drags go to the resource browser's events (FactoryCore.ResourceBrowserEvents); the palette's handler of a
    /// selection has the node select itself in the view model.
    /// </summary>
    public class FactoryBrowserView : UserControl
    {
        readonly TreeView m_tree;
        bool m_dragStarted;

        public FactoryBrowserView(string viewModelId)
        {
            ViewModelId = viewModelId;
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            var item = new Style(typeof(TreeViewItem));
            item.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            m_tree = new TreeView
            {
                ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children"), VisualTree = name },
                ItemContainerStyle = item
            };
            m_tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RootNodes"));
            m_tree.SelectedItemChanged += (sender, e) => OnSelectedItemChanged(e.NewValue as BrowserNodeViewModel);
            m_tree.KeyDown += (sender, e) =>
            {
                var node = m_tree.SelectedItem as BrowserNodeViewModel;
                FactoryCore.ResourceBrowserEvents.RaiseKeyDown(this, new BrowserKeyEventArgs(node, node?.DataObject, e.Key));
            };
            m_tree.PreviewMouseLeftButtonDown += (sender, e) => m_dragStarted = false;
            m_tree.PreviewMouseMove += (sender, e) =>
            {
                if (e.LeftButton != MouseButtonState.Pressed || m_dragStarted || !(m_tree.SelectedItem is BrowserNodeViewModel node)) return;
                m_dragStarted = true;
                FactoryCore.ResourceBrowserEvents.RaiseBrowserStartDragDrop(this, new BrowserStartDragDropEventArgs(m_tree, node));
            };
            Content = m_tree;
        }

        /// <summary>The id of the browser view model the tab shows (the tab's name).</summary>
        public string ViewModelId { get; }

        public BrowserViewModel ViewModel
        {
            get { return DataContext as BrowserViewModel; }
            set { DataContext = value; }
        }

        void OnSelectedItemChanged(BrowserNodeViewModel node)
        {
            if (node == null || ViewModel == null) return;
            FactoryCore.ResourceBrowserEvents.RaiseNodeSelected(this, new BrowserEventArgs(node, node.DataObject));
        }
    }
}
