using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.Browser
{
    /// <summary>
    /// A node of a browser tree: the data object it shows, its name (editable in place where allowed), its children and its
    /// context menu. The view tells it when the user selects it.
    /// </summary>
    public abstract class BrowserNodeViewModel : ObservableObject
    {
        string m_name;
        string m_secondaryName;
        bool m_isFontWeightBold;
        bool m_nameEditable;
        bool m_nameEditMode;
        bool m_isExpanded;
        bool m_isSelected;
        ContextMenuItemCollection m_contextMenus;

        protected BrowserNodeViewModel(BrowserNodeViewModel parent, object dataObject)
        {
            Parent = parent;
            DataObject = dataObject;
        }

        public BrowserNodeViewModel Parent { get; }

        public object DataObject { get; }

        public ObservableCollection<BrowserNodeViewModel> Children { get; } = new ObservableCollection<BrowserNodeViewModel>();

        public string Name { get => m_name; set => Set(ref m_name, value, nameof(Name)); }

        /// <summary>The text shown after the name (what the node's object uses, for instance).</summary>
        public string SecondaryName { get => m_secondaryName; set => Set(ref m_secondaryName, value, nameof(SecondaryName)); }

        public bool IsFontWeightBold { get => m_isFontWeightBold; set => Set(ref m_isFontWeightBold, value, nameof(IsFontWeightBold)); }

        public bool NameEditable { get => m_nameEditable; set => Set(ref m_nameEditable, value, nameof(NameEditable)); }

        /// <summary>Whether the name is being edited in place.</summary>
        public bool NameEditMode { get => m_nameEditMode; set => Set(ref m_nameEditMode, value, nameof(NameEditMode)); }

        public bool IsExpanded { get => m_isExpanded; set => Set(ref m_isExpanded, value, nameof(IsExpanded)); }

        public bool IsSelected { get => m_isSelected; set => Set(ref m_isSelected, value, nameof(IsSelected)); }

        public virtual ImageSource ImageSource => null;

        /// <summary>The node's context menu, built when first asked for.</summary>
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

        /// <summary>The node followed by all its descendants, depth first.</summary>
        public IEnumerable<BrowserNodeViewModel> SelfAndDescendants() => new[] { this }.Concat(Children.SelectMany(child => child.SelfAndDescendants()));

        /// <summary>Builds the node's children from its data object.</summary>
        public virtual void LoadChildren()
        {
        }

        /// <summary>The user selected the node.</summary>
        public virtual void NodeSelected()
        {
        }

        /// <summary>The user selected the node with the right mouse button (before its context menu opens).</summary>
        public virtual void RMBNodeSelected()
        {
        }

        public virtual void NodeUnselected()
        {
        }

        /// <summary>The browser's selection changed to take in this node.</summary>
        public virtual void SelectedItemChanged()
        {
        }

        protected virtual void AddContextMenuItems(ContextMenuItemCollection items)
        {
        }

        void Set<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
