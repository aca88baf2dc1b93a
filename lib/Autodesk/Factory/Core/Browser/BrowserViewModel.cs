using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.Browser
{
    /// <summary>
    /// The tree a browser palette shows for a drawing: its root nodes, the nodes selected in it and its own context menu.
    /// It follows the drawing's changes only while its events are registered.
    /// </summary>
    public abstract class BrowserViewModel : ObservableObject
    {
        readonly ObservableCollection<BrowserNodeViewModel> m_selectedNodes = new ObservableCollection<BrowserNodeViewModel>();
        ContextMenuItemCollection m_contextMenus;
        bool m_browserContextMenuVisibility;
        bool m_allowDrop;

        public ObservableCollection<BrowserNodeViewModel> RootNodes { get; } = new ObservableCollection<BrowserNodeViewModel>();

        public ICollection<BrowserNodeViewModel> SelectedNodes => m_selectedNodes;

        /// <summary>The node selected last (the one a right-click kept the selection on, too).</summary>
        public BrowserNodeViewModel LastSelectedItem { get; set; }

        /// <summary>Whether the browser shows its own context menu (on its empty area too).</summary>
        public bool BrowserContextMenuVisibility
        {
            get => m_browserContextMenuVisibility;
            set { m_browserContextMenuVisibility = value; OnPropertyChanged(nameof(BrowserContextMenuVisibility)); }
        }

        public bool AllowDrop
        {
            get => m_allowDrop;
            set { m_allowDrop = value; OnPropertyChanged(nameof(AllowDrop)); }
        }

        /// <summary>The browser's context menu, built when first asked for.</summary>
        public ContextMenuItemCollection ContextMenus
        {
            get
            {
                if (m_contextMenus == null)
                {
                    m_contextMenus = new ContextMenuItemCollection();
                    AddContextMenuItems(m_contextMenus);
                }
                return m_contextMenus;
            }
        }

        /// <summary>Every node of the tree, each root followed by its descendants.</summary>
        public IEnumerable<BrowserNodeViewModel> AllContainingChildren => RootNodes.SelectMany(node => node.SelfAndDescendants());

        /// <summary>Empties the tree and loads it again from the drawing.</summary>
        public void RefreshTree()
        {
            ClearRootNodes();
            LoadTree();
        }

        public void RegisterEvents() => Advise();

        public void UnRegisterEvents() => UnAdvise();

        /// <summary>Builds the browser's context menu again (its items may depend on the drawing's state).</summary>
        public void UpdateContextMenu()
        {
            ContextMenus.Clear();
            AddContextMenuItems(ContextMenus);
        }

        public void AddRootNode(BrowserNodeViewModel node)
        {
            RootNodes.Add(node);
            OnAddRootNode(node);
        }

        public void RemoveRootNode(BrowserNodeViewModel node)
        {
            if (node == null || !RootNodes.Remove(node)) return;
            foreach (var removed in node.SelfAndDescendants())
                RemoveSelectedNode(removed);
            OnRemoveNode(node);
        }

        /// <summary>Removes the root node that shows the data object, when there is one.</summary>
        public void DeleteRootNode(object dataObject) => RemoveRootNode(RootNodes.FirstOrDefault(node => Equals(node.DataObject, dataObject)));

        public void ClearRootNodes()
        {
            ClearSelectedNodes();
            foreach (var node in RootNodes.ToArray())
            {
                RootNodes.Remove(node);
                OnRemoveNode(node);
            }
        }

        /// <summary>
        /// Selects the node: alone when clearOthers, else along with the nodes already selected. With raiseSelectChangeEvent,
        /// the node is told that the selection changed.
        /// </summary>
        public void AddSelectedNode(BrowserNodeViewModel node, bool clearOthers = false, bool raiseSelectChangeEvent = true)
        {
            if (clearOthers)
                foreach (var other in m_selectedNodes.Where(selected => selected != node).ToArray())
                    RemoveSelectedNode(other);
            if (!m_selectedNodes.Contains(node))
                m_selectedNodes.Add(node);
            node.IsSelected = true;
            LastSelectedItem = node;
            if (raiseSelectChangeEvent)
                node.SelectedItemChanged();
        }

        public void RemoveSelectedNode(BrowserNodeViewModel node)
        {
            if (!m_selectedNodes.Remove(node)) return;
            node.IsSelected = false;
            if (LastSelectedItem == node)
                LastSelectedItem = m_selectedNodes.LastOrDefault();
        }

        public void ClearSelectedNodes()
        {
            foreach (var node in m_selectedNodes.ToArray())
                node.IsSelected = false;
            m_selectedNodes.Clear();
            LastSelectedItem = null;
        }

        /// <summary>
        /// Selects (alone) the node that shows the data object, opening its ancestors; with nameEditMode its name is put
        /// in edit. Nothing happens when no node shows it.
        /// </summary>
        public void SelectNode(object dataObject, bool nameEditMode = false, bool raiseSelectChangeEvent = false)
        {
            var node = GetNodeByTag(RootNodes, dataObject);
            if (node == null) return;
            for (var parent = node.Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
            AddSelectedNode(node, true, raiseSelectChangeEvent);
            node.NameEditMode = nameEditMode;
        }

        /// <summary>The first node among these and their descendants that shows the data object; null when none does.</summary>
        public static BrowserNodeViewModel GetNodeByTag(IEnumerable<BrowserNodeViewModel> nodes, object dataObject) =>
            GetNodeByMatch(nodes, nodeData => Equals(nodeData, dataObject));

        /// <summary>The first node among these and their descendants whose data object matches; null when none does.</summary>
        public static BrowserNodeViewModel GetNodeByMatch(IEnumerable<BrowserNodeViewModel> nodes, Func<object, bool> match) =>
            nodes.SelectMany(node => node.SelfAndDescendants()).FirstOrDefault(node => match(node.DataObject));

        /// <summary>Fills the tree from the drawing.</summary>
        protected virtual void LoadTree()
        {
        }

        /// <summary>Starts following the browser's events (the Delete key) and, in derived browsers, the drawing's changes.</summary>
        protected virtual void Advise()
        {
            FactoryCore.ResourceBrowserEvents.OnKeyDown += BrowserEvents_OnKeyDown;
        }

        protected virtual void UnAdvise()
        {
            FactoryCore.ResourceBrowserEvents.OnKeyDown -= BrowserEvents_OnKeyDown;
        }

        protected virtual void AddContextMenuItems(ContextMenuItemCollection items)
        {
        }

        protected virtual void OnAddRootNode(BrowserNodeViewModel viewModel)
        {
        }

        protected virtual void OnRemoveNode(BrowserNodeViewModel viewModel)
        {
        }

        /// <summary>The Delete key was pressed in a browser.</summary>
        protected virtual void OnDeleteKeyPressed()
        {
        }

        void BrowserEvents_OnKeyDown(object sender, BrowserKeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                OnDeleteKeyPressed();
        }
    }

    /// <summary>Makes the browser view model of a given id (a browser tab) for a document.</summary>
    public interface IBrowserViewModelFactory<TDocument>
    {
        BrowserViewModel Create(TDocument document, string id);
    }
}
