using System.Collections.ObjectModel;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// A category of a property grid (a palette's section, an option tab's transportation or operation type): its name,
    /// which the user may edit where the category is a type, and its properties in the order they are shown.
    /// </summary>
    internal class PropertyCategoryViewModel : ObservableObject
    {
        private string m_categoryName;

        /// <summary>A null name is a category without a heading.</summary>
        public PropertyCategoryViewModel(string categoryName)
        {
            m_categoryName = categoryName;
        }

        public string CategoryName
        {
            get { return m_categoryName; }
            set
            {
                if (m_categoryName == value)
                    return;

                m_categoryName = value;
                OnPropertyChanged(nameof(CategoryName));
            }
        }

        public ObservableCollection<PropertyNameValue> Properties { get; } = new ObservableCollection<PropertyNameValue>();
    }
}
