/*
 * Code-behind for a modal WPF window whose XAML binds to a FactoryOptionTabViewModel. The caller
 * reads DialogResult after ShowDialog, and a help button opens the FACTORYOPTIONS topic.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    partial class AutoCADFactoryOptionsStation : Window
    {
        #region Public Properties

        private FactoryOptionTabViewModel m_viewModel;
        /// <summary>
        /// The setter pairs the stored view model with DataContext, so replacing it later rebinds
        /// the whole window.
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

        public AutoCADFactoryOptionsStation(FactoryOptionTabViewModel factoryOpitionViewModel)
        {
            InitializeComponent();
            ViewModel = factoryOpitionViewModel;
        }

        #endregion

        #region Methods

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // DialogResult true closes the modal window, and ShowDialog returns true to the
            // caller. OnCancel does the same with false.
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            // Help does not close the window or change DialogResult.
            Addin.Objects.FactoryHelp.ShowHelp("FACTORYOPTIONS");
        }

        #endregion
    }
}
