/*
 * Code-behind for a modal WPF window that lists operation types in a DataGrid bound to a
 * FactoryOptionTabViewModel and lets the user add or delete them. The constructor pairs the view
 * model's add and delete commands with window-level Execute and CanExecute handlers, then attaches
 * each command to its button. Adding calls the view model and then starts editing the first cell
 * of the selected row. Deleting passes the selected category's name and row index back to the view
 * model. OK and Cancel close the window through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    partial class AutoCADFactoryOptionsOperation : Window
    {
        #region Public Properties

        private FactoryOptionTabViewModel m_viewModel;
        /// <summary>
        /// Keeps DataContext equal to the stored view model, which the command handlers below also
        /// use directly.
        /// </summary>
        public FactoryOptionTabViewModel ViewModel
        {
            get { return m_viewModel; }
            set
            {
                m_viewModel = value;
                DataContext = m_viewModel;
            }
        }

        #endregion

        #region Constructors

        public AutoCADFactoryOptionsOperation(FactoryOptionTabViewModel factoryOpitionViewModel)
        {
            InitializeComponent();
            ViewModel = factoryOpitionViewModel;

            // The view model must already be set at this point, because both command objects are
            // read from it.
            ICommand addCmd = ViewModel.AddNewOperationCommand;
            this.CommandBindings.Add(
                new CommandBinding(addCmd, AddNewOperationExecute, AddNewOperationCanExecute));
            AddNewOperation.Command = addCmd;

            ICommand deleteCmd = ViewModel.DeleteOperationCommand;
            this.CommandBindings.Add(
                new CommandBinding(deleteCmd, DeleteOperationExecute, DeleteOperationCanExecute));
            DeleteOperation.Command = deleteCmd;
        }

        #endregion

        #region Methods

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
            // Scroll to Selected Item,
            if (OperationTypeGrid.SelectedItem != null)
            {
                // Brings a preselected row into view when the window first loads, so a long list
                // does not hide it.
                OperationTypeGrid.ScrollIntoView(OperationTypeGrid.SelectedItem);
            }
        }

        private void AddNewOperationExecute(object sender, ExecutedRoutedEventArgs e)
        { 
            m_viewModel.AddNewOperation();

            // Start Edit on new created Operation,
            int searchIndex = OperationTypeGrid.SelectedIndex;
            // The row to edit comes from the grid's SelectedIndex after the add, and column 0 is
            // its first column. If GetCell returns null, no edit starts.
            DataGridCell targetCell = AutoCADFactoryOptionsTransportation.GetCell(OperationTypeGrid, searchIndex, 0);

            if (targetCell != null)
            {
                targetCell.Focus();
                // Focusing the cell first makes it the current cell, so BeginEdit opens that cell.
                OperationTypeGrid.BeginEdit();
            }

            e.Handled = true;
        }

        private void AddNewOperationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is always enabled, whatever the selection.
            e.CanExecute = true;
        }

        private void DeleteOperationExecute(object sender, ExecutedRoutedEventArgs e)
        { 
            PropertyCategoryViewModel category = OperationTypeGrid.SelectedItem as PropertyCategoryViewModel;
            // With no selection, the handler returns without removing anything or marking the
            // event handled.
            if (category == null)
                return;

            m_viewModel.RemoveOperation(category.CategoryName, OperationTypeGrid.SelectedIndex);
            e.Handled = true;
        }

        private void DeleteOperationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            PropertyCategoryViewModel category = OperationTypeGrid.SelectedItem as PropertyCategoryViewModel;
            // Returning here leaves CanExecute at its default of false, so delete stays disabled
            // with no selection.
            if (category == null)
                return;

            // Delete is off for a type still in use and when only one type exists. For example,
            // with two unused types one can be deleted, and the remaining one then cannot.
            if (m_viewModel.IsOperationTypeInUse(category.CategoryName))
                e.CanExecute = false;
            else
                e.CanExecute = m_viewModel.OperationTypes.Count == 1 ? false : true;
        }

        #endregion
    }
}
