using System.Windows;
using System.Windows.Controls;
using BaseControl = Autodesk.Factory.AutoCAD.Addin.Views.ExcludedBlocksView;

using ViewModel = Autodesk.Factory.AutoCAD.Addin.ViewModels.ExcludedBlocksViewModel;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for ExcludedBlocksView.xaml
    /// </summary>
    public partial class ExcludedBlocksView : UserControl
    {
       
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ExcludedBlocksView"/> class.
        /// </summary>
        public ExcludedBlocksView()
        {
            InitializeComponent();
            }

        #endregion
        #region Properties
        /// <summary>
        /// Gets the ViewModel
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public new ViewModel ViewModel
        {
            // Casts DataContext on each read; this yields null when no context is set and throws
            // if it is another type.
            get { return (ViewModel)DataContext; }
        }

        #endregion
        #region Event
        /// <summary>
        /// Handles the invalid selections.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void NameSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler is wired to a DataGrid in the XAML, so sender is expected to be that
            // grid.
            var gridName = sender as DataGrid;
            // With no selected row there is nothing to scroll to, so the grid stays where it is.
            if (gridName.SelectedItem != null)
                gridName.ScrollIntoView(gridName.SelectedItem);

        }
        #endregion
      
    }
}
