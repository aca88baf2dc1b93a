/*
 * Shows the asset tree in a palette and turns what the user does on it into asset browser events,
 * each carrying the selected node, with an asset node replaced by its family. A context menu
 * offers preview, move and copy. Selection, double-click and key presses raise their own events,
 * and a drag start is raised once per left-button press over a selected asset. The tree binds to
 * TreeViewModel.RootNodes of whatever data context the view is given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.Core.AssetService.Browser.Views
{
    /// <summary>
    /// The asset browser palette's view: the tree of its view model's categories and assets. What the user does in it goes
    /// to the asset browser's events (FactoryCore.AssetBrowserEvents), with the asset's family (else the node) as the data.
    /// </summary>
    public class AssetBrowserView : UserControl
    {
        readonly TreeView m_tree;
        /// <summary>
        /// Set when a drag is raised and cleared on each left-button press, so moving the mouse
        /// with the button held raises the drag only once.
        /// </summary>
        bool m_dragStarted;

        public AssetBrowserView()
        {
            // The path is relative to the data context, as on AssetBrowserViewModel, whose tree
            // holds the root nodes.
            m_tree = AssetTree("TreeViewModel.RootNodes");
            var menu = new ContextMenu();
            menu.Items.Add(MenuItem("Preview", node => FactoryCore.AssetBrowserEvents.RaisePreviewingAsset(this, Args(node))));
            // Move and Copy do nothing on a category node. On an asset they send the host its
            // message; see AssetInfoViewModel.
            menu.Items.Add(MenuItem("Move to...", node => (node as AssetInfoViewModel)?.MoveAssetCommand.Execute(null)));
            menu.Items.Add(MenuItem("Copy to...", node => (node as AssetInfoViewModel)?.CopyAssetCommand.Execute(null)));
            m_tree.ContextMenu = menu;
            m_tree.SelectedItemChanged += (sender, e) => FactoryCore.AssetBrowserEvents.RaiseNodeSelected(this, Args(e.NewValue));
            m_tree.MouseDoubleClick += (sender, e) => { if (m_tree.SelectedItem != null) FactoryCore.AssetBrowserEvents.RaiseDoubleClicked(this, Args(m_tree.SelectedItem)); };
            // Key presses are raised even with nothing selected, and the data is then null.
            m_tree.KeyDown += (sender, e) => FactoryCore.AssetBrowserEvents.RaiseKeyDown(this, new BrowserKeyEventArgs(null, DataObject(m_tree.SelectedItem), e.Key));
            m_tree.PreviewMouseLeftButtonDown += (sender, e) => m_dragStarted = false;
            m_tree.PreviewMouseMove += (sender, e) =>
            {
                // The drag uses the tree's selected item, not the item under the mouse, and only
                // an asset may be dragged.
                if (e.LeftButton != MouseButtonState.Pressed || m_dragStarted || !(m_tree.SelectedItem is AssetInfoViewModel)) return;
                m_dragStarted = true;
                FactoryCore.AssetBrowserEvents.RaiseDragStarted(this, Args(m_tree.SelectedItem));
            };
            Content = m_tree;
        }

        MenuItem MenuItem(string header, System.Action<object> action)
        {
            var item = new MenuItem { Header = header };
            // The action gets the tree's selection at the time of the click.
            item.Click += (sender, e) => action(m_tree.SelectedItem);
            return item;
        }

        static BrowserEventArgs Args(object node) => new BrowserEventArgs(null, DataObject(node));

        /// <summary>
        /// Selecting an asset hands its Family on. A category node, or null, is passed as it is.
        /// </summary>
        static object DataObject(object node) => node is AssetInfoViewModel asset ? asset.Family : node;

        /// <summary>A tree of the asset browser's nodes (name, children, expanded and selected state) over the path's nodes.</summary>
        static TreeView AssetTree(string rootNodesPath)
        {
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            var item = new Style(typeof(TreeViewItem));
            // Two-way bindings keep the nodes' IsExpanded and IsSelected in step with the tree.
            // Setting them in code, as AssetBrowserContext and BrowserStateRestore do, shows in
            // the tree, and the user's clicks show in them.
            item.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            item.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            var tree = new TreeView
            {
                ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children"), VisualTree = name },
                ItemContainerStyle = item
            };
            tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(rootNodesPath));
            return tree;
        }
    }
}
