/*
 * Code-behind for a modal WPF window that binds its XAML to a FactoryOptionTabViewModel and
 * reports the user's choice through DialogResult. The caller opens it with ShowDialog and reads
 * the result.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    partial class AutoCADFactoryOptionsIndicator : Window
    {
        #region Public Properties

        private FactoryOptionTabViewModel m_viewModel;
        /// <summary>
        /// The setter also replaces DataContext, so every XAML binding re-resolves against the new
        /// view model.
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

        public AutoCADFactoryOptionsIndicator(FactoryOptionTabViewModel factoryOpitionViewModel)
        {
            InitializeComponent();
            ViewModel = factoryOpitionViewModel;
        }

        #endregion

        #region Methods

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
    }
}
