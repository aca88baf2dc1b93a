/*
 * Code-behind for a user control that shows a collection of property name and value rows. It
 * exposes two dependency properties: PropertyCollection supplies the rows, and ShowUnitsColumn
 * switches the units column between Visible and Collapsed through a change callback.
 */
using Autodesk.Factory.AutoCAD.Addin.Objects;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Logic for PropertyDataGrid.xaml
    /// </summary>
    internal partial class PropertyDataGrid : UserControl
    {
        /// <summary>
        /// Its default is a single empty list made when the property is registered, and any
        /// instance that never sets PropertyCollection reads that same list.
        /// </summary>
        public static readonly DependencyProperty PropertyCollectionProperty =
            DependencyProperty.Register("PropertyCollection", typeof(IEnumerable<PropertyNameValue>), typeof(PropertyDataGrid),
                new UIPropertyMetadata(new List<PropertyNameValue>()));

        public IEnumerable<PropertyNameValue> PropertyCollection
        {
            get { return (IEnumerable<PropertyNameValue>)GetValue(PropertyCollectionProperty); }
            set { SetValue(PropertyCollectionProperty, value); }
        }


        /// <summary>
        /// Defaults to true, so the units column is shown unless a caller sets the property to
        /// false.
        /// </summary>
        public static readonly DependencyProperty ShowUnitsColumnProperty =
            DependencyProperty.Register(
                "ShowUnitsColumn",
                typeof(bool),
                typeof(PropertyDataGrid),
                new PropertyMetadata(true, OnShowUnitsColumnChanged));

        //Whenever Units column need to show/hide
        public bool ShowUnitsColumn
        {
            get { return (bool)GetValue(ShowUnitsColumnProperty); }
            set { SetValue(ShowUnitsColumnProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so leaving the default in place
        /// never runs it and the column keeps the visibility declared in XAML.
        /// </summary>
        private static void OnShowUnitsColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var propertyDataGrid = d as PropertyDataGrid;
            if (propertyDataGrid == null)
            {
                return;
            }

            // Collapsed removes the column from layout as well as hiding it; unitsColumn is the
            // element named in the XAML.
            propertyDataGrid.unitsColumn.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public PropertyDataGrid()
        {
            // Builds the XAML tree and assigns named elements such as unitsColumn, which the
            // change callback needs.
            InitializeComponent();
        }
    }
}
