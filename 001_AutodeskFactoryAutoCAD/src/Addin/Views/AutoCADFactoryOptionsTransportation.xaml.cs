using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Dialog of the transportation types' default values: add, rename (in the grid) and delete types.
    /// </summary>
    partial class AutoCADFactoryOptionsTransportation : Window
    {
        #region Public Properties

        private FactoryOptionTabViewModel m_viewModel;
        public FactoryOptionTabViewModel ViewModel
        {
            get { return m_viewModel; }
            set
            {
                m_viewModel = value;
                // The DataContext is kept equal to the view model, so the bindings follow a
                // replaced view model.
                DataContext = m_viewModel;
            }
        }

        #endregion

        #region Constructors

        public AutoCADFactoryOptionsTransportation(FactoryOptionTabViewModel factoryOpitionViewModel)
        {
            InitializeComponent();
            ViewModel = factoryOpitionViewModel;

            ICommand addCmd = ViewModel.AddNewTransportationCommand;
            // The binding matches on this same command instance that the button is given, which
            // routes clicks to the handlers below.
            this.CommandBindings.Add(
                new CommandBinding(addCmd, AddNewTransportationExecute, AddNewTransportationCanExecute));
            AddNewTransportation.Command = addCmd;

            ICommand deleteCmd = ViewModel.DeleteTransportationCommand;
            this.CommandBindings.Add(
                new CommandBinding(deleteCmd, DeleteTransportationExecute, DeleteTransportationCanExecute));
            DeleteTransportation.Command = deleteCmd;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The cell of the grid at the row and column; the row is brought into view first when the grid has not made it
        /// yet. Null when the row or column is not there.
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            // An out-of-range row gives null before the container generator is asked.
            if (row < 0 || row >= grid.Items.Count)
                return null;

            // A virtualized row may have no container yet. Scrolling it into view and updating the
            // layout forces one to be generated.
            var gridRow = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (gridRow == null)
            {
                grid.ScrollIntoView(grid.Items[row]);
                grid.UpdateLayout();
                gridRow = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
                if (gridRow == null)
                    return null;
            }

            DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(gridRow);
            if (presenter == null)
            {
                // A row that has not applied its template has no cells presenter; ApplyTemplate
                // builds one.
                gridRow.ApplyTemplate();
                presenter = FindVisualChild<DataGridCellsPresenter>(gridRow);
                if (presenter == null)
                    return null;
            }

            var cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            // The column range check guards grid.Columns[column], so a bad column index simply
            // yields null.
            if (cell == null && column >= 0 && column < grid.Columns.Count)
            {
                grid.ScrollIntoView(gridRow.Item, grid.Columns[column]);
                cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            }
            return cell;
        }

        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // The search is depth-first, and the first match in child order wins.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            Addin.Objects.FactoryHelp.ShowHelp("FACTORYOPTIONS");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The selected type is scrolled into view when the dialog loads.
            if (TransportationTypeGrid.SelectedItem != null)
            {
                TransportationTypeGrid.ScrollIntoView(TransportationTypeGrid.SelectedItem);
            }
        }

        /// <summary>
        /// Editing starts on the name of the new type, which the view model selects.
        /// </summary>
        private void AddNewTransportationExecute(object sender, ExecutedRoutedEventArgs e)
        {
            m_viewModel.AddNewTransportation();

            // This relies on the view model selecting the new row. If SelectedIndex is -1, GetCell
            // returns null and no edit starts.
            DataGridCell targetCell = GetCell(TransportationTypeGrid, TransportationTypeGrid.SelectedIndex, 0);
            if (targetCell != null)
            {
                targetCell.Focus();
                TransportationTypeGrid.BeginEdit();
            }

            // Marking the event handled stops it routing to other bindings of the command.
            e.Handled = true;
        }

        private void AddNewTransportationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding a type is always enabled.
            e.CanExecute = true;
        }

        private void DeleteTransportationExecute(object sender, ExecutedRoutedEventArgs e)
        {
            PropertyCategoryViewModel category = TransportationTypeGrid.SelectedItem as PropertyCategoryViewModel;
            if (category == null)
                return;

            m_viewModel.RemoveTransportation(category.CategoryName, TransportationTypeGrid.SelectedIndex);
            e.Handled = true;
        }

        /// <summary>
        /// A type in use, or the last one, cannot be deleted.
        /// </summary>
        private void DeleteTransportationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            PropertyCategoryViewModel category = TransportationTypeGrid.SelectedItem as PropertyCategoryViewModel;
            // With no selection, CanExecute keeps its default of false, so delete is disabled.
            if (category == null)
                return;

            // For example, with one type left that is not in use, Count is 1 and delete stays
            // disabled.
            if (m_viewModel.IsTransportationTypeInUse(category.CategoryName))
                e.CanExecute = false;
            else
                e.CanExecute = m_viewModel.TransportationTypes.Count != 1;
        }

        #endregion
    }
}
