using System;
using System.Collections.ObjectModel;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.Wpf.Controls
{
    /// <summary>A category of an expandable property control was expanded or collapsed.</summary>
    public class PropertyControlCategoryExpandedArgs : EventArgs
    {
        public PropertyControlCategoryExpandedArgs(string categoryName, bool isExpanded)
        {
            CategoryName = categoryName;
            IsExpanded = isExpanded;
        }

        public string CategoryName { get; }

        public bool IsExpanded { get; }
    }

    /// <summary>A category of an expandable property control: its properties, shown while it is expanded.</summary>
    public class ExpandablePropertyControlCategoryViewModel : ObservableObject
    {
        bool m_isExpanded = true;

        /// <summary>Raised whenever any category is expanded or collapsed.</summary>
        public static event EventHandler<PropertyControlCategoryExpandedArgs> OnExpandedEvent;

        public ExpandablePropertyControlCategoryViewModel(string categoryName)
        {
            CategoryName = categoryName;
        }

        public string CategoryName { get; }

        public ObservableCollection<ExpandablePropertyControlPropertyViewModel> Properties { get; } = new ObservableCollection<ExpandablePropertyControlPropertyViewModel>();

        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set
            {
                m_isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                OnExpandedEvent?.Invoke(this, new PropertyControlCategoryExpandedArgs(CategoryName, value));
            }
        }
    }

    /// <summary>A property of an expandable property control: its name and value, and whether the user changed the value.</summary>
    public class ExpandablePropertyControlPropertyViewModel : ObservableObject
    {
        string m_value;

        public ExpandablePropertyControlPropertyViewModel(string name, string value)
        {
            Name = name;
            m_value = value;
        }

        public string Name { get; }

        /// <summary>The value shown; a value set here is the user's change.</summary>
        public string Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                UserChanged = true;
                OnPropertyChanged(nameof(Value));
            }
        }

        public bool UserChanged { get; set; }
    }
}
