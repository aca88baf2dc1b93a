/*
 * Code-behind for a modal WPF window bound to a FactoryOptionTabViewModel. OK and Cancel set
 * DialogResult for the caller of ShowDialog, and Help opens the FACTORYOPTIONS topic.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    partial class AutoCADFactoryOptionsShift : Window
    {
        #region Public Properties

        private FactoryOptionTabViewModel m_viewModel;
        /// <summary>
        /// Assigning a view model also makes it the DataContext, so the window's XAML bindings read
        /// and write that instance.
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

        public AutoCADFactoryOptionsShift(FactoryOptionTabViewModel factoryOpitionViewModel)
        {
            InitializeComponent();
            ViewModel = factoryOpitionViewModel;
        }

        #endregion

        #region Methods

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which then returns true.
            // Cancel below makes it return false.
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            // Uses the same help topic as the other option windows rather than a page specific to
            // this window.
            Addin.Objects.FactoryHelp.ShowHelp("FACTORYOPTIONS");
        }

        #endregion
    }
}
