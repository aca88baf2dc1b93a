/*
 * Code-behind for a modal WPF options window bound to a FactoryOptionTabViewModel. OK and Cancel
 * close it through DialogResult, which the caller reads after ShowDialog. A help button opens a
 * help topic.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    partial class AutoCADFactoryOptionsJob : Window
    {
        #region Public Properties

        private FactoryOptionTabViewModel m_viewModel;
        /// <summary>
        /// Storing the view model and setting DataContext happen together, so XAML bindings always
        /// follow the stored instance.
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

        public AutoCADFactoryOptionsJob(FactoryOptionTabViewModel factoryOpitionViewModel)
        {
            InitializeComponent();
            ViewModel = factoryOpitionViewModel;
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
            // Opens the FACTORYOPTIONS help topic, the same one the shift, station and operation
            // windows use.
            Addin.Objects.FactoryHelp.ShowHelp("FACTORYOPTIONS");
        }

        #endregion
    }
}
