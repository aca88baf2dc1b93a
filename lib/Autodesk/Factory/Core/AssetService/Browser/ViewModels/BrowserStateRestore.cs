using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>
    /// Keeps which nodes of the asset tree are expanded and which is selected, from when it is made; disposing it gives
    /// the (reloaded) tree the same state again, node by node as far as they still stand.
    /// </summary>
    public sealed class BrowserStateRestore : IDisposable
    {
        readonly AssetTreeViewModel m_tree;
        readonly List<string> m_expanded;
        readonly string m_selected;

        public BrowserStateRestore(AssetTreeViewModel tree)
        {
            m_tree = tree;
            var nodes = tree.RootNodes.SelectMany(All).ToList();
            m_expanded = nodes.Where(n => n.IsExpanded).Select(n => n.NodePath).ToList();
            m_selected = nodes.FirstOrDefault(n => n.IsSelected)?.NodePath;
        }

        public void Dispose()
        {
            foreach (var path in m_expanded)
            {
                var node = m_tree.Find(path);
                if (node != null) node.IsExpanded = true;
            }
            var selected = m_selected == null ? null : m_tree.Find(m_selected);
            if (selected != null) selected.IsSelected = true;
        }

        static IEnumerable<AssetBrowserNodeViewModel> All(AssetBrowserNodeViewModel node)
        {
            return new[] { node }.Concat(node.Children.SelectMany(All));
        }
    }
}
